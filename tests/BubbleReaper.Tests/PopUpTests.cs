/*
 * Drives the game through scripted run(...) commands (clicks, key presses and frame counts) and
 * checks the pop-ups that follow a level and those opened from the account's buttons. Each test
 * starts the map or a level, acts, and then reads back what is shown, the PlayerPrefs counters,
 * the account and the log lines. The refused-purchase test needs purchases left uncompleted, so
 * the completed-purchase test switches completion on only inside try and switches it off again in
 * finally.
 */
using System.Collections.Generic;
using System.Linq;
using BubbleReaper.AccountValuables;
using BubbleReaper.Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Account = BubbleReaper.AccountValuables.AccountValuables;

namespace BubbleReaper.Tests
{
    /// <summary>
    /// The pop-ups after a level and the account's: lose and win, shop and purchases, the wheel,
    /// rate us, more stars and the booster locks.
    /// </summary>
    public class PopUpTests : GameTest
    {
        /// <summary>
        /// Seven rows of seven cells with only three filled, so the single shot fired by
        /// loseToSkull has one special target to aim at.
        /// </summary>
        static readonly string[] skullLevel = { ".......", ".......", ".......", "..S*...", "..0....", ".......", "......." };

        void loseToSkull()
        {
            // Targets the board cell whose field is the skull special. Every attempt in the lose
            // test ends through this same shot, so each loss can be checked against the account
            // state set just before it.
            shootAt(b => field(b).isSpecial(Field.specialItems.skull), 300);
        }

        [Fact]
        public void losePopUpOffersWhatTheAccountAllowsAndRestarts()
        {
            startOwnLevel("0", 0, skullLevel);
            Account.getInstance().unlockShopAll();
            loseToSkull();
            // With the shop unlocked, the first loss shows the tutorial variant, which credits
            // exactly one superspin. After 30 frames its pointer has moved onto the Spin button.
            Assert.True(shows("LosePopUpWithTutorial"));
            Assert.Equal(1, Account.getInstance().getSuperspin());
            run("frames 30");
            Assert.True(find("Pointer").transform.position == find("Spin").transform.position);

            // Restart closes the pop-up layer and replays the level. Because the account now holds
            // a superspin, the next loss offers the variant with the spin.
            run("click Restart", "frames 600");
            Assert.False(shows("layer1"));
            loseToSkull();
            Assert.True(shows("LosePopUpWithSpin"));

            // Spending the superspin leaves none, so after returning through the map to level 1
            // the loss shows the variant without the spin.
            Account.getInstance().tryUseSuperspin();
            run("click LoseMap", "frames 30", "click 1", "frames 600");
            loseToSkull();
            Assert.True(shows("LosePopUpWithoutSpin"));

            // Without a level text the pop-up still restarts the level that was lost.
            start(() => stars(2));
            template<LosePopUp>("LosePopUpWithoutSpin").levelText = null;
            run("click 3", "frames 600");
            loseToSkull();
            run("click Restart", "frames 30");
            // Two start lines are expected. Map button 3 opens the level that is logged as level
            // 2, and Restart starts it again. If the restart had started any other level, the
            // count would stay at one.
            Assert.Equal(2, log.Count(line => line == "analytics: Level / Start / level 2"));
        }

        [Fact]
        public void winPopUpShowsTheResultAndNextFliesTheStarsToTheMap()
        {
            winOwnLevel();
            // A three-star win shows only the Stars3 image. NewStarCount reads "+3" while
            // StarCounter is still 0, because the stars are only added when they fly to the map.
            Assert.Equal(new[] { false, false, true }, new[] { shows("Stars1"), shows("Stars2"), shows("Stars3") });
            Assert.Equal("+3", text("NewStarCount"));
            Assert.Equal("0", text("StarCounter"));
            // Escape leaves the win pop-up open.
            run("key escape");
            Assert.True(shows("WinPopUp"));

            run("click Next");
            Assert.False(shows("Next"));
            Assert.False(shows("LevelMap"));
            // The map only appears after the flight frames, and the three flown stars end up as
            // children of a level button instance.
            run("frames 60");
            Assert.True(shows("LevelMap"));
            Assert.Equal(3, Game.active().Count(o => o.name.StartsWith("Star") && o.transform.parent.name == "LevelButton(Clone)"));
        }

        [Fact]
        public void shopShowsItsOffersAndARefusedPurchaseSaysSo() // error path: a refused purchase
        {
            // Purchase completion is not switched on here, so buying is refused and the stored
            // laser count must stay unchanged.
            startLevel(0, () => Account.getInstance().unlockShopAll());
            run("click ShopButton");
            Assert.True(shows("LaserAndSpin"));
            Assert.False(shows("LaserOnly"));

            int lasers = PlayerPrefs.GetInt("account_lasers");
            run("click BuyLasers");
            Assert.True(shows("PurchaseUnsuccessfulPopUp"));
            Assert.True(logged("purchase failed"));
            Assert.Equal(lasers, PlayerPrefs.GetInt("account_lasers"));

            // Closing the failure pop-up returns to the shop that is still open, and ShopClose
            // then removes the last pop-up layer.
            run("click PurchaseFailClose", "frames 1");
            Assert.False(shows("PurchaseUnsuccessfulPopUp"));
            Assert.True(shows("ShopPopUp"));
            run("click ShopClose", "frames 1");
            Assert.False(shows("layer1"));
        }

        [Fact]
        public void completedPurchaseAddsTheLasersAndSaysThanks()
        {
            // Completes purchases and maps the laser product id to a price string. The shop button
            // shows that price as its label.
            UnityPurchasing.TestOnlyCompletePurchases(true, new Dictionary<string, string> { { "001_booster_laser_01_001", "0.99 EUR" } });
            try
            {
                startLevel(0, () => Account.getInstance().unlockShopAll());
                run("click ShopButton");
                Assert.Equal("0.99 EUR", find("BuyLasers").GetComponentInChildren<Text>().text);

                int lasers = PlayerPrefs.GetInt("account_lasers");
                run("click BuyLasers");
                Assert.True(shows("PurchaseSuccessfulPopUp"));
                // This product adds three lasers, and the log line carries both the count and the
                // store item id.
                Assert.Equal(lasers + 3, PlayerPrefs.GetInt("account_lasers"));
                Assert.True(logged("buy laser # 3 # storeItemId: 001_booster_laser_01_001"));
                run("click PurchaseOkClose", "frames 1");
                Assert.False(shows("PurchaseSuccessfulPopUp"));
            }
            finally
            {
                UnityPurchasing.TestOnlyCompletePurchases(false);
            }
        }

        [Fact]
        public void wheelSpinsToARewardAndThenMustWait()
        {
            start();
            run("click WheelButton");
            // With the superspin still locked, the wheel shows the laser-only set of rewards.
            Assert.True(shows("LaserOnly"));
            Assert.False(shows("LaserAndSuperspins"));

            run("click WheelSpin", "frames 400");
            Assert.True(logged("analytics: Wheel / Use / laserOnly"));
            int lasers = PlayerPrefs.GetInt("account_lasers");
            // A spin may land on a no-reward segment. In that case no lasers were added; otherwise
            // the popup's Counter shows the new total.
            if (shows("WheelWinPopupNoReward"))
            {
                Assert.Equal(0, lasers);
            }
            else
            {
                Assert.Equal("" + lasers, text("Counter"));
            }

            run("click WheelWinClose", "click WheelClose", "frames 1", "click WheelButton");
            // Using the wheel starts the wait, which is shown as 24 (the account reports 24 hours
            // to the next use right after useWheel).
            Assert.Equal("24", text("RemainingTime"));

            // Over the eight segments the laser-only wheel pays 2, 1, 0, 1, 2, 1, 0, 1 lasers.
            WheelPopUp opened = (WheelPopUp)OmniController.Instance.popUpController.openPopUp(template<WheelPopUp>("WheelPopUp"));
            // Landing on every segment once adds 2+1+0+1+2+1+0+1 = 8 lasers. The two zero segments
            // each open a no-reward popup, which gives the count of 2 below; the earlier one was
            // already closed by WheelWinClose.
            for (int i = 0; i < 8; i++)
            {
                opened.lotteryEnd(i);
            }
            Assert.Equal(lasers + 8, PlayerPrefs.GetInt("account_lasers"));
            Assert.Equal(2, Game.active().Count(o => o.name == "WheelWinPopupNoReward(Clone)"));

            // With eleven sectors of 32 degrees the wheel still stops in the middle of the one it reports.
            int reported = -1;
            opened.wheel._SIGNAL_COMPLETED.AddListener(index => reported = index);
            opened.wheel.setOptionsCount(11);
            opened.wheel.Spin();
            run("frames 600");
            // Folds the angle into [-180, 180). For example, with reported 3 and a body angle of
            // 248: 248 + 96 + 16 = 360, then 360 % 360 = 0, then (0 + 540) % 360 - 180 = 0. The
            // +540 step keeps results near the 0/360 seam small, so 359.5 becomes -0.5.
            float offset = ((opened.wheel.BodyWheel.transform.eulerAngles.z + reported * 32 + 16) % 360 + 540) % 360 - 180;
            Assert.InRange(offset, -1, 1);
        }

        [Fact]
        public void rateUsAfterAThreeStarWinLateInTheSessionOpensTheStore()
        {
            winOwnLevel();
            // The 6000 frames stand for time spent in the session before Next. The rate-us pop-up
            // only opens after that wait combined with a three-star win.
            run("frames 6000", "click Next", "frames 60");
            Assert.True(shows("RateUsPopUp"));

            run("click RateNow", "frames 1");
            Assert.Contains(Application.openedUrls, url => url.StartsWith("https://play.google.com/store/apps/details"));
            // Rating is remembered in the player preferences and is logged under analytics.
            Assert.True(PlayerPreferencesWrapper.getInstance().rateUsAlreadyUsed());
            Assert.True(logged("analytics: RateUs / Rate / -"));
            Assert.False(shows("RateUsPopUp"));
        }

        [Fact]
        public void lockedBoosterTellsHowManyStarsAreMissing()
        {
            // Level 0 holds 3 stars, and the message asks for 47 more. The superspin therefore
            // unlocks at 50 stars in total.
            start(() => PlayerPreferencesWrapper.getInstance().setLevelStarCount(0, 3));
            run("click 1", "frames 30", "click SuperspinLocked");
            Assert.Equal("Collect 47 more stars to unlock the superspin", text("Message"));

            run("click MoreStarsClose", "frames 1");
            Assert.False(shows("layer1"));
        }

        [Fact]
        public void unlocksSwapTheLockedButtonsAndTheSpinCountFollowsTheAccount()
        {
            start();
            // A fresh account sees every lock and no booster or shop button on the play screen.
            run("click 1", "frames 30");
            string[] locks = { "LaserLocked", "SuperspinLocked", "ShopLocked" };
            string[] boosters = { "LaserButton", "SuperspinButton", "ShopButton", "LaserShopButton", "SuperspinShopButton" };
            Assert.All(locks, name => Assert.True(shows(name)));
            Assert.All(boosters, name => Assert.False(shows(name)));

            Account.getInstance().unlockShopAll();
            Account.getInstance().addSuperspins(2);
            // These checks follow the account calls with no run() in between, and SpinCount
            // reflects the two added superspins.
            Assert.All(locks, name => Assert.False(shows(name)));
            Assert.All(boosters, name => Assert.True(shows(name)));
            Assert.Equal("2", text("SpinCount"));
        }
    }
}
