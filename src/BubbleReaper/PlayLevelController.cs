/*
 * Runs one level of a rotating bubble-shooter board as a per-frame state machine. Update branches
 * on currentState, and FixedUpdate handles only the post-landing correction; each phase method
 * moves currentState on when its work is done. enableController stores the level to load and
 * resets the state to beforeInit, so the next Update tears down the previous instance container,
 * builds fresh containers and mechanics, and starts the intro animation. The shared `bullet` field
 * is filled from the bubble pool, used by aiming, landing and touch resolution, and cleared when a
 * shot is settled. Win, lose and booster paths end in popups, account changes and usually
 * voidState, which stops game logic while the star bar keeps animating.
 */
using UnityEngine;
using BubbleReaper;
using BubbleReaper.Mechanics;
using BubbleReaper.BubbleBehaviours;
using BubbleReaper.Effects;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace BubbleReaper
{
    public class PlayLevelController : MonoBehaviour
    {
        public LevelEditorSettings levelEditorSettings;
        /// <summary>
        /// Update reads this every frame, and enableController sets it back to beforeInit so the
        /// next Update rebuilds the whole level.
        /// </summary>
        private gameStates currentState = gameStates.beforeInit;
        public OmniController omniController;
        public ModestPopupManager.PopUpController popUpController;

        //parsed object structure
        private GameObject instanceContainer = null;
        public GameObject boardContainerPrefab;
        public GameObject bubbleBreadcrumbContainerPrefab;
        public GameObject arrowPrefab;
        public GameObject laserPartPrefab;
        public GameObject laserScreenAreaPrefab;
        public GameObject laserDotPrefab;
        /// <summary>
        /// Its BoxCollider2D components supply the wall coordinates in getArenaBorders, and a
        /// non-null collidingBubble on it ends the level in Update when arena collision loss is
        /// enabled.
        /// </summary>
        public ArenaBorder arenaBorders;
        public GameObject background;
        public WinPopUp winPopUp;
        public LosePopUp losePopUpWithSpin;
        public LosePopUp losePopUpWithoutSpin;
        public LosePopUpBuy1Spin losePopUpBuy1Spin;
        public LosePopUpWithTutorial losePopUpWithTutorial;
        public AccountValuables.ShopPopUp shopPopUp;
        public LaserTutorialPopUp laserTutorialPopUp;

        public TutorialHelper tutorialHelper;
        public MotivationTextContainer motivationTextContainer;

        /// <summary>
        /// Parent of the per-level InstanceContainer; everything created under that container is
        /// destroyed together by clearGame.
        /// </summary>
        public GameObject instanceContainerAnchor;
        public Text starCounter;
		public Image starProgressBarFill;
        public DangerSignalCoordinator dangerSignalCoordinator;
        public LaserSwitch laserSwitch;

        //runtime objects
        private GameObject boardContainer = null; //bdc
        /// <summary>
        /// Looked up among boardContainer's children in createInstanceContainer; it is broken in
        /// preWinAnimation and shows the imprisoned stars in LateUpdateStarInfo.
        /// </summary>
        private CentralHexagon centralHexagon;
        private GameObject bubbleBreadcrumbContainer; //bbc
        private GameObject bulletBubbleContainer; //bbc
        private GameObject aimingObjectsContainer; //aoc
        /// <summary>
        /// The bubble waiting at the shooting spot or in flight. Null tells the playing state that
        /// ensureBulletAnimate must bring the next bubble up from the pool.
        /// </summary>
        private Bubble bullet;
        private float postLoseDuration = 1.5f;
        /// <summary>
        /// Counts up from zero in postLose until it reaches postLoseDuration, delaying the lose
        /// popup by 1.5 seconds.
        /// </summary>
        private float postLoseTimeElapsed;
        private float preWinAnimationTimedElapsed;
        private const float preWinAnimationDuration = 2f;
        /// <summary>
        /// Degrees of board rotation to accumulate before a superspin ends, measured from
        /// superspinInit: one full turn plus 20 degrees.
        /// </summary>
        private const float superspinAngleDuration = 380f;
        private float superspinAngleProgress;
        private float superspinLastAngle;
        /// <summary>
        /// DateTime ticks of the last accepted superspin request. A value of zero makes the
        /// interval from now very large, so no superspin counts as in progress.
        /// </summary>
        private long superSpinLastUsageTicks;
        /// <summary>
        /// Minimum seconds between accepted superspin requests; within this window phaseAiming also
        /// leaves the danger signal paused.
        /// </summary>
        public int superspinStartMinIntervalSeconds = 3;

        //universal objects (stored across levels)
        private GameBoard<Field> gameBoard;
        /// <summary>
        /// Same shape as gameBoard, converted from it in initGame, and holding the bubble objects
        /// at the matching points; destroy calls receive both boards so they stay in step.
        /// </summary>
        private GameBoard<BubbleFieldAdapter> bubbleObjectBoard;
        private BubblePool bubblePool;
        private GameBoardMetaInfo gameBoardMetaInfo;
        private BubbleFactory bubbleFactory;
        private LandingTouch landingTouch;
        private PenaltyBubbles penaltyBubbles;
        private Landing landing;
        private Stars stars;
        private Mechanics.BubbleDrop bubbleDrop;
        private Aiming aiming;

        private float startAnimationTimedElapsed;
        private float startAnimationOriginalAngularDrag;
        /// <summary>
        /// Set by enableController and read once by initGame when the level is built.
        /// </summary>
        private LevelPromise levelToInit;
        private int levelIndex;
        private int starsBeforeWin;
        /// <summary>
        /// Set by enableController. It scales the arena border coordinates and is passed to the
        /// bubble factory, landing, the laser and the tutorial pointer position.
        /// </summary>
        private float canvasScale;
        /// <summary>
        /// Reset in initGame, set by firstTimeMaxStarsInLevel and handed to the win popup.
        /// </summary>
        private WinPopUp.boosters boosterWon = WinPopUp.boosters.noBooster;
        /// <summary>
        /// 0 means no tutorial step shown yet this level, 1 means the first pointer or speech
        /// bubble is up, and 2 means the first-level pointer has moved to the board center.
        /// </summary>
        private int tutorialPhaseIndex;
        /// <summary>
        /// Set by ensureBullet when the pool is refilled during play. Update consumes it at the
        /// start of the next active frame and overrides whatever state was current with
        /// penaltyShootingInit.
        /// </summary>
        private bool penaltyBubbleShootingPlanned;
        /// <summary>
        /// Set by the superspin button path and consumed only in phaseAiming, so a spin starts from
        /// the aiming state and never interrupts a flight or landing.
        /// </summary>
        private bool superspinRequested;
        /// <summary>
        /// True while the laser tutorial pointer waits for the first laser use; useBoosterLaser
        /// then swaps the pointer for the tutorial popup.
        /// </summary>
        private bool laserTutorialFirstPart;
        private LaserTutorialPopUp laserTutorialPopUpInstance;

        public StarsIntro StarsIntro1;
        public StarsIntro StarsIntro2;
        /// <summary>
        /// Seconds waited so far before the start animation begins; startAnimation holds for
        /// preStartDelay (0.6 s) before scaling the board.
        /// </summary>
        float preStartCurrent;
        private float preStartDelay = 0.6f;
        
        /// <summary>
        /// States of the per-frame loop. playing is a transit state that waits for the next bullet,
        /// postLandingCorrection is advanced only in FixedUpdate, and voidState freezes game logic
        /// while popups are shown.
        /// </summary>
        private enum gameStates
        {
            beforeInit,
            playing,
            startAnimation,
            aiming,
            postLandingCorrection,
            onTouch,
            bubblesDropping,
            penaltyShootingInit,
            penaltyShooting,
            lost,
            postLostDelay,
            preWinAnimation,
            win,
            voidState,
            superspinInit,
            superspin
        }

        /// <summary>
        /// Builds an initial bubble factory and passes the bubble prefab's collider radius to
        /// Bubble's static setup; createInstanceContainer builds the factory again for each level.
        /// </summary>
        public void Start()
        {
            createBubbleFactory();
            var bubbleCollider = levelEditorSettings.bubblePrefab.GetComponent<CircleCollider2D>();
            float originalBubbleRadius = bubbleCollider.radius;
            Bubble.initStatic(levelEditorSettings, arenaBorders, originalBubbleRadius);
        }

        public void Update()
        {
            // Eases the bar one fifth of the remaining gap per frame. For example, with a fill of
            // 0.2 and a target of 0.7 the bar shows 0.3 on the next frame and 0.38 on the one
            // after.
            starProgressBarFill.fillAmount += (m_ProgressValue - starProgressBarFill.fillAmount) / 5;

            // Countdown set by updateStars. When it reaches zero the delayed star reveal fires
            // once, and the countdown is parked at a huge value so it does not fire again.
            m_TimeToLateUpdate -= Time.deltaTime;
            if(m_TimeToLateUpdate <= 0)
            {
                m_TimeToLateUpdate = 9999999f;
                LateUpdateStarInfo();
            }
            
            // The return comes after the star-bar work, so the bar and the delayed star reveal
            // still finish while popups are open.
            if (currentState == gameStates.voidState)
            {
                return;
            }
            // Advances the factory's queued bubble destruction on every active frame;
            // bubblesDropping waits for this queue to empty.
            bubbleFactory.iterateBubbleDestroy();

            if (penaltyBubbleShootingPlanned)
            {
                penaltyBubbleShootingPlanned = false;
                currentState = gameStates.penaltyShootingInit;
            }

            // The order matters: clearGame destroys the old container first,
            // createInstanceContainer makes boardContainer and the bullet and aiming containers
            // that initGame uses, and only then does the intro start.
            if (currentState == gameStates.beforeInit)
            {
                clearGame();
                createInstanceContainer();
                initGame();
                phasePreStartAnimation();
            }
            else if (currentState == gameStates.startAnimation)
            {
                phaseStartAnimation();
            }
            else if (currentState == gameStates.aiming)
            {
                phaseAiming();
            }
            else if (currentState == gameStates.onTouch)
            {
                resolveTouch();
            }
            else if (currentState == gameStates.bubblesDropping)
            {
                if (bubbleFactory.isDestroyStackEmpty())
                {
                    currentState = gameStates.playing;
                }
            }
            else if (currentState == gameStates.penaltyShootingInit)
            {
                arenaBorders.gameObject.SetActive(false);
                // The penalty count comes from the pool, and the bubbles are launched from the
                // board center in scaled coordinates. The borders are switched off while they
                // spawn, and the bubbles returned are handed to enableVolatilitySelective before
                // the borders come back on.
                List<Bubble> penaltyBubbleList = penaltyBubbles.shootPenaltyBubbles(bubblePool.getPenaltyBubbleCount(), levelEditorSettings.penaltyBubblesRadius, levelEditorSettings.centerCoords * levelEditorSettings.scale, levelEditorSettings.shootingSpeed);
                arenaBorders.enableVolatilitySelective(penaltyBubbleList);
                arenaBorders.gameObject.SetActive(true);
                currentState = gameStates.penaltyShooting;
            }
            else if (currentState == gameStates.penaltyShooting)
            {
                // flyingIteration is called each frame with the board transform, and play resumes
                // once it returns true.
                if (penaltyBubbles.flyingIteration(boardContainer.transform))
                {
                    currentState = gameStates.playing;
                }
            }
            else if (currentState == gameStates.superspinInit)
            {
                AudioWrapper.playBoosterUseSuperspin();
                arenaBorders.superspinEnabled = true;
                superspinAngleProgress = 0;
                superspinLastAngle = boardContainer.transform.eulerAngles.z;
                // The spin gets one impulse here; after that the board slows under its own angular
                // drag, and this state only measures how far it has turned.
                boardContainer.GetComponent<Rigidbody2D>().AddTorque(levelEditorSettings.superspinTorqueForce, ForceMode2D.Impulse);
                currentState = gameStates.superspin;
            }else if(currentState == gameStates.superspin)
            {
                // eulerAngles.z wraps within 0 to 360, so a smaller reading than last frame is
                // treated as a wrap. For example, last 350 and now 10 gives a last value of -10
                // and adds 20 degrees.
                float angle = boardContainer.transform.eulerAngles.z;
                if (superspinLastAngle > angle)
                {
                    superspinLastAngle -= 360;
                }
                superspinAngleProgress += angle - superspinLastAngle;
                superspinLastAngle = angle;
                
                bool isOver = superspinAngleProgress >= superspinAngleDuration;
               

                if (isOver)
                {
                    // When the spin ends, the superspin flag on the borders is cleared and their
                    // volatility reset before play resumes.
                    arenaBorders.superspinEnabled = false;
                    arenaBorders.clearVolatility();
                    currentState = gameStates.playing;
                }
            }
            else if (currentState == gameStates.lost)
            {
                loseGame();
            }
            else if (currentState == gameStates.postLostDelay)
            {
                postLose();
            }
            else if (currentState == gameStates.preWinAnimation)
            {
                preWinAnimation();
            }
            else if (currentState == gameStates.win)
            {
                winGame();
            }
            else if (currentState == gameStates.playing)
            {
                // Once a bullet is ready, the board metadata is rescanned and the stars
                // recomputed, so both reflect the result of the previous shot before aiming
                // starts.
                if (ensureBulletAnimate())
                {
                    gameBoardMetaInfo.rescan();
                    updateStars();
                    currentState = gameStates.aiming;
                }
            }

            // This check runs after the state dispatch, so a bubble touching a border forces lost
            // even if a branch above set another state this frame. clearGameSoft in loseGame then
            // nulls collidingBubble so the check does not fire again.
            if (arenaBorders.collidingBubble != null && levelEditorSettings.arenaCollisionLossEnabled)
            {
                currentState = gameStates.lost;
                arenaBorders.collidingBubble.startDangerZoneCrash();
            }
        }

        /// <summary>
        /// Update has no branch for postLandingCorrection, so that state is advanced only here, on
        /// the physics step.
        /// </summary>
        public void FixedUpdate()
        {
            if(currentState == gameStates.postLandingCorrection)
            {
                phasePostLanding();
            }
        }

        /// <summary>
        /// Builds the per-level board data, mechanics objects and bubble instances. It needs
        /// createInstanceContainer to have run first, and the arena borders stay inactive until
        /// everything is in place.
        /// </summary>
        private void initGame()
        {
            arenaBorders.gameObject.SetActive(false);
            PlayerPreferencesWrapper.getInstance().setLastPlayedLevel(levelIndex);

            Level loadedLevel = levelToInit.getLevel();
            gameBoard = initGameBoard(loadedLevel.gameBoard);
            // bubbleObjectBoard takes gameBoard's shape and is filled with bubble objects by the
            // loop below.
            bubbleObjectBoard = gameBoard.convert<BubbleFieldAdapter>();
            gameBoardMetaInfo = new GameBoardMetaInfo(gameBoard);
            // The pool draws from the level's own bubble list through BubbleFeeder and uses the
            // board metadata together with the settings for queue sizes, spacing and reload
            // animation time.
            bubblePool = new BubblePool(new BubbleFeeder(loadedLevel.bubblePool), bubbleFactory, gameBoardMetaInfo, levelEditorSettings.bubblesInPoolSizes, levelEditorSettings.bubbleScale, levelEditorSettings.toBeBulletsDistances, levelEditorSettings.loadingBulletAnimationDuration);

            bubbleFactory.setParentTransform(boardContainer.transform);
            bubbleDrop = new Mechanics.BubbleDrop();
            landingTouch = new LandingTouch(gameBoard, bubbleFactory, bubbleObjectBoard);
            landing = new Landing(gameBoard, bubbleObjectBoard, levelEditorSettings.bubbleDistance, levelEditorSettings.scale, levelEditorSettings.bubbleScale, bubbleFactory, canvasScale);

            penaltyBubbles = new PenaltyBubbles(bubbleFactory, landing, gameBoardMetaInfo, arenaBorders);
            stars = new Stars(gameBoard, levelEditorSettings.star2Percentage, levelEditorSettings.star3Percentage);

            AimingObject aimingArrow = new AimingArrow(arrowPrefab, aimingObjectsContainer);
            // Passed into Aiming and run on each shot: it hides the tutorial pointer and closes
            // the laser tutorial popup if one is open.
            Action onShot = () =>
            {
                tutorialHelper.hideTutorialPointer();
                if(laserTutorialPopUpInstance != null)
                {
                    popUpController.closePopUp(laserTutorialPopUpInstance);
                    laserTutorialPopUpInstance = null;
                }
            };
            aiming = new Aiming(levelEditorSettings.shootingSpot, levelEditorSettings.shootingSpeed, levelEditorSettings.aimingMinimumY, onShot, aimingArrow, levelEditorSettings.bubbleBreadcrumbEnabled);
            // Clears superspin state so a request or active spin from the previous level does not
            // carry over.
            arenaBorders.superspinEnabled = false;
            superspinRequested = false;

            background.GetComponent<Image>().sprite = levelEditorSettings.getGameplayBackground(levelIndex);

            //PREFAB INIT
            int width = gameBoard.levelRowWidth;
            int height = gameBoard.getRowCount();
            Point point = new Point();
            // Every row is walked across the full levelRowWidth; empty fields are skipped, and
            // each other field gets a bubble registered at the same point in bubbleObjectBoard.
            for (point.y = 0; point.y < height; point.y++)
            {
                for (point.x = 0; point.x < width; point.x++)
                {
                    Field field = gameBoard.getField(point);
                    if (field.isEmpty())
                    {
                        continue;
                    }
                    Bubble item = bubbleFactory.createBubbleAt(gameBoard, point, field);
                    bubbleObjectBoard.setField(point, new BubbleFieldAdapter(item));

                }
            }
            // currentState is still beforeInit here, so if this call has to refill an empty pool
            // it does not plan penalty shooting.
            ensureBullet();
            arenaBorders.gameObject.SetActive(true);
            tutorialPhaseIndex = 0;
            tutorialHelper.hideTutorialPointer();
            starCounter.text = "" + PlayerPreferencesWrapper.getInstance().getStarTotalCount();
			// A zero value snaps the bar straight to empty instead of letting Update ease it down.
			setStarProgressBarValue(0);
            
            boosterWon = WinPopUp.boosters.noBooster;
        }

        /// <summary>
        /// Replaces random placeholders in the loaded board in place, then wraps it with argument
        /// 10 and returns the wrapped board, which the rest of the level uses.
        /// </summary>
        private GameBoard<Field> initGameBoard(GameBoard<Field> gameBoard)
        {
            int gameBoardFieldCount = gameBoard.getFieldCount();
            for (int i = 0; i < gameBoardFieldCount; i++)
            {
                gameBoard.setField(i, initGameField(gameBoard.getField(i), gameBoard.colorCount));
            }
            gameBoard = gameBoard.wrapGameBoard(10);
            return gameBoard;
        }

        /// <summary>
        /// UnityEngine.Random.Range with ints excludes the upper bound, so with colorCount 4 the
        /// color index is 0 to 3. A random field becomes a plain bubble of that color, a randomIce
        /// field becomes an ice bubble, and any other field is returned unchanged.
        /// </summary>
        private Field initGameField(Field field, int maxColorCount)
        {
            if (field.isSpecial(Field.specialItems.random))
            {
                int randomColorIndex = UnityEngine.Random.Range(0, maxColorCount);
                return new Field(randomColorIndex);
            }
            else if (field.isSpecial(Field.specialItems.randomIce))
            {
                int randomColorIndex = UnityEngine.Random.Range(0, maxColorCount);
                return new Field(Field.types.bubble, randomColorIndex, Field.bubbleModifiers.ice);
            }

            return field;
        }

        /// <summary>
        /// A full reset: destroying instanceContainer removes the board, bubbles, breadcrumbs,
        /// aiming objects and bullet containers in one call.
        /// </summary>
        private void clearGame()
        {
            if (instanceContainer != null)
            {
                Destroy(instanceContainer);
                instanceContainer = null;
            }
            bullet = null; //because of clear Level (the app will be freezed in phaseAiming if bullet is has been already destroyed etc.)
            clearGameSoft();
        }

        /// <summary>
        /// The light reset used on win and lose. Clearing collidingBubble stops Update's border
        /// check, and zeroing angular velocity stops the board spinning.
        /// </summary>
        private void clearGameSoft()
        {
            arenaBorders.collidingBubble = null;
            if (boardContainer != null)
            {
                boardContainer.GetComponent<Rigidbody2D>().angularVelocity = 0;
            }
        }

        /// <summary>
        /// The factory is built again here so it picks up the canvasScale stored by
        /// enableController. The containers are scaled by settings.scale, so the board center at
        /// local centerCoords sits at centerCoords * scale, which is the value used elsewhere for
        /// the center.
        /// </summary>
        private void createInstanceContainer()
        {
            createBubbleFactory();

            instanceContainer = new GameObject("InstanceContainer");
            instanceContainer.transform.SetParent(instanceContainerAnchor.transform);
            instanceContainer.transform.localPosition = Vector2.zero;
            instanceContainer.transform.localScale = new Vector2(levelEditorSettings.scale, levelEditorSettings.scale);

            boardContainer = Instantiate(boardContainerPrefab);
            boardContainer.transform.SetParent(instanceContainer.transform);
            boardContainer.transform.localPosition = levelEditorSettings.centerCoords;
            boardContainer.transform.localScale = Vector2.one * levelEditorSettings.bubbleScale;
            boardContainer.GetComponent<Rigidbody2D>().angularDrag = levelEditorSettings.rotationBoardDrag;
            centralHexagon = boardContainer.GetComponentInChildren<CentralHexagon>();

            // The breadcrumb container gets the same bubble scale as the board, and the
            // BubbleBreadcrumbSpore on the bubble prefab asset is pointed at it for each level.
            bubbleBreadcrumbContainer = Instantiate(bubbleBreadcrumbContainerPrefab);
            bubbleBreadcrumbContainer.transform.SetParent(instanceContainer.transform);
            bubbleBreadcrumbContainer.transform.localScale = Vector2.one * levelEditorSettings.bubbleScale;
            //init containers
            levelEditorSettings.bubblePrefab.GetComponent<BubbleBreadcrumbSpore>().setParentTransform(bubbleBreadcrumbContainer.transform);


            aimingObjectsContainer = new GameObject("AimingObjectsContainer");
            aimingObjectsContainer.transform.SetParent(instanceContainer.transform);
            aimingObjectsContainer.transform.localScale = Vector2.one;

            bulletBubbleContainer = new GameObject("BulletBubbleContainer");
            bulletBubbleContainer.transform.SetParent(instanceContainer.transform);
            bulletBubbleContainer.transform.localScale = Vector2.one;
        }

        private void createBubbleFactory()
        {
            bubbleFactory = new BubbleFactory(levelEditorSettings.centerCoords, levelEditorSettings.bubblePrefab, levelEditorSettings.bubbleDistance, levelEditorSettings.scale, canvasScale, getDangerZoneBorders(), getArenaBorders());
        }

        /// <summary>
        /// Moves each wall inward by dangerZoneDistance, in the order bottom, right, top, left. For
        /// example, walls at -500, 300, 500, -300 with a distance of 50 become -450, 250, 450,
        /// -250.
        /// </summary>
        private float[] getDangerZoneBorders()
        {
            float[] visibleArenaBorders = getArenaBorders();
            float[] currentArenaBorders = {
                visibleArenaBorders[0] + levelEditorSettings.dangerZoneDistance,
                visibleArenaBorders[1] - levelEditorSettings.dangerZoneDistance,
                visibleArenaBorders[2] - levelEditorSettings.dangerZoneDistance,
                visibleArenaBorders[3] + levelEditorSettings.dangerZoneDistance,
            };
            return currentArenaBorders;
        }

        /// <summary>
        /// Takes the inner edge of each wall collider and multiplies it by canvasScale. For
        /// example, a bottom collider with offset.y -600 and size.y 200 gives an edge at -500
        /// before scaling.
        /// </summary>
        private float[] getArenaBorders()
        {
            BoxCollider2D[] borders = this.arenaBorders.GetComponents<BoxCollider2D>();
            // Relies on the collider order on arenaBorders being bottom, right, top, left.
            // Reordering the components would swap the walls.
            float[] arenaBorders = {
                (borders[0].offset.y + borders[0].size.y/2) * canvasScale,//bottom border wall
                (borders[1].offset.x - borders[1].size.x/2) * canvasScale,//right border wall
                (borders[2].offset.y - borders[2].size.y/2) * canvasScale,//top border wall
                (borders[3].offset.x + borders[3].size.x/2) * canvasScale,//left border wall
            };
            return arenaBorders;
        }

        /// <summary>
        /// The immediate version of bullet loading. It does nothing while a bullet exists;
        /// otherwise it refills an empty pool, snaps the queued bubbles into place without
        /// animation and takes the next one as the bullet.
        /// </summary>
        private void ensureBullet()
        {
            if (bullet != null)
            {
                return;
            }
            if (bubblePool.isStackEmpty())
            {
                bubblePool.prepareBubblePoolStack(levelEditorSettings.shootingSpot, bulletBubbleContainer.transform);
                if(currentState != gameStates.beforeInit && levelEditorSettings.penaltyBubblesEnabled)
                {
                    penaltyBubbleShootingPlanned = true;
                }
            }
            bubblePool.fixToBeBulletsPositions(levelEditorSettings.shootingSpot);
            setupBullet();
        }

        /// <summary>
        /// Returns true only when a bullet is ready. With an empty pool it falls back to
        /// ensureBullet and returns false, so the next frame finds the bullet set. Otherwise it
        /// animates the queue forward and takes a bullet only after that animation has finished.
        /// </summary>
        private bool ensureBulletAnimate()
        {
            if (bullet != null)
            {
                return true;
            }
            if (bubblePool.isStackEmpty())
            {
                ensureBullet();
                return false;
            }
            bool animationCompleted = bubblePool.animateToBeBulletsPositions(levelEditorSettings.shootingSpot);
            if (!animationCompleted)
            {
                return false;
            }
            setupBullet();
            return true;
        }

        /// <summary>
        /// Takes the next pool bubble and switches it into bullet mode, ready for aiming.
        /// </summary>
        private void setupBullet()
        {
            bullet = bubblePool.getNext();
            bullet.castAsBullet();
            bullet.getModule<BubbleBullet>().prepareShooting();
        }

        /// <summary>
        /// Resets the intro timers, shrinks the board to almost nothing when the start animation is
        /// on, resets both star intros, and parks the star countdown so no stale reveal fires.
        /// </summary>
        private void phasePreStartAnimation()
        {
            preStartCurrent = 0;
            startAnimationTimedElapsed = 0;
            if (levelEditorSettings.startAnimationEnabled)
            {
                boardContainer.transform.localScale = Vector2.one * 0.01f;
            }
            AudioWrapper.playGameStart();
            currentState = gameStates.startAnimation;
            StarsIntro1.ResetAnimation();
            StarsIntro2.ResetAnimation();

            m_TimeToLateUpdate = 9999999f;
        }

        /// <summary>
        /// Once the intro is done, or at once when it is disabled, the state moves to aiming.
        /// tutorialPhaseIndex limits each first- or second-level tutorial to one showing per level,
        /// while the laser tutorial points at the laser switch using the reversed pointer
        /// direction.
        /// </summary>
        private void phaseStartAnimation()
        {
            if (levelEditorSettings.startAnimationEnabled && !startAnimation())
            {
                return;
            }
            currentState = gameStates.aiming;
            if (tutorialHelper.isFirstLevelTutorial(levelIndex) && tutorialPhaseIndex == 0)
            {
                tutorialPhaseIndex = 1;
                tutorialHelper.showTutorialPointer(new Vector2(25, -25), new Vector2(-0.5f, HexGrid.getInstance().hexRatio));
            }
            else if (tutorialHelper.isSecondLevelTutorial(levelIndex) && tutorialPhaseIndex == 0)
            {
                tutorialPhaseIndex = 1;
                tutorialHelper.showTutorialSpeechBubble();
            }else if (tutorialHelper.isLaserTutorial())
            {
                laserTutorialFirstPart = true;
                tutorialHelper.showTutorialPointer(laserSwitch.transform.position, -new Vector2(-0.5f, HexGrid.getInstance().hexRatio));
            }
        }

        /// <summary>
        /// The danger signal resumes only after the superspin window has passed. A pending
        /// superspin request is handled before aiming.iterate, so the bullet does not move on the
        /// frame the spin starts.
        /// </summary>
        private void phaseAiming()
        {
            if (!isSuperspinInProgress(DateTime.Now.Ticks))
            {
                dangerSignalCoordinator.unpause();
            }

            if (superspinRequested)
            {
                superspinRequested = false;
                currentState = gameStates.superspinInit;
                return;
            }
            Aiming.aimingEvents aimingEvent = aiming.iterate(bullet);
            // Reaching the bounce limit does not lose the bubble: a clone of its field is put at
            // the front of the pool, so the same color comes back next, and the bullet object is
            // destroyed.
            if (aimingEvent == Aiming.aimingEvents.bounceTresholdReached)
            {
                var replacingField = bullet.getModule<BubbleField>().getField().clone();
                bubblePool.prependBubble(levelEditorSettings.shootingSpot, bulletBubbleContainer.transform, replacingField);

                Destroy(bullet.gameObject);
                currentState = gameStates.playing;
                bullet = null;
            }
            else if (aimingEvent == Aiming.aimingEvents.shootingSpotBreached)
            {
                currentState = gameStates.lost;
            }
            else if (aimingEvent == Aiming.aimingEvents.bulletLanding && !landing.processLanding(bullet, boardContainer.transform))
            {
                bullet.dropBubble();
                bullet = null;
                currentState = gameStates.playing;
            }
            else if (aimingEvent == Aiming.aimingEvents.bulletLanding)
            {
                currentState = gameStates.postLandingCorrection;
            }
            else if (aimingEvent == Aiming.aimingEvents.shoot)
            {
                arenaBorders.clearVolatility();
            }
        }

        /// <summary>
        /// Waits until the landed bubble has finished its correction, then pushes the board in the
        /// direction the bullet was turning and moves on to touch resolution.
        /// </summary>
        private void phasePostLanding()
        {
            if (!landing.bubblePostLanding(bullet))
            {
                return;
            }
            gameBoardImpactRotation(bullet.getModule<BubbleFlying>().clockwiseTorque);
            currentState = gameStates.onTouch;
        }

        /// <summary>
        /// In Unity 2D, positive torque turns counter-clockwise, so a clockwise impact uses the
        /// sign -1.
        /// </summary>
        private void gameBoardImpactRotation(bool clockwise)
        {
            if (levelEditorSettings.gameBoardImpactRotationEnabled)
            {
                Rigidbody2D rigidBody = boardContainer.GetComponent<Rigidbody2D>();
                //angularDrag variable is not Drag for rigidBody. It determines speed of rotation.
                int sign = clockwise ? -1 : 1;
                float torque = calculateImpactTorque(rigidBody.angularDrag) * sign;
                rigidBody.AddTorque(torque, ForceMode2D.Impulse);
            }
        }

        /// <summary>
        /// The force has two parts. The bubble count, capped at fullBoardBubbleCount, sets the
        /// multiplier: the board gets stronger as it empties. The impact angle then scales it. For
        /// example, with a full count of 100 and 40 bubbles the percentage is 40; a band multiplier
        /// of 2 becomes 2 × 60/100 = 1.2, and adding a minimum of 0.5 gives 1.7.
        /// </summary>
        private float calculateImpactTorque(float angularDrag)
        {
            List<Field> filter = new List<Field>() { new Field(), new Field(Field.specialItems.centerStar) };
            int bubbleCount = gameBoard.getBubbleCount(filter, true);
            if (bubbleCount > levelEditorSettings.fullBoardBubbleCount)
            {
                bubbleCount = levelEditorSettings.fullBoardBubbleCount;
            }
            float bubblePercentage = ((float)bubbleCount / levelEditorSettings.fullBoardBubbleCount) * 100;



            // The first band with min < percentage ≤ max is used, and if no band matches, the
            // first entry is the fallback.
            RotationTorqueMaxMultiplierLevel levelSettings = levelEditorSettings.rotationTorqueMultipliers[0];
            foreach(RotationTorqueMaxMultiplierLevel level in levelEditorSettings.rotationTorqueMultipliers)
            {
                if(level.minBubblePercentage < bubblePercentage && level.maxBubblePercentage >= bubblePercentage)
                {
                    levelSettings = level;
                    break;
                }
            }
            float multiplier = levelSettings.multiplier;
            if (bubbleCount < levelEditorSettings.fullBoardBubbleCount)
            {
                multiplier *= (float)(levelEditorSettings.fullBoardBubbleCount - bubbleCount) / levelEditorSettings.fullBoardBubbleCount;
            }
            multiplier += levelEditorSettings.rotationTorqueMinimum;

            float angle = 180;
            Vector2 landingPosition = bullet.getModule<BubbleLandingCorrection>().preCorrectionLandingPosition;
            Vector2 pivotDirection = landingPosition - levelEditorSettings.centerCoords * levelEditorSettings.scale;
            Vector2 impactDirection = landingPosition - bullet.getModule<BubbleFlying>().lastBouncePosition;
            // Vector3.Angle gives an unsigned angle from 0 to 180 between the center-to-landing
            // direction and the last-bounce-to-landing direction.
            float angleBetweenVectors = Vector3.Angle(pivotDirection, impactDirection);

            // this magic and overcomplicated calculation is to make sure torque at 180 degrees is 0 and goes smootly up torward multiplier at 0 and -180 degrees
            angleBetweenVectors = (angle - angleBetweenVectors) / angle;
            // Worked example: an angle of 90 gives (180 - 90) / 180 = 0.5. With a multiplier of
            // 1.7 and angular drag 3 the torque is 0.5 × 1.7 × 3 = 2.55, and a head-on 180 degrees
            // falls back to the minimum threshold.
            if (angleBetweenVectors < levelEditorSettings.rotationTorqueAngleForceMinTreshold)
            {
                angleBetweenVectors = levelEditorSettings.rotationTorqueAngleForceMinTreshold;
            }
            float torque = angleBetweenVectors * multiplier * angularDrag;
            return torque;
        }

        /// <summary>
        /// Records the death for the level in analytics, stops the board, and starts the delay
        /// before the lose popup.
        /// </summary>
        private void loseGame()
        {
            GoogleAnalyticsWrapper.Instance.death(levelIndex);
            clearGameSoft();
            postLoseTimeElapsed = 0;
            currentState = gameStates.postLostDelay;
        }
        /// <summary>
        /// After the delay the loop is frozen and one lose popup is chosen. The superspin tutorial
        /// comes first and grants a free superspin; then comes the popup offering a spin when one
        /// can be used, then the buy-one-spin popup while superspin is still locked, and otherwise
        /// the popup without a spin.
        /// </summary>
        private void postLose()
        {
            if (postLoseTimeElapsed < postLoseDuration)
            {
                postLoseTimeElapsed += Time.deltaTime;
                return;
            }
            currentState = gameStates.voidState;
            dangerSignalCoordinator.pause();
            AudioWrapper.playLoseWin();

            AccountValuables.AccountValuables account = AccountValuables.AccountValuables.getInstance();
            if(tutorialHelper.isSuperspinTutorial())
            {
                account.addFirstSuperspinFree();
                popUpController.openPopUp(losePopUpWithTutorial, setupLosePopUpWithTutorial);
            }else if (account.canUseSuperspin())
            {
                popUpController.openPopUp(losePopUpWithSpin, setupLosePopUp);
                
            }else if (!account.isBoosterSuperspinUnlocked())
            {
                popUpController.openPopUp(losePopUpBuy1Spin, setupLosePopUp);
            }
            else
            {
                popUpController.openPopUp(losePopUpWithoutSpin, setupLosePopUp);
            }
        }

        /// <summary>
        /// The star count is saved only when it beats the stored count. starsBeforeWin is read
        /// before that write so the win popup can show the difference, and reaching the maximum for
        /// the first time may grant a booster before the popup opens.
        /// </summary>
        private void winGame()
        {
            AudioWrapper.playGameWin();
            clearGameSoft();
            PlayerPreferencesWrapper prefsWrapper = PlayerPreferencesWrapper.getInstance();
            starsBeforeWin = prefsWrapper.getLevelStarCount(levelIndex);
            if (prefsWrapper.getLevelStarCount(levelIndex) < stars.currentStarCount)
            {
                prefsWrapper.setLevelStarCount(levelIndex, stars.currentStarCount);
                AccountValuables.AccountValuables.getInstance().processNewStarCount(false);
                if(stars.currentStarCount == levelEditorSettings.starsPerLevelMax)
                {
                    Debug.Log("tady");
                    firstTimeMaxStarsInLevel();
                }
            }
            GoogleAnalyticsWrapper.Instance.recordLevelComplete(true, levelIndex, stars.currentStarCount);
            popUpController.openPopUp(winPopUp, setupWinPopUp);
            currentState = gameStates.voidState;
        }

        /// <summary>
        /// Passed to openPopUp as a callback that fills the lose popup with the level index.
        /// </summary>
        private void setupLosePopUp(ModestPopupManager.ModestPopUpInterface popUpInstance)
        {
            (popUpInstance as LosePopUp).preparePopUp(levelIndex);
        }
        private void setupLosePopUpWithTutorial(ModestPopupManager.ModestPopUpInterface popUpInstance)
        {
            (popUpInstance as LosePopUpWithTutorial).preparePopUp(levelIndex, true);
        }

        /// <summary>
        /// Reads the star total after winGame has saved this level's stars, so the popup gets the
        /// updated total along with the earned count, the previous count and any booster won.
        /// </summary>
        private void setupWinPopUp(ModestPopupManager.ModestPopUpInterface popUpInstance)
        {
            int starTotal = PlayerPreferencesWrapper.getInstance().getStarTotalCount();
            (popUpInstance as WinPopUp).preparePopUp(levelIndex, stars.currentStarCount, starsBeforeWin, starTotal, boosterWon);
        }

        /// <summary>
        /// No booster is given once the highest unlocked level is past claimBoosterAfterLevel, or
        /// when neither booster is unlocked. With both unlocked, Random.Range(0, 2) gives 0 or 1
        /// and chooses the laser half the time; with only one unlocked, that one is given.
        /// </summary>
        private void firstTimeMaxStarsInLevel()
        {
            AccountValuables.AccountValuables account = AccountValuables.AccountValuables.getInstance();
            bool claimedLaserBooster = account.isBoosterLaserUnlocked();
            bool claimedSuperspinBooster = account.isBoosterSuperspinUnlocked();
            if (PlayerPreferencesWrapper.getInstance().getHighestUnlockedLevel() > AccountValuables.AccountValuables.claimBoosterAfterLevel)
            {
                return;
            }
            if(claimedLaserBooster == false && claimedSuperspinBooster == false)
            {
                return;
            }
            bool giveLaser;
            if(claimedLaserBooster == true && claimedSuperspinBooster == true)
            {
                giveLaser = UnityEngine.Random.Range(0, 2)%2 == 0;
            }
            else
            {
                giveLaser = claimedLaserBooster;
            }
            if (giveLaser)
            {
                account.addLasers(1);
                boosterWon = WinPopUp.boosters.laser;
            }
            else
            {
                account.addSuperspins(1);
                boosterWon = WinPopUp.boosters.superspin;
            }
        }

        /// <summary>
        /// The first frame, while elapsed is still 0, drops every bubble and breaks the hexagon.
        /// After two seconds the timer goes back to 0 for the next level and the state moves to
        /// win.
        /// </summary>
        private void preWinAnimation()
        {
            if(preWinAnimationTimedElapsed == 0)
            {
                AudioWrapper.playBreakingGameboardCenter();
                for (int i = 0; i < bubbleObjectBoard.getFieldCount(); i++)
                {
                    BubbleFieldAdapter adapter = bubbleObjectBoard.getField(i);
                    if (!adapter.isEmpty())
                    {
                        adapter.bubble.dropBubble();
                    }
                }
                centralHexagon.breakHexagon();
            }
            if (preWinAnimationTimedElapsed >= preWinAnimationDuration)
            {
                preWinAnimationTimedElapsed = 0;
                currentState = gameStates.win;
            }
            preWinAnimationTimedElapsed += Time.deltaTime;
        }

        /// <summary>
        /// Tears down the level before hiding the controller, so no containers remain while it is
        /// inactive.
        /// </summary>
        public void disableController()
        {
            clearGame();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Stores the level to build and resets the state to beforeInit. The canvasScale stored
        /// here is read when the next Update recreates the factory and containers.
        /// </summary>
        public void enableController(LevelPromise levelToInit, int levelIndex, float canvasScale)
        {
            gameObject.SetActive(true);
            this.levelToInit = levelToInit;
            this.levelIndex = levelIndex;
            this.canvasScale = canvasScale;
            currentState = gameStates.beforeInit;
            background.GetComponent<Image>().sprite = levelEditorSettings.getGameplayBackground(levelIndex);
            background.gameObject.SetActive(true);
        }

        /// <summary>
        /// Settles a landed bullet. A skull touch loses the level, and a center touch starts the
        /// win sequence with the bullet still set. Any other outcome clears the bullet, and only a
        /// match or a drop goes further, adding a new bubble in a color still on the board to the
        /// pool.
        /// </summary>
        private void resolveTouch()
        {
            LandingTouch.touchEvents touchEvent = landingTouch.phaseOnTouch(bullet, levelEditorSettings.bubbleMatchDestroyEnabled, levelEditorSettings.bubbleSkullEnabled, levelEditorSettings.winGameEnabled, levelEditorSettings.floatingBubbleDropEnabled, levelEditorSettings.bubbleMatchMinimum);
            if (touchEvent == LandingTouch.touchEvents.skullTouch)
            {
                bullet = null;
                currentState = gameStates.lost;
                return;
            }
            else if (touchEvent == LandingTouch.touchEvents.centerTouch)
            {
                currentState = gameStates.preWinAnimation;
                return;
            }
            else
            {
                bullet = null;
                if (touchEvent != LandingTouch.touchEvents.matchHappened && touchEvent != LandingTouch.touchEvents.drop)
                {
                    currentState = gameStates.playing;
                    return;
                }
                bubblePool.appendBubble(levelEditorSettings.shootingSpot, bulletBubbleContainer.transform, gameBoardMetaInfo.getRandomFieldPresent());
            }
            List<Field> filter = new List<Field>() { new Field(), new Field(Field.specialItems.centerStar) };
            // In the first-level tutorial, once the board count with this filter reaches zero, the
            // pointer moves to the board center in canvas coordinates.
            if(tutorialHelper.isFirstLevelTutorial(levelIndex) && tutorialPhaseIndex == 1 && gameBoard.getBubbleCount(filter, true) == 0)
            {
                tutorialPhaseIndex = 2;
                tutorialHelper.showTutorialPointer(levelEditorSettings.centerCoords * levelEditorSettings.scale * canvasScale, new Vector2(-0.5f, HexGrid.getInstance().hexRatio));
            }

            gameBoardMetaInfo.rescan();
            // When no color fields remain, every droppable special bubble is destroyed at once so
            // it cannot stay on the board.
            if (gameBoardMetaInfo.getColorFieldsCount() == 0)
            {
                List<Point> specialFields = gameBoardMetaInfo.getAllDroppableSpecielFields();
                List<Bubble> specialFieldBubbles = new List<Bubble>();
                foreach (Point special in specialFields)
                {
                    specialFieldBubbles.Add(bubbleObjectBoard.getField(special).bubble);
                }
                bubbleFactory.destroyBubbleBulk(specialFieldBubbles, gameBoard, bubbleObjectBoard);
            }
            arenaBorders.collidingBubble = null;
            // A drop also lets floating bubbles fall, shows motivation text for the number popped,
            // and waits in bubblesDropping for the destroy queue. The board is rescanned again so
            // the regenerated pool fields match the colors left.
            if (touchEvent == LandingTouch.touchEvents.drop)
            {
                dropFloatingBubbles();
                motivationTextContainer.triggerText(landingTouch.bubblesPoppedLastTime);
                currentState = gameStates.bubblesDropping;
                gameBoardMetaInfo.rescan();
                bubblePool.regenerateStackFields();
                return;
            }
            
            currentState = gameStates.playing;
        }

        /// <summary>
        /// Updates the progress target every time. When the star count changes, the matching intro
        /// plays at once, and the sound and hexagon update are delayed through m_TimeToLateUpdate:
        /// 1.3 s for two stars or any other count, 0.7 s for three stars.
        /// </summary>
        private void updateStars()
        {
            int oldStarCount = stars.currentStarCount;
            int currentStarCount = stars.updateStarCount();
            setStarProgressBarValue(stars.getPercentageDone());
            if (oldStarCount == currentStarCount)
            {
                return;
            }


            {
                ShowNewStarCount = currentStarCount;

                if (ShowNewStarCount == 2)
                {
                    AudioWrapper.playWinPopUpStar2();
                    StarsIntro1.Show(false);
                    m_TimeToLateUpdate = 1.300f;
                }

                if (ShowNewStarCount == 3)
                {
                    AudioWrapper.playWinPopUpStar3();
                    StarsIntro2.Show(true);

                    // Reaching three stars without seeing the two-star intro also shows the first
                    // intro, so both are visible.
                    if (!StarsIntro1.Showed)
                    {
                        StarsIntro1.Show(true);
                    }

                    m_TimeToLateUpdate = 0.70f;
                }
                else
                {
                    m_TimeToLateUpdate = 1.300f;
                }
            }
        }

        /// <summary>
        /// int.MaxValue means no star change has been recorded yet, and the large countdown keeps
        /// the first frames from firing a reveal.
        /// </summary>
        int ShowNewStarCount = int.MaxValue;
        float m_TimeToLateUpdate = 99999;
        /// <summary>
        /// Fired once by the Update countdown: it plays the achievement sound for two or three
        /// stars and always passes the count to the hexagon.
        /// </summary>
        void LateUpdateStarInfo()
        {
            if( ShowNewStarCount == 2 )
            {
                AudioWrapper.playStarAchieved2();
            }
            
            if (ShowNewStarCount == 3)
            {
                AudioWrapper.playStarAchieved3();
            }

            centralHexagon.showImprisonedStars(ShowNewStarCount);
        }

        /// <summary>
        /// After the 0.6 s pre-delay, the first frame swaps in the intro angular drag and every
        /// frame adds torque. The scale grows linearly from 0.1 to bubbleScale; with bubbleScale 1
        /// and a 2 s duration, 1 s in gives 0.55. Once the time passes the duration, the scale is
        /// snapped and the original drag restored.
        /// </summary>
        private bool startAnimation()
        {
            if (preStartCurrent < preStartDelay)
            {
                preStartCurrent += Time.deltaTime;
                return false;
            }


            float originalScale = 0.1f;
            float scale = levelEditorSettings.bubbleScale;
            Rigidbody2D rigidBody = boardContainer.GetComponent<Rigidbody2D>();
            if (startAnimationTimedElapsed == 0)
            {
                startAnimationOriginalAngularDrag = rigidBody.angularDrag;
                rigidBody.angularDrag = levelEditorSettings.startAnimationAngularDrag;
            }
            rigidBody.AddTorque(levelEditorSettings.startAnimationTorqueForce, ForceMode2D.Impulse);
            boardContainer.transform.localScale = Vector2.one * (originalScale + (scale - originalScale) * startAnimationTimedElapsed / levelEditorSettings.startAnimationDuration);
            if (startAnimationTimedElapsed > levelEditorSettings.startAnimationDuration)
            {
                boardContainer.transform.localScale = Vector2.one * scale;
                rigidBody.angularDrag = startAnimationOriginalAngularDrag;
                return true; //end startAnimation
            }
            startAnimationTimedElapsed += Time.deltaTime;
            return false;
        }

        public void useBoosterLaser()
        {
            if (aiming.isLaserOn())
            {
                return; //illegal to fire two lasers on top of each other
            }
            // tryUseLaser runs only after the guard above, so a press while a laser is on never
            // spends a laser; when none is left the shop opens.
            if (!AccountValuables.AccountValuables.getInstance().tryUseLaser())
            {
                popUpController.openPopUp(shopPopUp);
                return;
            }
            GoogleAnalyticsWrapper.Instance.boosterUseLaser(levelIndex);
            if (laserTutorialFirstPart)
            {
                laserTutorialFirstPart = false;
                tutorialHelper.hideAll();
                laserTutorialPopUpInstance = popUpController.openPopUpIntoExistingLayer(laserTutorialPopUp) as LaserTutorialPopUp;
            }
            GameObject laserContainer = new GameObject("Laser");

            // One bit per layer index: indices 8 and 9 would give 256 | 512 = 768, so the laser
            // hits only bubbles and borders.
            int layerMask = (1 << levelEditorSettings.bubbleCollisionLayerIndex) | (1 << levelEditorSettings.borderCollisionLayerIndex);
            AimingObject laser = new Laser(laserPartPrefab, laserDotPrefab, laserContainer, aimingObjectsContainer, layerMask, levelEditorSettings.shootingColliderScale, levelEditorSettings.bubbleBounceTreshold, canvasScale, levelEditorSettings.scale);
            aiming.setAimingObject(laser);
            Destroy(laserContainer);
            // The screen-area effect is parented to instanceContainer, so it is removed with the
            // level.
            Instantiate(laserScreenAreaPrefab, instanceContainer.transform);
            AudioWrapper.playBoosterUseLaser();
        }

        public void useBoosterSuperspin()
        {
            
            // Analytics record the use only when the request was accepted.
            if (useBoosterSuperspinInner())
            {
                GoogleAnalyticsWrapper.Instance.boosterUseSuperspin(levelIndex);
            }
        }

        /// <summary>
        /// The checks run from cheapest to costliest, and only dryRunSuperspin spends a superspin,
        /// so a press during an active spin or within the cooldown costs nothing. For example, with
        /// the 3 s interval a press 2 s after the last accepted one is rejected.
        /// </summary>
        private bool useBoosterSuperspinInner()
        {
            if (arenaBorders.superspinEnabled)
            {
                return false;
            }
            long now = DateTime.Now.Ticks;
            if (isSuperspinInProgress(now))
            {
                return false;
            }
            if (!dryRunSuperspin())
            {
                return false;
            }
            superSpinLastUsageTicks = now;
            superspinRequested = true;
            return true;
        }

        private bool isSuperspinInProgress(long currentTicks)
        {
            // A DateTime tick is 100 ns, so TimeSpan turns the tick difference into seconds for
            // the comparison.
            TimeSpan interval = new TimeSpan(currentTicks- superSpinLastUsageTicks);
            return interval.TotalSeconds < superspinStartMinIntervalSeconds;
        }

        /// <summary>
        /// Despite the name, this spends a superspin when one is available. Otherwise it opens the
        /// shop if superspin is unlocked, or starts the buy-and-spin flow with its string argument
        /// if it is locked.
        /// </summary>
        private bool dryRunSuperspin()
        {
            AccountValuables.AccountValuables account = AccountValuables.AccountValuables.getInstance();
            if (account.tryUseSuperspin())
            {
                return true;//Account: superspin consumed
            }
            else
            {
                if (account.isBoosterSuperspinUnlocked())
                {
                    popUpController.openPopUp(shopPopUp);
                }
                else
                {
                    shopPopUp.buySuperspinAndSpin("04");
                }
                return false; //Not enough superspins
            }
        }

        /// <summary>
        /// Zeroing the last-use ticks clears the cooldown so the request passes. A bullet still in
        /// flight is removed and any penalty shooting cancelled, so the board resumes from a calm
        /// state in aiming, where the spin request is taken up.
        /// </summary>
        public void useBoosterSuperspinAfterDeath()
        {
            popUpController.closeAllPopUpLayers();
            superSpinLastUsageTicks = 0;
            useBoosterSuperspinInner();
            GoogleAnalyticsWrapper.Instance.boosterUseSuperspinOnDeath(levelIndex);
            if (bullet != null && bullet.hasModuleActive<BubbleFlying>())
            {
                Destroy(bullet.gameObject);
                bullet = null;
            }
            penaltyBubbleShootingPlanned = false;
            penaltyBubbles.clearAllPenaltyBubbles();

            // Putting one bubble into an empty pool first lets ensureBullet skip its refill path,
            // which would otherwise plan penalty shooting.
            if (bullet == null && bubblePool.isStackEmpty())
            {
                bubblePool.prependBubble(levelEditorSettings.shootingSpot, bulletBubbleContainer.transform, gameBoardMetaInfo.getRandomFieldPresent());
                bubblePool.fixToBeBulletsPositions(levelEditorSettings.shootingSpot);
            }
            ensureBullet();
            currentState = gameStates.aiming;
        }

        public void playShootingSound(Bubble bubble)
        {
            // The laser sound plays only for normal shots while a laser is on; penalty bubbles
            // always use the normal shot sound.
            if (aiming.isLaserOn() && !bubble.hasModuleActive<BubblePenalty>())
            {
                AudioWrapper.playBubbleShootLaser();
            }
            else
            {
                AudioWrapper.playBubbleShoot();
            }
        }

        private void dropFloatingBubbles()
        {
            // Every point that bubbleDrop reports is passed to the factory's empty-stack destroy
            // call, with both boards, so the data and the objects are cleared together.
            List<Point> pointsToDrop = bubbleDrop.getPointsToDrop(gameBoard);
            foreach (Point point in pointsToDrop)
            {
                Bubble bubbleToDestroy = bubbleObjectBoard.getField(point).bubble;
                bubbleFactory.destroyBubblesOnEmptyStack(bubbleToDestroy, gameBoard, bubbleObjectBoard);
            }
        }

	    /// <summary>
	    /// The target that Update eases the fill bar toward.
	    /// </summary>
	    private float m_ProgressValue;
	    private void setStarProgressBarValue(float progressValue)
		{
			// Only zero snaps the bar immediately; any other value is reached gradually by Update.
			if(progressValue == 0)
			{
				starProgressBarFill.fillAmount = 0;
			}
			m_ProgressValue = progressValue;
		}
    }
}
