/*
 * Plays single levels end to end through the host's text commands, then checks what the scene, the
 * stored preferences and the printed log show. Each test starts the game with start, startLevel or
 * startOwnLevel from GameTest; an own level is built from rows of cell letters and a string of
 * shot digits. The test then aims with touch, move and release, or with shootAt, and runs frames
 * until the result settles. The checks read the live scene by object name, the anchored bubbles
 * through board, the bullets through queue and the analytics lines through logged. All of this
 * runs on the game's static state, which is why no two tests run in parallel.
 */
using System.Collections.Generic;
using System.Linq;
using BubbleReaper.BubbleBehaviours;
using BubbleReaper.Editor;
using BubbleReaper.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Account = BubbleReaper.AccountValuables.AccountValuables;

namespace BubbleReaper.Tests
{
    /// <summary>
    /// A level from its start to its end: aiming, shots, landing, matches, drops, ice, skull,
    /// stars, penalty volleys, danger, boosters, tutorials and generated levels.
    /// </summary>
    public class PlayTests : GameTest
    {
        /// <summary>
        /// Counts active objects whose Image is enabled and shows a sprite of that name; objects
        /// without an Image fail the pattern and are skipped, so 0 means no bubble drawn with that
        /// sprite is left on screen.
        /// </summary>
        static int showing(string spriteName)
        {
            return Game.active().Count(o => o.GetComponent<Image>() is Image image && image.enabled && image.sprite != null && image.sprite.name == spriteName);
        }

        /// <summary>
        /// A shootAt filter keeping bubbles whose field colorMatches a plain Field of that index;
        /// the digits in own levels' rows and shots become these indices, as "10" giving Field(1),
        /// Field(0) shows.
        /// </summary>
        static System.Func<Bubble, bool> colour(int index)
        {
            return b => field(b).colorMatches(new Field(index));
        }

        static bool isStar(Bubble bubble)
        {
            return field(bubble).isSpecial(Field.specialItems.centerStar);
        }

        [Fact]
        public void levelStartsWithItsBoardQueueAndStoredStars()
        {
            // Two stars on level 0 are written before the first frame; "click 2" then opens the
            // second map button, level index 1, whose stored board and pool the later checks read
            // back from the same save file.
            start(() => PlayerPreferencesWrapper.getInstance().setLevelStarCount(0, 2));
            run("click 2", "frames 200");
            Level level = new CompactStorage(LevelEditorSettings.saveFilePath).loadLevels()[1].level;

            Assert.False(shows("LevelMap"));
            Assert.Equal("background1", find("Background").GetComponent<Image>().sprite.name);
            // The expected count comes from the stored board itself through getBubbleCount with a
            // default Field, so the check holds for whatever layout the level has.
            Assert.Equal(level.gameBoard.getBubbleCount(new List<Field> { new Field() }, true), board().Count);
            Assert.Single(board(), isStar);
            Assert.Equal(Enumerable.Range(0, level.bubblePool.maxStack).Select(level.bubblePool.getField), queue());
            Assert.Equal(new Vector3(0, -4, 0), find("BulletBubbleContainer").transform.GetChild(0).position);
            Assert.Equal("2", text("StarCounter"));
            Assert.Equal(0, find("StarFill").GetComponent<Image>().fillAmount);
            // Both the preference and the analytics line use the zero-based index 1, while the map
            // button clicked was 2.
            Assert.Equal(1, PlayerPrefs.GetInt("lastPlayedLevel", -1));
            Assert.True(logged("analytics: Level / Start / level 1"));
        }

        [Fact]
        public void dragShowsTheArrowToTheFingerAndBelowTheLineHidesIt()
        {
            startLevel(0);
            // Touch and move at one pixel aim without releasing; the arrow tip lands on that
            // pixel's world point (-1.5, 3) and the body is only partly filled.
            run("touch 300 900", "move 300 900");

            Assert.True(find("ArrowTip").transform.position == new Vector3(-1.5f, 3, 0));
            Assert.InRange(find("ArrowBody").GetComponent<Image>().fillAmount, 0.01f, 0.99f);
            run("move 300 205");
            Assert.False(shows("Arrow"));
        }

        [Fact]
        public void shotFliesLeavingBreadcrumbsAndAfterFiveBouncesComesBack()
        {
            startOwnLevel("10", 0, twoPairs);
            // Aimed low and far right, the shot keeps to the walls; after 40 frames it is still
            // flying, the 1 has left the queue and a breadcrumb lies behind it.
            shootAt(new Vector2(4.4f, -3.8f), 40);
            Bubble flying = find("BulletBubbleContainer").GetComponentsInChildren<Bubble>().Single(b => b.hasModuleActive<BubbleFlying>());
            Assert.True(flying.transform.position.x > 2);
            Assert.Equal(new[] { new Field(0) }, queue());
            Assert.NotNull(find("Breadcrumb"));

            // After 600 more frames the flying bubble is gone, the 1 is back at the front of the
            // queue, and the board keeps its five bubbles: two pairs and the star.
            run("frames 600");
            Assert.True(flying == null);
            Assert.Equal(new[] { new Field(1), new Field(0) }, queue());
            Assert.Equal(5, board().Count);
        }

        [Fact]
        public void shotLandsSnappedBesideTheBubbleItHitAndTurnsTheBoard()
        {
            startOwnLevel("11", 0, ".......", ".......", ".......", "..0*1..", ".......", ".......", ".......");
            Rigidbody2D boardBody = find("BoardContainer").GetComponent<Rigidbody2D>();
            float spinBefore = Mathf.Abs(boardBody.angularVelocity);
            shootAt(colour(0), 100);

            // The shot is found by its name once anchored; some other bubble must sit one local
            // unit from it, within 0.001, so the landing snapped to the neighbour distance.
            Bubble landed = board().Single(b => b.name == "BubbleInstance_3");
            Assert.Equal(4, board().Count);
            Assert.Single(queue());
            Assert.Contains(board(), b => b != landed && Mathf.Abs((b.transform.localPosition - landed.transform.localPosition).magnitude - 1) < 0.001f);
            // The intro spin has already run out, so the hit must raise the board's angular speed
            // above five times its resting value.
            Assert.True(Mathf.Abs(boardBody.angularVelocity) > 5 * spinBefore);
        }

        [Fact]
        public void threeOfAColourPopAndTheQueueGainsABubble()
        {
            startOwnLevel("11", 0, twoPairs);
            // The 1 joins the pair of 1s: 5 + 1 - 3 leaves 3 anchored bubbles, the two 0s and the
            // star; the queue's one remaining 1 then gives way to two 0s, the only colour left.
            shootAt(matchable);

            Assert.Equal(3, board().Count);
            Assert.DoesNotContain(board(), b => colour(1)(b));
            Assert.Equal(0, showing("bubble1"));
            Assert.Equal(new[] { new Field(0), new Field(0) }, queue());
        }

        [Fact]
        public void groupsCutOffFromTheCentreDropAndBigPopsMotivate()
        {
            // The 0 shot makes three 0s; the two 1s at the row's left touch the star only through
            // those 0s, so they are cut off, and after 100 more frames only the star is left.
            startOwnLevel("0", 0, ".......", ".......", ".......", "110*...", ".00....", ".......", ".......");
            shootAt(matchable, 60);
            Assert.Equal("Nice!", text("Nice"));

            run("frames 100");
            Assert.Single(board());
            Assert.Equal(0, showing("bubble1"));
        }

        [Fact]
        public void landingWithoutAMatchBreaksTheIceBesideIt()
        {
            startOwnLevel("1", 0, ".......", ".......", ".......", "..a*...", "..1....", ".......", ".......");
            Bubble iced = board().Single(b => field(b).isModified());
            Assert.True(child(iced.gameObject, "Ice").activeSelf);
            shootAt(b => b == iced);

            // Landing beside the iced bubble without three of a kind thaws it to a plain 0 and
            // hides its Ice child; nothing pops, so 3 + 1 bubbles remain.
            Assert.Equal(new Field(0), field(iced));
            Assert.False(child(iced.gameObject, "Ice").activeSelf);
            Assert.Equal(4, board().Count);
        }

        [Fact]
        public void landingOnTheSkullLosesAndOffersToBuyASpin()
        {
            startOwnLevel("0", 0, ".......", ".......", ".......", "..S*...", "..0....", ".......", ".......");
            shootAt(b => field(b).isSpecial(Field.specialItems.skull), 300);
            // The death is logged with index 0 while the text shows Level #1, and escape does not
            // close the buy pop-up.
            Assert.True(logged("analytics: Level / Death / level 0"));
            Assert.Equal("Level #1", text("LevelText"));
            Assert.True(shows("LosePopUpBuy1Spin"));
            run("key escape");
            Assert.True(shows("LosePopUpBuy1Spin"));
        }

        [Fact]
        public void reachingTheCentreStarWinsAndStoresTheStars()
        {
            winOwnLevel();

            Assert.Equal("Level 1 Completed!", text("LevelText"));
            Assert.True(logged("tady"));
            Assert.True(logged("analytics: Level / Complete / level 0 stars 3"));
            Assert.Equal(3, PlayerPreferencesWrapper.getInstance().getLevelStarCount(0));
            Assert.Empty(board());
        }

        [Fact]
        public void clearingHalfTheBoardEarnsTheSecondStar()
        {
            startOwnLevel("1", 0, twoPairs);
            Assert.False(shows("ImprisonedStar2"));
            shootAt(matchable);

            // One match clears the 1s and the fill stands near one half, between 0.49 and 0.51;
            // the second star and its intro show, the third star does not.
            Assert.True(shows("ImprisonedStar2"));
            Assert.False(shows("ImprisonedStar3"));
            Assert.False(shows("StarsIntro1"));
            Assert.True(shows("StarsIntro2"));
            Assert.InRange(find("StarFill").GetComponent<Image>().fillAmount, 0.49f, 0.51f);
        }

        [Fact]
        public void anEmptyQueueBringsAPenaltyVolley()
        {
            startOwnLevel("1", 3, ".......", ".......", "..010..", ".00*00.", "..000..", ".......", ".......");
            shootAt(colour(0));

            // The 1 lands among 0s without a match and empties the queue: the 11 bubbles of the
            // rows, the landed shot and 3 penalty bubbles make 15, and the queue refills with one
            // bullet.
            Assert.Equal(11 + 1 + 3, board().Count);
            Assert.Single(queue());
        }

        [Fact]
        public void bubblesNearAWallSignalDangerAndTouchingItLoses()
        {
            startOwnLevel("0", 0, Enumerable.Repeat("...2...", 13).Append(".00*00.").Concat(Enumerable.Repeat(".......", 13)).ToArray());
            Assert.True(child(find("BubbleInstance_0"), "DangerSignal").activeSelf);
            Assert.Contains(find("AudioSources").GetComponents<AudioSource>(), s => s.clip.name == "dangerZone" && s.loop && s.isPlaying);
            Assert.False(shows("Crash"));

            // The tip touches the wall; after the restart clears its crash, the danger loop sounds again.
            find("ArenaBorders").GetComponent<ArenaBorder>().collidingBubble = find("BubbleInstance_0").GetComponent<Bubble>();
            run("frames 100");
            Assert.True(shows("Crash"));
            run("click Restart", "frames 600");
            Assert.Contains(find("AudioSources").GetComponents<AudioSource>(), s => s.clip.name == "dangerZone" && s.loop && s.isPlaying);

            // A second start inside the same test: twenty 2s in one row left of the star reach the
            // wall at once, so the level is lost without a shot.
            startOwnLevel("0", 0, new string('2', 20) + "*" + new string('.', 20));
            Assert.True(child(find("BubbleInstance_0"), "Crash").activeSelf);
            Assert.True(logged("analytics: Level / Death / level 0"));
            Assert.True(shows("LosePopUpBuy1Spin"));

            // With the arena centre one unit right of the origin, the left wall is 5.5 from it: the
            // tip of an arm four units long is past the danger border but not yet in danger.
            startLevel(0, () =>
            {
                ownLevel("0", 0, new string('0', 10) + "*" + new string('.', 10));
                LevelEditorSettings.Instance.centerCoords = new Vector2(2.5f, 0);
                // With the start animation off, the board keeps its laid-out angle, so the tip's x
                // can be checked to three decimals at -3.
                LevelEditorSettings.Instance.startAnimationEnabled = false;
            });
            Assert.Equal(-3, find("BubbleInstance_0").transform.position.x, 3);
            Assert.False(child(find("BubbleInstance_0"), "DangerSignal").activeSelf);
        }

        [Fact]
        public void withNoColourLeftTheSkullsAndStonesDrop()
        {
            startOwnLevel("0", 0, ".......", ".......", "....S..", "..0*T..", "..0....", ".......", ".......");
            // The 0 shot pops the two 0s; with no colour left, the skull and the other special
            // cell drop and only the star stays.
            shootAt(matchable);

            Assert.Single(board(), isStar);
            Assert.Equal(0, showing("skull") + showing("stone"));
        }

        [Fact]
        public void laserReplacesTheArrowAndItsFirstUseShowsTheTutorial()
        {
            start(() =>
            {
                // Stars on levels 0 and 1 open level index 2, started from the third button; the
                // shop unlock and the one laser are set before the first frame.
                stars(2);
                Account.getInstance().unlockShopAll();
                Account.getInstance().addLasers(1);
            });
            run("click 3", "frames 600");
            Assert.True(shows("Pointer"));

            run("click LaserButton");
            Assert.True(logged("analytics: Booster / Laser / level 2"));
            Assert.True(shows("LaserTutorialPopUp"));
            Assert.False(shows("Pointer"));
            Assert.True(shows("LaserArea"));

            // Aiming at pixel (880, 300) draws the laser instead of the arrow: two to five parts
            // and a dot past x 4.3; afterwards no laser is left to use.
            run("touch 880 300", "move 880 300");
            Assert.False(shows("LaserTutorialPopUp"));
            Assert.False(shows("Arrow"));
            Assert.InRange(Game.active().Count(o => o.name == "LaserPart(Clone)"), 2, 5);
            Assert.Contains(Game.active(), o => o.name == "LaserDot(Clone)" && o.transform.position.x > 4.3f);
            Assert.False(Account.getInstance().tryUseLaser());
        }

        [Fact]
        public void superspinTurnsTheBoardMoreThanOnceAround()
        {
            startLevel(0, () =>
            {
                Account.getInstance().unlockShopAll();
                Account.getInstance().addSuperspins(2);
            });
            Assert.Equal("2", text("SpinCount"));
            // The second click, five frames later, spends no second spin: the count drops only
            // from 2 to 1.
            run("click SuperspinButton", "frames 5", "click SuperspinButton");
            Assert.Equal("1", text("SpinCount"));
            Assert.True(logged("analytics: Booster / Superspin / level 0"));

            float turned = 0;
            Transform boardTransform = find("BoardContainer").transform;
            for (int i = 0; i < 300; i++)
            {
                float before = boardTransform.eulerAngles.z;
                run("frames 1");
                // Each frame's change in z is wrapped into [-180, 180) so crossing 0 counts right:
                // 350 to 10 gives (10 - 350 + 540) % 360 - 180 = 20; the sum must pass 380, more
                // than one full turn.
                turned += (boardTransform.eulerAngles.z - before + 540) % 360 - 180;
            }
            Assert.True(turned > 380);
        }

        [Fact]
        public void spinAfterDeathClosesTheLosePopUpAndPlaysOn()
        {
            startOwnLevel("0", 0, ".......", ".......", ".......", "..S*...", "..0....", ".......", ".......");
            // The spin is granted after the level is open; with one owned, the lose pop-up offers
            // a spin rather than the purchase the skull test sees.
            Account.getInstance().addSuperspins(1);
            shootAt(b => field(b).isSpecial(Field.specialItems.skull), 300);
            Assert.True(shows("LosePopUpWithSpin"));

            // Using it closes the pop-up, spends the only spin and puts the next bullet back at
            // (0, -4, 0).
            run("click Spin", "frames 5");
            Assert.False(shows("layer1"));
            Assert.Equal(0, Account.getInstance().getSuperspin());
            Assert.True(logged("analytics: Booster / SuperspinOnDeath / level 0"));
            Assert.Equal(new Vector3(0, -4, 0), find("BulletBubbleContainer").GetComponentsInChildren<Bubble>()[0].transform.position);
        }

        [Fact]
        public void tutorialsPointAtTheFirstShotAndTheStarAndTalkOnTheSecondLevel()
        {
            startOwnLevel("1", 0, twoPairs);
            Assert.True(shows("Pointer"));
            Assert.True(shows("Highlighter"));
            // Touching hides the pointer; the release is at pixel height 200, below the 205 where
            // the drag test hides the arrow.
            run("touch 450 900", "move 450 900");
            Assert.False(shows("Pointer"));
            run("release 450 200");
            shootAt(matchable);
            shootAt(matchable);
            Assert.True(shows("Pointer"));

            startLevel(1, () => stars(1));
            Assert.True(shows("SpeechBubble"));
        }

        [Fact]
        public void generatedLevelsColourTheirTemplateAnewOnEveryStart()
        {
            start(() => stars(5));
            // stars(5) opens level index 5, the sixth button, whose stored entry carries a
            // generator; the expected count comes from its named template.
            LevelGenerator generator = new CompactStorage(LevelEditorSettings.saveFilePath).loadLevels()[5].levelGenerator;
            GameBoard<Field> template = LevelTemplates.createGameBoardFromTemplate(LevelTemplates.levelTemplates[generator.templateName]);
            run("click 6", "frames 30");
            string first = string.Join(",", board().Select(b => field(b).toInteger()));
            Assert.Equal(template.getBubbleCount(new List<Field> { new Field() }, true), board().Count);
            Assert.All(board().Where(b => field(b).isRegular()), b => Assert.InRange(field(b).index, 0, generator.colorCount - 1));

            // Going back to the map and reopening the same level must give a different joined
            // string of field values, a fresh colouring of the same template.
            run("click MapButton", "frames 30", "click 6", "frames 30");
            Assert.NotEqual(first, string.Join(",", board().Select(b => field(b).toInteger())));
        }
    }
}
