/*
 * Reward-wheel pop-up. On init it reads whether superspins are unlocked and, from that, shows a
 * laser-only or a laser-and-superspin wheel face. When the wheel signals completion, it records
 * the use and analytics, maps the selected index to a reward, adds the reward to the account and
 * opens the matching win pop-up. The mode is read once in popUpInit and kept in laserOnly, so
 * rewards follow the layout that was shown.
 */
using BubbleReaper.WheelEngine;
using ModestPopupManager;
using UnityEngine;

namespace BubbleReaper.AccountValuables
{
    public class WheelPopUp : AbstractPopUp
    {
        public Wheel wheel;
        public LevelMap.WheelButton wheelButton;

        public GameObject laserOnlyContainer;
        public GameObject laserAndSuperspinsContainer;
        
        public WheelWinPopupSpin wheelWinPopupSpin;
        public WheelWinPopupLaser wheelWinPopupLaser;
        public WheelWinPopupNoReward wheelWinPopupNoReward;

        private AccountValuables accountValuables;
        private bool laserOnly;
        
        public void Awake()
        {
            // The listener is added in Awake, once per instance, so a completed spin calls
            // lotteryEnd with the index of the chosen segment.
            wheel._SIGNAL_COMPLETED.AddListener(lotteryEnd);
        }

        public override void popUpInit(Layer layer)
        {
            base.popUpInit(layer);
            initAccountValuables();
            // Laser-only mode applies exactly when superspins are still locked.
            laserOnly = !accountValuables.isBoosterSuperspinUnlocked();
            if (laserOnly)
            {
                laserOnlyContainer.gameObject.SetActive(true);
                laserAndSuperspinsContainer.gameObject.SetActive(false);
            }
            else
            {
                laserOnlyContainer.gameObject.SetActive(false);
                laserAndSuperspinsContainer.gameObject.SetActive(true);
            }
        }

        protected void initAccountValuables()
        {
            accountValuables = AccountValuables.getInstance();
        }

        /// <summary>
        /// The wheel use is recorded before any reward, including the no-reward segments of the
        /// laser-only wheel.
        /// </summary>
        public void lotteryEnd(int selectedIndex)
        {
            AccountValuables.getInstance().useWheel();
            GoogleAnalyticsWrapper.Instance.happyWheelUse(laserOnly);
            
            if (laserOnly)
            {
                lotteryEndLaserOnly(selectedIndex);
            } else
            {
                lotteryEndLaserAndSuperspin(selectedIndex);
            }
        }

        private void lotteryEndLaserAndSuperspin(int selectedIndex)
        {
            // On the mixed wheel, odd segments give one laser and even segments one superspin,
            // e.g. index 3 gives a laser and index 4 a superspin.
            bool laserSelected = selectedIndex % 2 == 1;
            if (laserSelected)
            {
                 accountValuables.addLasers(1);
                 popUpController.openPopUp(wheelWinPopupLaser);
            }
            else
            {
                 accountValuables.addSuperspins(1);
                 popUpController.openPopUp(wheelWinPopupSpin);
            }
        }

        private void lotteryEndLaserOnly(int selectedIndex)
        {
            // Laser-only wheel: segments 2 and 6 give nothing, 0 and 4 give two lasers, and any
            // other index gives one laser, e.g. index 5 adds one.
            const int noRewardIndex1 = 2;
            const int noRewardIndex2 = 6;
            const int win2LaserIndex1 = 0;
            const int win2LaserIndex2 = 4;

            if (selectedIndex == noRewardIndex1 || selectedIndex == noRewardIndex2)
            {
                popUpController.openPopUp(wheelWinPopupNoReward);
            }
            else if (selectedIndex == win2LaserIndex1 || selectedIndex == win2LaserIndex2)
            {
                accountValuables.addLasers(2);
                // The builder sets the win pop-up's counter to 2 so it matches the doubled reward.
                popUpController.openPopUp(wheelWinPopupLaser, new PopUpBuilderDelegate(win2LaserPopUpBuilder));
            } else
            {
                accountValuables.addLasers(1);
                popUpController.openPopUp(wheelWinPopupLaser);
            }
        }

        private void win2LaserPopUpBuilder(ModestPopUpInterface popUpInstance)
        {
            (popUpInstance as WheelWinPopupLaser).preparePopUp(2);
        }       
    }
}
