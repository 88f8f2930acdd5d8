using System.Collections.Generic;
using UnityEngine;

namespace BubbleReaper.AccountValuables
{
    /// <summary>
    /// The player's boosters, unlocks and daily wheel, kept in PlayerPrefs (nothing is cached).
    /// Every change is saved and then refreshes each enabled AbstractValuableWatcher.
    /// </summary>
    public class AccountValuables
    {
        /// <summary>
        /// A first three-star result gives a booster only while the highest unlocked level is at
        /// most this index.
        /// </summary>
        public const int claimBoosterAfterLevel = 30;

        /// <summary>
        /// Star totals that unlock the boosters; the shop opens together with the laser.
        /// </summary>
        public const int laserAndShopUnlockStars = 33;
        public const int superspinUnlockStars = 50;
        private const int wheelIntervalHours = 24;

        private const string lasersKey = "account_lasers";
        private const string superspinsKey = "account_superspins";
        private const string laserUnlockedKey = "account_laserUnlocked";
        private const string superspinUnlockedKey = "account_superspinUnlocked";
        private const string laserUsedKey = "account_laserUsedAtLeastOnce";
        private const string firstSuperspinFreeKey = "account_firstSuperspinFreeGiven";
        private const string lastWheelUseKey = "account_lastWheelUseTicks";

        private static AccountValuables instance;

        private List<AbstractValuableWatcher> watchers = new List<AbstractValuableWatcher>();

        public static AccountValuables getInstance()
        {
            if (instance == null)
            {
                instance = new AccountValuables();
            }
            return instance;
        }

        public void registerWatcher(AbstractValuableWatcher watcher)
        {
            if (!watchers.Contains(watcher))
            {
                watchers.Add(watcher);
            }
        }

        public void unregisterWatcher(AbstractValuableWatcher watcher)
        {
            watchers.Remove(watcher);
        }

        /// <summary>
        /// Re-checks the unlock thresholds against the stored star total. The flag is passed as
        /// false by its only caller and does not change the check.
        /// </summary>
        public void processNewStarCount(bool flag)
        {
            int starTotal = PlayerPreferencesWrapper.getInstance().getStarTotalCount();
            if (starTotal >= laserAndShopUnlockStars)
            {
                setFlag(laserUnlockedKey);
            }
            if (starTotal >= superspinUnlockStars)
            {
                setFlag(superspinUnlockedKey);
            }
            valuesChanged();
        }

        /// <summary>
        /// A shop purchase opens the laser, the shop and the superspin at once, whatever the stars.
        /// </summary>
        public void unlockShopAll()
        {
            setFlag(laserUnlockedKey);
            setFlag(superspinUnlockedKey);
            valuesChanged();
        }


        public bool isBoosterLaserUnlocked()
        {
            return getFlag(laserUnlockedKey);
        }

        public bool isBoosterSuperspinUnlocked()
        {
            return getFlag(superspinUnlockedKey);
        }

        public bool isBoosterLaserUsedAtLeastOnce()
        {
            return getFlag(laserUsedKey);
        }

        /// <summary>
        /// True from the superspin unlock until the one free spin of the superspin tutorial is
        /// given.
        /// </summary>
        public bool isBoosterSuperspinFirstTimeEverAvailable()
        {
            return isBoosterSuperspinUnlocked() && !getFlag(firstSuperspinFreeKey);
        }

        public void addFirstSuperspinFree()
        {
            if (getFlag(firstSuperspinFreeKey))
            {
                return;
            }
            setFlag(firstSuperspinFreeKey);
            PlayerPrefs.SetInt(superspinsKey, getSuperspin() + 1);
            valuesChanged();
        }

        private int getLasers()
        {
            return PlayerPrefs.GetInt(lasersKey, 0);
        }

        public int getSuperspin()
        {
            return PlayerPrefs.GetInt(superspinsKey, 0);
        }

        public void addLasers(int count)
        {
            PlayerPrefs.SetInt(lasersKey, getLasers() + count);
            valuesChanged();
        }

        public void addSuperspins(int count)
        {
            PlayerPrefs.SetInt(superspinsKey, getSuperspin() + count);
            valuesChanged();
        }

        /// <summary>
        /// Spends one laser if there is any; false leaves everything as it is.
        /// </summary>
        public bool tryUseLaser()
        {
            if (getLasers() <= 0)
            {
                return false;
            }
            PlayerPrefs.SetInt(lasersKey, getLasers() - 1);
            setFlag(laserUsedKey);
            valuesChanged();
            return true;
        }

        /// <summary>
        /// Spends one superspin if there is any. The lock is not checked, since a single spin can
        /// be bought and used before the superspin is unlocked.
        /// </summary>
        public bool tryUseSuperspin()
        {
            if (getSuperspin() <= 0)
            {
                return false;
            }
            PlayerPrefs.SetInt(superspinsKey, getSuperspin() - 1);
            valuesChanged();
            return true;
        }

        public bool canUseSuperspin()
        {
            return getSuperspin() > 0;
        }

        public void useWheel()
        {
            PlayerPrefs.SetString(lastWheelUseKey, string.Empty + System.DateTime.UtcNow.Ticks);
            valuesChanged();
        }

        /// <summary>
        /// Whole hours, rounded up, until the wheel may spin again; 0 once wheelIntervalHours have
        /// passed since the last spin (or the wheel was never spun).
        /// </summary>
        public int getHoursToNextWheelUse()
        {
            long lastUseTicks = long.Parse(PlayerPrefs.GetString(lastWheelUseKey, "0"));
            System.TimeSpan remaining = new System.DateTime(lastUseTicks).AddHours(wheelIntervalHours) - System.DateTime.UtcNow;
            if (remaining.Ticks <= 0)
            {
                return 0;
            }
            return (int)System.Math.Ceiling(remaining.TotalHours);
        }

        private bool getFlag(string key)
        {
            return PlayerPrefs.GetInt(key, 0) == 1;
        }

        private void setFlag(string key)
        {
            PlayerPrefs.SetInt(key, 1);
        }

        /// <summary>
        /// Saves, then refreshes the watchers from a copy of the list, since a refresh may enable
        /// or disable other watchers. Destroyed watchers are dropped first.
        /// </summary>
        private void valuesChanged()
        {
            PlayerPrefs.Save();
            watchers.RemoveAll(watcher => watcher == null);
            foreach (AbstractValuableWatcher watcher in watchers.ToArray())
            {
                watcher.refreshValue();
            }
        }
    }
}
