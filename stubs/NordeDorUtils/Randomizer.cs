// Stand-in for the NordeDor utility library's Randomizer (Assets.NordeDor.Unity.Framework.Utils): a chance that is
// only offered once an interval has passed since its id last expired; the expiry times are kept in PlayerPrefs.
using System;

namespace Assets.NordeDor.Unity.Framework.Utils
{
    public static class Randomizer
    {
        private const string keyPrefix = "SanceInTime_";
        private static readonly DateTime epoch = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// True with a chance of percent out of 100, but only once interval minutes have passed since the id last
        /// expired (an id that never expired has waited long enough). With setExpired a true result expires the id at
        /// once; otherwise the caller does it with SanceInTimeSetExpired.
        /// </summary>
        public static bool SanceInTime(string id, int percent, int interval, bool setExpired = false)
        {
            int lastExpired = UnityEngine.PlayerPrefs.GetInt(keyPrefix + id, -1);
            if (lastExpired >= 0 && now() - lastExpired < interval * 60)
            {
                return false;
            }
            if (UnityEngine.Random.Range(0, 100) >= percent)
            {
                return false;
            }
            if (setExpired)
            {
                SanceInTimeSetExpired(id);
            }
            return true;
        }

        /// <summary>Starts the id's interval again from now.</summary>
        public static void SanceInTimeSetExpired(string id)
        {
            UnityEngine.PlayerPrefs.SetInt(keyPrefix + id, now());
        }

        /// <summary>Wall-clock seconds since 2020, so the wait also holds across sessions.</summary>
        private static int now()
        {
            return (int)(DateTime.UtcNow - epoch).TotalSeconds;
        }
    }
}
