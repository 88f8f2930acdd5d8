/*
 * Assembles the whole game scene in code, with Build as the single entry point. Build fixes the
 * screen and layers and makes the camera. It then creates an inactive Root holding the controllers
 * and an inactive Templates holder, fills both through the builder steps, and finally switches
 * Root on. The steps share controller references kept in static fields, so their order matters:
 * each step uses play, settings, popUps, danger and tutorial from Build, and popUpTemplates sets
 * the shop and more-stars pop-ups that playScreen's buttons point at. Small factories create each
 * child before adding its components, give images named placeholder sprites and wire clicks as
 * persistent listeners. Game.Start calls Build after resetting the engine, so every start builds a
 * fresh scene.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Main.src.app.components.ads;
using BubbleReaper.AccountValuables;
using BubbleReaper.BubbleBehaviours;
using BubbleReaper.Effects;
using BubbleReaper.LevelMap;
using BubbleReaper.LevelMap.WorldLockManager;
using BubbleReaper.Mechanics;
using BubbleReaper.WheelEngine;
using ModestPopupManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace BubbleReaper.Host
{
    /// <summary>
    /// Builds the game's lost scene from code: camera, event system, the root with the game's
    /// controllers, the map, home and play screens, the tutorial objects, and under the inactive
    /// "Templates" holder everything the scripts instantiate. Objects are put together inactive
    /// (or under an inactive parent) and switched on at the end, so every Awake sees its fields
    /// set. Sprites and clips are blank placeholders named after their use.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// 100 screen pixels per world unit: the camera shows x -4.5..4.5 and y -6..6, the arena
        /// walls' inner faces.
        /// </summary>
        public const int screenWidth = 900, screenHeight = 1200;
        /// <summary>
        /// cameraSize is the orthographic half-height: 1200 pixels / 2 / 100 pixels per unit = 6.
        /// With the 900 / 1200 = 0.75 aspect, the half-width is 6 × 0.75 = 4.5, which arena() uses
        /// for the side walls.
        /// </summary>
        public const float cameraSize = 6, arenaHalfWidth = 4.5f, arenaHalfHeight = 6;
        /// <summary>
        /// Layer numbers that Build registers by name with the engine host; the bubble template
        /// goes on guiLayer and the arena borders on ballLayer.
        /// </summary>
        public const int guiLayer = 8, ballLayer = 9;

        /// <summary>
        /// Build or popUpTemplates assigns every one of these references on each Build, so no
        /// object from an earlier start is kept here.
        /// </summary>
        static GameObject templates;
        static OmniController omni;
        static LevelEditorSettings settings;
        static PopUpController popUps;
        static PlayLevelController play;
        static TutorialHelper tutorial;
        static DangerSignalCoordinator danger;
        /// <summary>
        /// Set by popUpTemplates and read by locked() while playScreen builds the locked booster
        /// buttons, so popUpTemplates has to run first.
        /// </summary>
        static MoreStarsRequiredPopUp moreStars;
        /// <summary>
        /// Set by popUpTemplates before its own buy() calls, which copy it into every buy button.
        /// playScreen also reads it as the openShop target of its shop buttons.
        /// </summary>
        static ShopPopUp shop;

        public static void Build()
        {
            // These values set the camera's aspect; Game.Start converts the corners (0,0) and
            // (900,1200) through the camera and prints the visible world rectangle.
            Screen.width = screenWidth;
            Screen.height = screenHeight;
            Screen.dpi = 320;
            // Both layer names are registered before any object is put on layer 8 or 9.
            EngineHost.DefineLayer(guiLayer, "gui");
            EngineHost.DefineLayer(ballLayer, "Ball");

            // The MainCamera tag is what lets Camera.main find this camera. It sits at z -10, in
            // front of the z 0 plane the scene is laid out on.
            GameObject cameraObject = new GameObject("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0, 0, -10);
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = cameraSize;
            // Created active at once, unlike the rest of the scene, since it has no fields to
            // wire.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // Build never switches Templates on, so the prefabs under it stay asleep while scripts
            // hold them as templates.
            templates = new GameObject("Templates");
            templates.SetActive(false);
            // Components added to Root wait for the root.SetActive(true) at the end of Build, by
            // which time every reference assigned below is in place.
            GameObject root = new GameObject("Root");
            root.SetActive(false);
            omni = root.AddComponent<OmniController>();
            settings = root.AddComponent<LevelEditorSettings>();
            popUps = root.AddComponent<PopUpController>();
            omni.popUpController = popUps;
            omni.screenSwitchOverlay = root.AddComponent<ScreenSwitchOverlay>();
            // The screen-switch clip does not start on its own. It lasts 0.5 seconds and calls
            // continueSwitchScreen halfway through, at 0.25.
            omni.screenSwitchOverlay.switchScreenAnimation = animation(root, "screenSwitch", 0.5f, "continueSwitchScreen", 0.25f, false);
            omni.quitGamePopup = root.AddComponent<QuitGamePopUp>();
            root.AddComponent<SessionObserver>();
            danger = root.AddComponent<DangerSignalCoordinator>();
            root.AddComponent<AdsInstance>();
            AudioWrapper audio = root.AddComponent<AudioWrapper>();
            // Reflection finds every public AudioClip field of AudioWrapper and gives each a blank
            // clip named after the field, so a new clip field needs no change here.
            foreach (FieldInfo clip in typeof(AudioWrapper).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            {
                clip.SetValue(audio, AudioClip.Placeholder(clip.Name));
            }

            omni.menuPanel = child(root, "MenuPanel");
            // The home, map, play and tutorial screens stay inactive when Root switches on, so
            // their scripts wake only when something activates them.
            omni.homeScreenController = inactive(child<HomeScreenController>(root, "HomeScreen"));
            omni.levelMapController = inactive(child<LevelMapController>(root, "LevelMap"));
            play = omni.playLevelController = inactive(child<PlayLevelController>(root, "PlayScreen"));
            tutorial = omni.tutorialHelper = inactive(child<TutorialHelper>(root, "Tutorial"));

            // Order matters here: settingsAndTemplates needs play and settings, and popUpTemplates
            // sets shop and moreStars before playScreen wires its shop and locked buttons to them.
            settingsAndTemplates();
            popUpTemplates();
            levelMap(omni.levelMapController);
            text(omni.homeScreenController.gameObject, "Title", "Bubble Reaper");
            button(omni.homeScreenController.gameObject, "Play", omni, "viewLevelMap");
            playScreen(play.gameObject);
            tutorialObjects();

            // The quit panel is a plain inactive child of Root, not a pop-up template;
            // QuitGamePopUp holds it directly, with its confirm and cancel buttons.
            GameObject quitPanel = omni.quitGamePopup.Panel = inactive(child(root, "QuitPanel"));
            text(quitPanel, "Question", "Quit the game?");
            button(quitPanel, "QuitConfirm", omni.quitGamePopup, "confirm");
            button(quitPanel, "QuitCancel", omni.quitGamePopup, "closePopUp");

            root.SetActive(true);
        }

        /// <summary>
        /// The scene values of LevelEditorSettings and the templates of the play screen: the
        /// bubble (all seven modules off), the board with its centre hexagon, the arrow, the laser
        /// parts, the breadcrumbs and the pop-up layer.
        /// </summary>
        static void settingsAndTemplates()
        {
            // The breadcrumb is built first because the bubble's spore keeps a reference to it.
            GameObject breadcrumb = child(templates, "Breadcrumb", typeof(Image), typeof(BubbleBreadcrumb));
            sprite(breadcrumb, "breadcrumb");
            // Every bubble role lives on this one template, and the modules are switched off
            // below, so a fresh clone has none of them running.
            GameObject bubble = child(templates, "Bubble", typeof(Bubble), typeof(BubbleAnchored), typeof(BubbleBullet),
                typeof(BubbleBehaviours.BubbleDrop), typeof(BubbleField), typeof(BubbleFlying), typeof(BubbleLandingCorrection),
                typeof(BubblePenalty), typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(BubbleBreadcrumbSpore), typeof(Image));
            // Bubbles sit on the gui layer, not on the Ball layer used by the arena walls.
            bubble.layer = guiLayer;
            foreach (Behaviour module in bubble.GetComponents<BubbleModuleAbstract>())
            {
                module.enabled = false;
            }
            BubbleBreadcrumbSpore spore = bubble.GetComponent<BubbleBreadcrumbSpore>();
            // The spore is disabled as well and is given the breadcrumb template.
            spore.enabled = false;
            spore.breadcrumbPrefab = breadcrumb;
            Bubble bubbleMain = bubble.GetComponent<Bubble>();
            bubbleMain.rigidBody = bubble.GetComponent<Rigidbody2D>();
            // With no gravity, a shot moves in a straight line between collisions.
            bubbleMain.rigidBody.gravityScale = 0;
            bubbleMain.rigidBody.mass = 0.5f;
            CircleCollider2D bubbleCollider = bubble.GetComponent<CircleCollider2D>();
            // Local radius 0.5 is half the bubble spacing once the board's scale 0.4 applies.
            bubbleCollider.radius = 0.5f;
            // A bounciness of 1 makes bounces off the walls elastic rather than damped.
            bubbleCollider.sharedMaterial = new PhysicsMaterial2D { name = "bouncy", bounciness = 1 };
            bubbleMain.collider = bubbleCollider;
            // The crash effect is an inactive child, so each clone carries an idle particle effect
            // that holds the shared danger coordinator.
            CrashedBubble crashed = child<CrashedBubble>(bubble, "Crash", typeof(ParticleSystem));
            crashed.particles = crashed.GetComponent<ParticleSystem>();
            crashed.dangerSignalCoordinator = danger;
            bubbleMain.crashedBubble = inactive(crashed);
            // Like the crash, the danger signal is an inactive child holding the same coordinator,
            // so every bubble's signal goes through the one DangerSignalCoordinator on Root.
            DangerSignal dangerSignal = child<DangerSignal>(bubble, "DangerSignal", typeof(Image));
            sprite(dangerSignal.gameObject, "dangerSignal");
            dangerSignal.dangerSignalCoordinator = danger;
            bubble.GetComponent<BubbleAnchored>().dangerSignal = inactive(dangerSignal);
            BubbleField bubbleField = bubble.GetComponent<BubbleField>();
            bubbleField.imageComponent = bubble.GetComponent<Image>();
            // The ice overlay is built as an inactive child image, and BubbleField holds its
            // object.
            bubbleField.iceObject = inactive(image(bubble, "Ice", "ice").gameObject);
            bubble.GetComponent<BubbleFlying>().playLevelController = play;

            settings.bubblePrefab = bubble;
            // Ten colour sprites, bubble0 to bubble9, as many as the colour digits '0'-'9' in
            // LevelWriter's boards.
            settings.bubbleSprites = Enumerable.Range(0, 10).Select(i => Sprite.Placeholder("bubble" + i)).ToArray();
            // One sprite per name of Field.specialItems, in declaration order and named after each
            // member, so the array follows the enum when members are added.
            settings.specialItemSprites = Enum.GetNames(typeof(Field.specialItems)).Select(Sprite.Placeholder).ToArray();
            settings.gameplayBackgrounds = new[] { Sprite.Placeholder("background1"), Sprite.Placeholder("background2") };
            settings.worldLocks = new WorldLock[0];
            // Two bands of bubble percentage meet at 50: the lower band uses multiplier 12 and the
            // upper band uses 8.
            settings.rotationTorqueMultipliers = new[]
            {
                new RotationTorqueMaxMultiplierLevel { minBubblePercentage = 0, maxBubblePercentage = 50, multiplier = 12 },
                new RotationTorqueMaxMultiplierLevel { minBubblePercentage = 50, maxBubblePercentage = 100, multiplier = 8 }
            };
            // With the board's inertia of 30 the one superspin impulse turns the board past the
            // 380 degrees the code waits for.
            settings.superspinTorqueForce = 120;

            // The board template is a gravity-free rigidbody. Its inertia of 30 is the value the
            // superspin torque of 120 is matched against.
            GameObject board = play.boardContainerPrefab = child(templates, "BoardContainer", typeof(Rigidbody2D));
            Rigidbody2D boardBody = board.GetComponent<Rigidbody2D>();
            boardBody.gravityScale = 0;
            boardBody.inertia = 30;
            CentralHexagon hexagon = child<CentralHexagon>(board, "CentralHexagon", typeof(Image));
            sprite(hexagon.gameObject, "centralHexagon");
            // The break clip waits to be played, lasts one second and calls no event; both
            // particle systems are plain children of the hexagon.
            hexagon.breakAnimation = animation(hexagon.gameObject, "hexagonBreak", 1, null, 0, false);
            hexagon.breakAnimationParticles = child<ParticleSystem>(hexagon.gameObject, "BreakParticles");
            hexagon.recievedStarParticles = child<ParticleSystem>(hexagon.gameObject, "StarParticles");
            hexagon.imprisonedStars = Enumerable.Range(1, 3).Select(i => image(hexagon.gameObject, "ImprisonedStar" + i, "star").gameObject).ToArray();
            // The three stars are laid 0.3 apart, at x = 0.3 × (i − 1): -0.3, 0 and 0.3. Only the
            // first, at -0.3, starts visible.
            for (int i = 0; i < 3; i++)
            {
                hexagon.imprisonedStars[i].transform.localPosition = new Vector3(0.3f * (i - 1), 0, 0);
                hexagon.imprisonedStars[i].SetActive(i == 0);
            }

            Arrow arrow = child<Arrow>(templates, "Arrow");
            arrow.levelEditorSettings = settings;
            // Arrow parts are images one unit high: the body is 25 units wide and the tip 1.
            arrow.arrowBody = rect(arrow.gameObject, "ArrowBody", 25, "arrowBody");
            arrow.arrowTip = rect(arrow.gameObject, "ArrowTip", 1, "arrowTip");
            play.arrowPrefab = arrow.gameObject;
            // The laser part is a one-unit rect image, while the dot and area are plain images;
            // all three are templates under Templates.
            play.laserPartPrefab = rect(templates, "LaserPart", 1, "laser");
            play.laserDotPrefab = image(templates, "LaserDot", "laserDot").gameObject;
            play.laserScreenAreaPrefab = image(templates, "LaserArea", "laserArea").gameObject;
            play.bubbleBreadcrumbContainerPrefab = child(templates, "BreadcrumbContainer");

            // The pop-up layer and its default underlay are templates too, kept by
            // PopUpController.
            popUps.layerPrefab = child<Layer>(templates, "Layer");
            popUps.defaultUnderlayPrefab = image(templates, "Underlay", "underlay").gameObject;
        }

        /// <summary>
        /// Every pop-up the scripts open, inactive themselves (Layer activates a clone once it is
        /// built), with their buttons wired.
        /// </summary>
        static void popUpTemplates()
        {
            // The two purchase-result pop-ups are built first because the shop below keeps both of
            // them.
            PurchaseSuccessfulPopUp purchaseOk = popUp<PurchaseSuccessfulPopUp>("PurchaseSuccessfulPopUp", "Thank you!");
            purchaseOk.playLevelController = play;
            button(purchaseOk.gameObject, "PurchaseOkClose", purchaseOk, "closePopUp");
            PurchaseUnsuccessfulPopUp purchaseFail = popUp<PurchaseUnsuccessfulPopUp>("PurchaseUnsuccessfulPopUp", "The purchase did not go through.");
            button(purchaseFail.gameObject, "PurchaseFailClose", purchaseFail, "closePopUp");

            // shop goes into the static field before any buy() call, since buy() copies it into
            // each button's shopPupUp.
            shop = play.shopPopUp = popUp<ShopPopUp>("ShopPopUp", "Shop");
            shop.purchaseSuccessfulPopUp = purchaseOk;
            shop.purchaseUnsuccessfulPopUp = purchaseFail;
            // Both containers get the same BuyLasers button (3 lasers, same suffix); only the
            // second also offers superspins.
            shop.laserOnlyContainer = child(shop.gameObject, "LaserOnly");
            buy<BuyLaserButton>(shop.laserOnlyContainer, "BuyLasers", 3, "01_001");
            shop.laserAndSpinContainer = child(shop.gameObject, "LaserAndSpin");
            buy<BuyLaserButton>(shop.laserAndSpinContainer, "BuyLasers", 3, "01_001");
            buy<BuySuperspinButton>(shop.laserAndSpinContainer, "BuySuperspins", 3, "01_001");
            button(shop.gameObject, "ShopClose", shop, "closePopUp");

            RateUsPopUp rateUs = popUp<RateUsPopUp>("RateUsPopUp", "Do you like the game?");
            // RateUsPopUp gets the SessionObserver that Build added to Root.
            rateUs.sessionObserver = omni.GetComponent<SessionObserver>();
            button(rateUs.gameObject, "RateLater", rateUs, "onLaterClick");
            button(rateUs.gameObject, "RateNow", rateUs, "onRateUsClick");

            // The win pop-up has no message of its own. Its TargetStartPosition sits 5 local units
            // above the pop-up's centre.
            WinPopUp win = play.winPopUp = popUp<WinPopUp>("WinPopUp", null);
            win.omniController = omni;
            win.rateUsPopUp = rateUs;
            win.TargetStartPosition = child(win.gameObject, "TargetStartPosition");
            win.TargetStartPosition.transform.localPosition = new Vector3(0, 5, 0);
            GameObject winContent = win.AnimateContainer = child(win.gameObject, "AnimateContainer");
            win.levelText = text(winContent, "LevelText", "");
            win.stars1 = image(winContent, "Stars1", "stars1").gameObject;
            win.stars2 = image(winContent, "Stars2", "stars2").gameObject;
            win.stars3 = image(winContent, "Stars3", "stars3").gameObject;
            // Because playOnAwake is set, the three-star sound named playStarAchieved3 runs when
            // Stars3 wakes.
            PlayAudio starsSound = win.stars3.AddComponent<PlayAudio>();
            starsSound.playOnAwake = true;
            starsSound.playMethod = "playStarAchieved3";
            win.StarCounter = text(winContent, "StarCounter", "");
            win.rewardsStarOnlyContainer = child(winContent, "NewStars");
            win.starCounterText1 = text(win.rewardsStarOnlyContainer, "NewStarCount", "");
            // The booster reward container starts inactive, while the star-only reward container
            // stays active.
            win.rewardsStarAndBoosterContainer = inactive(child(winContent, "NewBooster"));
            win.laserIcon = image(win.rewardsStarAndBoosterContainer, "LaserIcon", "laser").gameObject;
            win.superspinIcon = image(win.rewardsStarAndBoosterContainer, "SuperspinIcon", "superspin").gameObject;
            // Next gets only the click sound here; no persistent listener is attached.
            win.NextButton = button(winContent, "Next", null, null);

            moreStars = popUp<MoreStarsRequiredPopUp>("MoreStarsRequiredPopUp", null);
            moreStars.messageText = text(moreStars.gameObject, "Message", "Collect # more stars to unlock the");
            button(moreStars.gameObject, "MoreStarsClose", moreStars, "closePopUp");
            play.laserTutorialPopUp = popUp<LaserTutorialPopUp>("LaserTutorialPopUp", "Aim with the laser and shoot!");

            // All four lose pop-ups come from losePopUp() and differ in their spin action: a
            // direct superspin call, buying three superspins and then spinning, buying one and
            // then spinning, and a spin button whose transform marks the tutorial's spot.
            play.losePopUpWithSpin = losePopUp<LosePopUp>("LosePopUpWithSpin");
            button(play.losePopUpWithSpin.gameObject, "Spin", play, "useBoosterSuperspinAfterDeath");
            play.losePopUpWithoutSpin = losePopUp<LosePopUp>("LosePopUpWithoutSpin");
            // The buyType is set on the button that buy() returns, after the button is wired.
            buy<BuySuperspinButton>(play.losePopUpWithoutSpin.gameObject, "BuySuperspinsAndSpin", 3, "01_001").buyType = BuySuperspinButton.buyTypes.spinAfterwards;
            play.losePopUpBuy1Spin = losePopUp<LosePopUpBuy1Spin>("LosePopUpBuy1Spin");
            buy<BuySuperspinButton>(play.losePopUpBuy1Spin.gameObject, "BuySuperspinAndSpin", 1, "04").buyType = BuySuperspinButton.buyTypes.buyOneAndSpinAfterwards;
            LosePopUpWithTutorial loseWithTutorial = play.losePopUpWithTutorial = losePopUp<LosePopUpWithTutorial>("LosePopUpWithTutorial");
            loseWithTutorial.tutorialHelper = tutorial;
            loseWithTutorial.spinTutorialPosition = button(loseWithTutorial.gameObject, "Spin", play, "useBoosterSuperspinAfterDeath").transform;
            // This half-second clip plays on activation and calls showTutorial at 0.4 seconds.
            animation(loseWithTutorial.gameObject, "loseTutorial", 0.5f, "showTutorial", 0.4f);
        }

        /// <summary>
        /// The map: the item container, the templates of its level button and dot, the wheel (the
        /// wheel button with the wheel pop-ups) and the home and audio buttons.
        /// </summary>
        static void levelMap(LevelMapController map)
        {
            map.container = child(map.gameObject, "Items").transform;
            // With scale 0.01 and offset (-2.7, -5), an item at local (270, 500) lands at (270 ×
            // 0.01 − 2.7, 500 × 0.01 − 5) = (0, 0) in the map's space.
            map.container.localPosition = new Vector3(-2.7f, -5, 0);
            map.container.localScale = Vector3.one * 0.01f;
            // The level button template lives under Templates with a LevelButton beside its
            // Button, and no click listener is attached here.
            LevelButton levelButton = map.levelButtonPrefab = button(templates, "LevelButton", null, null, null, typeof(LevelButton)).GetComponent<LevelButton>();
            levelButton.levelText = text(levelButton.gameObject, "Number", "");
            levelButton.stars = Enumerable.Range(1, 3).Select(i => image(levelButton.gameObject, "Star" + i, "star").gameObject).ToArray();
            levelButton.lockedIcon = image(levelButton.gameObject, "Locked", "lock").gameObject;
            map.levelMapDotPrefab = child<LevelMapDot>(templates, "Dot", typeof(Image));
            sprite(map.levelMapDotPrefab.gameObject, "dot");

            // The wheel button sits active on the map itself, while every wheel pop-up below is an
            // inactive template.
            WheelButton wheelButton = button(map.gameObject, "WheelButton", null, null, null, typeof(WheelButton)).GetComponent<WheelButton>();
            wheelButton.popUpController = popUps;
            WheelWinPopupSpin wheelWinSpin = popUp<WheelWinPopupSpin>("WheelWinPopupSpin", "You won a superspin!");
            WheelWinPopupLaser wheelWinLaser = popUp<WheelWinPopupLaser>("WheelWinPopupLaser", "You won lasers:");
            wheelWinLaser.counter = text(wheelWinLaser.gameObject, "Counter", "1");
            WheelWinPopupNoReward wheelWinNothing = popUp<WheelWinPopupNoReward>("WheelWinPopupNoReward", "No luck this time.");
            // Each win pop-up gets its own close button, which calls closeCurrentPopUpLayer on the
            // shared PopUpController instead of a method on the pop-up.
            foreach (AbstractPopUp wheelWin in new AbstractPopUp[] { wheelWinSpin, wheelWinLaser, wheelWinNothing })
            {
                button(wheelWin.gameObject, "WheelWinClose", popUps, "closeCurrentPopUpLayer");
            }
            WheelPopUp wheelPopUp = wheelButton.wheelPopUp = popUp<WheelPopUp>("WheelPopUp", "Daily wheel");
            wheelPopUp.wheelButton = wheelButton;
            wheelPopUp.wheel = child<Wheel>(wheelPopUp.gameObject, "Wheel");
            wheelPopUp.wheel.optionsCount = 8;
            wheelPopUp.wheel.BodyWheel = image(wheelPopUp.wheel.gameObject, "BodyWheel", "wheel").gameObject;
            wheelPopUp.laserOnlyContainer = image(wheelPopUp.gameObject, "LaserOnly", "wheelLasers").gameObject;
            wheelPopUp.laserAndSuperspinsContainer = image(wheelPopUp.gameObject, "LaserAndSuperspins", "wheelLasersAndSuperspins").gameObject;
            wheelPopUp.wheelWinPopupSpin = wheelWinSpin;
            wheelPopUp.wheelWinPopupLaser = wheelWinLaser;
            wheelPopUp.wheelWinPopupNoReward = wheelWinNothing;
            // WheelSpin targets the Wheel component, not the pop-up, while WheelClose goes to the
            // controller.
            button(wheelPopUp.gameObject, "WheelSpin", wheelPopUp.wheel, "Spin");
            button(wheelPopUp.gameObject, "WheelClose", popUps, "closeCurrentPopUpLayer");
            // The wait pop-up keeps both the wheel button and OmniController, plus a text for the
            // remaining time.
            WheelNotAvailablePopUp wheelWait = wheelButton.wheelNotAvailablePopUp = popUp<WheelNotAvailablePopUp>("WheelNotAvailablePopUp", "Hours until the next spin:");
            wheelWait.wheelButton = wheelButton;
            wheelWait.omniController = omni;
            wheelWait.remainingTimeText = text(wheelWait.gameObject, "RemainingTime", "");
            button(wheelWait.gameObject, "WheelWaitClose", popUps, "closeCurrentPopUpLayer");

            button(map.gameObject, "HomeButton", omni, "viewHomeScreen");
            // Both audio buttons call audioSwitch with a stored argument, true for AudioOn and
            // false for AudioOff, and each array holds just that one button.
            omni.audioEnableButtons = new[] { button(map.gameObject, "AudioOn", omni, "audioSwitch", true).gameObject };
            omni.audioDisableButtons = new[] { button(map.gameObject, "AudioOff", omni, "audioSwitch", false).gameObject };
        }

        /// <summary>
        /// The play screen; its root, the instance anchor and the arena sit at the origin with
        /// scale 1, so their scale is the root's (the canvas scale).
        /// </summary>
        static void playScreen(GameObject screen)
        {
            play.levelEditorSettings = settings;
            play.omniController = omni;
            play.popUpController = popUps;
            play.tutorialHelper = tutorial;
            play.dangerSignalCoordinator = danger;
            // The background starts with no sprite, since sprite() maps a null name to a null
            // sprite.
            play.background = image(screen, "Background", null).gameObject;
            play.instanceContainerAnchor = child(screen, "InstanceAnchor");
            // shootingSpot is read now and copied into the trigger, so a later change to the
            // setting does not move it.
            play.arenaBorders = arena(screen, settings.shootingSpot);
            play.starCounter = text(screen, "StarCounter", "");
            play.starProgressBarFill = image(screen, "StarFill", "starFill");
            button(screen, "MapButton", omni, "viewLevelMap");
            // Two intro stars, at indexes 1 and 2.
            play.StarsIntro1 = starsIntro(screen, "StarsIntro1", 1);
            play.StarsIntro2 = starsIntro(screen, "StarsIntro2", 2);
            MotivationTextContainer motivation = play.motivationTextContainer = child<MotivationTextContainer>(screen, "MotivationText");
            // The three motivation texts need at least 4, 7 and 10 bubbles. The container is
            // switched off after its children are built, and each child is inactive too.
            motivation.definitions = new[] { motivationText(motivation, "Nice!", 4), motivationText(motivation, "Great!", 7), motivationText(motivation, "Amazing!", 10) };
            inactive(motivation);

            InGameOnboarding onboarding = child<InGameOnboarding>(screen, "Onboarding");
            GameObject boosters = onboarding.gameObject;
            // The laser button carries LaserSwitch and no persistent listener; play keeps the
            // switch.
            Button laserButton = button(boosters, "LaserButton", null, null, null, typeof(LaserSwitch));
            onboarding.laserButton = laserButton.gameObject;
            play.laserSwitch = laserButton.GetComponent<LaserSwitch>();
            play.laserSwitch.playLevelController = play;
            // Each booster gets a locked twin from locked(), which carries its LockType and the
            // more-stars pop-up.
            onboarding.laserButtonLocked = locked(boosters, "LaserLocked", MoreStarsRequiredButton.LockType.laser);
            // The superspin button calls useBoosterSuperspin directly and shows its count through
            // a SuperspinCountWatcher child.
            onboarding.superspinButton = button(boosters, "SuperspinButton", play, "useBoosterSuperspin").gameObject;
            SuperspinCountWatcher spinCount = child<SuperspinCountWatcher>(onboarding.superspinButton, "SpinCount", typeof(Text));
            spinCount.countText = spinCount.GetComponent<Text>();
            onboarding.superspinButtonLocked = locked(boosters, "SuperspinLocked", MoreStarsRequiredButton.LockType.superspin);
            // All three shop buttons call openShop on the shop template; only their names differ.
            onboarding.shopButton = button(boosters, "ShopButton", shop, "openShop").gameObject;
            onboarding.shopButtonLocked = locked(boosters, "ShopLocked", MoreStarsRequiredButton.LockType.shop);
            onboarding.shopOpenLaserButton = button(boosters, "LaserShopButton", shop, "openShop").gameObject;
            onboarding.shopOpenSuperspinButton = button(boosters, "SuperspinShopButton", shop, "openShop").gameObject;
        }

        static void tutorialObjects()
        {
            GameObject container = tutorial.gameObject;
            // All three tutorial pieces start inactive. The pointer's one-second clip plays on
            // activation and calls showHighlighter at 0.5 seconds.
            tutorial.tutorialPointer = inactive(child<TutorialPointer>(container, "Pointer", typeof(Image)));
            tutorial.tutorialPointer.tutorialHelper = tutorial;
            sprite(tutorial.tutorialPointer.gameObject, "pointer");
            animation(tutorial.tutorialPointer.gameObject, "pointer", 1, "showHighlighter", 0.5f);
            tutorial.tutorialHighlighter = inactive(child<TutorialHighlighter>(container, "Highlighter", typeof(Image)));
            sprite(tutorial.tutorialHighlighter.gameObject, "highlighter");
            tutorial.tutorialSpeechBubble = inactive(child<TutorialSpeechBubble>(container, "SpeechBubble", typeof(Text)));
            tutorial.tutorialSpeechBubble.GetComponent<Text>().text = "Bounce the bubble off the wall to reach the other side!";
        }

        /// <summary>
        /// A child under parent, made before its components so they wake only when the whole tree
        /// is switched on; a RectTransform among the types replaces its Transform.
        /// </summary>
        static GameObject child(GameObject parent, string name, params Type[] components)
        {
            // Only a RectTransform goes to the constructor, where it replaces the Transform. Every
            // other type is added after parenting, so under an inactive parent none of them wakes
            // yet.
            GameObject go = new GameObject(name, components.Where(t => t == typeof(RectTransform)).ToArray());
            // Passing false keeps the new object's local position, rotation and scale as given
            // instead of compensating for the parent's transform.
            go.transform.SetParent(parent.transform, false);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                go.AddComponent(type);
            }
            return go;
        }

        static T child<T>(GameObject parent, string name, params Type[] before) where T : Component
        {
            // The listed types are added first and T last, so button() gets Image before Button,
            // and popUp<T> gets Image before the pop-up script.
            return child(parent, name, before.Append(typeof(T)).ToArray()).GetComponent<T>();
        }

        static GameObject inactive(GameObject go)
        {
            // Deactivates the object itself and returns it, so a builder call can be wrapped
            // inline.
            go.SetActive(false);
            return go;
        }

        static T inactive<T>(T component) where T : Component
        {
            component.gameObject.SetActive(false);
            return component;
        }

        static void sprite(GameObject go, string name)
        {
            // Needs an Image already on go; a null name clears the sprite.
            go.GetComponent<Image>().sprite = name == null ? null : Sprite.Placeholder(name);
        }

        static Image image(GameObject parent, string name, string spriteName)
        {
            Image picture = child<Image>(parent, name);
            sprite(picture.gameObject, spriteName);
            return picture;
        }

        static GameObject rect(GameObject parent, string name, float width, string spriteName)
        {
            // The width sets sizeDelta.x, and the height is always one unit.
            GameObject go = child(parent, name, typeof(RectTransform), typeof(Image));
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, 1);
            sprite(go, spriteName);
            return go;
        }

        static Text text(GameObject parent, string name, string content)
        {
            Text label = child<Text>(parent, name);
            label.text = content;
            return label;
        }

        /// <summary>
        /// A button with the click sound; a target gets a serialised call, so clones of a template
        /// call their own copy of it.
        /// </summary>
        static Button button(GameObject parent, string name, Object target, string method, object argument = null, params Type[] more)
        {
            // The Image comes before the Button, then the button sprite and CommonButton, then any
            // extra script types.
            Button clickable = child<Button>(parent, name, typeof(Image));
            sprite(clickable.gameObject, "button");
            clickable.gameObject.AddComponent<CommonButton>();
            foreach (Type type in more)
            {
                clickable.gameObject.AddComponent(type);
            }
            // With no target, only the sound component is attached and onClick stays empty.
            if (target != null)
            {
                // A non-null argument is stored with the listener, as with audioSwitch's true or
                // false.
                clickable.onClick.AddPersistentListener(target, method, argument);
            }
            return clickable;
        }

        /// <summary>
        /// An Animation whose clip calls eventName at eventTime; it plays on activation unless
        /// automatic is false.
        /// </summary>
        static Animation animation(GameObject go, string clipName, float length, string eventName, float eventTime, bool automatic = true)
        {
            Animation player = go.AddComponent<Animation>();
            // Defaults to true, so most clips built here play as soon as their object activates.
            player.playAutomatically = automatic;
            AnimationClip clip = new AnimationClip { name = clipName, length = length };
            if (eventName != null)
            {
                // Without an event name, the clip only has a length and calls nothing.
                clip.AddEvent(new AnimationEvent { time = eventTime, functionName = eventName });
            }
            player.clip = clip;
            return player;
        }

        static T popUp<T>(string name, string message) where T : AbstractPopUp
        {
            // Every pop-up template is an inactive child of Templates with an Image, the popUp
            // sprite and the shared controller.
            T popUp = inactive(child<T>(templates, name, typeof(Image)));
            sprite(popUp.gameObject, "popUp");
            popUp.popUpController = popUps;
            if (message != null)
            {
                text(popUp.gameObject, "Message", message);
            }
            return popUp;
        }

        static T losePopUp<T>(string name) where T : LosePopUp
        {
            T popUp = popUp<T>(name, "Level lost");
            // Every lose pop-up gets AdRequestOnEnable, the level text and the Restart and map
            // buttons; the caller adds its own spin button afterwards.
            popUp.gameObject.AddComponent<AdRequestOnEnable>();
            popUp.omniController = omni;
            popUp.levelText = text(popUp.gameObject, "LevelText", "");
            button(popUp.gameObject, "Restart", popUp, "restartLevel");
            button(popUp.gameObject, "LoseMap", omni, "viewLevelMap");
            return popUp;
        }

        /// <summary>
        /// A buy button of the shop template; in a lose pop-up it buys through the template.
        /// </summary>
        static T buy<T>(GameObject parent, string name, int count, string suffix) where T : AbstractBuyButton
        {
            Button clickable = button(parent, name, null, null, null, typeof(T));
            T buyButton = clickable.GetComponent<T>();
            buyButton.button = clickable;
            buyButton.priceText = text(clickable.gameObject, "Price", "");
            // shop has to be set before any buy() call, which is why popUpTemplates assigns it
            // first.
            buyButton.shopPupUp = shop;
            buyButton.buyCount = count;
            buyButton.playStoreItemSuffix = suffix;
            return buyButton;
        }

        static GameObject locked(GameObject parent, string name, MoreStarsRequiredButton.LockType lockType)
        {
            Button clickable = button(parent, name, null, null, null, typeof(MoreStarsRequiredButton));
            MoreStarsRequiredButton moreStarsButton = clickable.GetComponent<MoreStarsRequiredButton>();
            moreStarsButton.moreStarsRequiredPopUp = moreStars;
            moreStarsButton.popupController = popUps;
            moreStarsButton.lockType = lockType;
            // The locked sprite replaces the button sprite that button() set.
            sprite(clickable.gameObject, "locked");
            return clickable.gameObject;
        }

        /// <summary>
        /// The walls in the order bottom, right, top, left, their inner faces on the screen's
        /// edges, then the shooting-border trigger around the shooting spot.
        /// </summary>
        static ArenaBorder arena(GameObject parent, Vector2 shootingSpot)
        {
            ArenaBorder arenaBorder = child<ArenaBorder>(parent, "ArenaBorders");
            arenaBorder.gameObject.layer = ballLayer;
            // Bottom wall: centre y = -6 − 0.5 = -6.5 and height 1, so its top face is at -6. Its
            // width of 2 × 4.5 + 2 = 11 makes it overlap the side walls at the corners.
            wall(arenaBorder, 0, -arenaHalfHeight - 0.5f, 2 * arenaHalfWidth + 2, 1);
            // Right wall: centre x = 5 and width 1, so its inner face is at 4.5. Its height of 2 ×
            // 6 + 2 = 14 covers the corners.
            wall(arenaBorder, arenaHalfWidth + 0.5f, 0, 1, 2 * arenaHalfHeight + 2);
            wall(arenaBorder, 0, arenaHalfHeight + 0.5f, 2 * arenaHalfWidth + 2, 1);
            wall(arenaBorder, -arenaHalfWidth - 0.5f, 0, 1, 2 * arenaHalfHeight + 2);
            // The shooting border is a trigger circle of radius 0.5 on the same object as the
            // walls, offset to the shooting spot.
            CircleCollider2D shootingBorder = arenaBorder.gameObject.AddComponent<CircleCollider2D>();
            shootingBorder.isTrigger = true;
            shootingBorder.offset = shootingSpot;
            shootingBorder.radius = 0.5f;
            return arenaBorder;
        }

        static void wall(ArenaBorder arenaBorder, float x, float y, float width, float height)
        {
            // Every wall is a BoxCollider2D added to the one ArenaBorder object, so that object
            // ends up with four boxes and the trigger circle.
            BoxCollider2D box = arenaBorder.gameObject.AddComponent<BoxCollider2D>();
            box.offset = new Vector2(x, y);
            box.size = new Vector2(width, height);
        }

        static StarsIntro starsIntro(GameObject parent, string name, int index)
        {
            StarsIntro star = child<StarsIntro>(parent, name, typeof(Image), typeof(DynamicMaterialAnimator));
            sprite(star.gameObject, "star");
            // x = index − 1.5, so index 1 lands at x -0.5 and index 2 at x 0.5, both 5.5 units
            // below the centre.
            star.transform.localPosition = new Vector3(index - 1.5f, -5.5f, 0);
            star._DynamicMaterial = star.GetComponent<DynamicMaterialAnimator>();
            star._DynamicMaterial.image = star.GetComponent<Image>();
            star._Particle = child(star.gameObject, "Particle", typeof(ParticleSystem));
            star.StarIntex = index;
            return star;
        }

        static MotivationTextContainer.MotivationTextDefinition motivationText(MotivationTextContainer container, string message, int minimum)
        {
            // The label's object name is the message without its trailing '!'; for example,
            // "Great!" becomes Great.
            Text label = text(container.gameObject, message.TrimEnd('!'), message);
            // The clip is set to play on activation, and the label is switched off right after, so
            // the clip plays when the label is activated later.
            Animation clip = animation(label.gameObject, "motivation", 1, null, 0);
            inactive(label);
            return new MotivationTextContainer.MotivationTextDefinition { animation = clip, bubbleMinimum = minimum };
        }
    }
}
