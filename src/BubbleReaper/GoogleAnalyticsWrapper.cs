using UnityEngine;

namespace BubbleReaper
{
    /// <summary>
    /// Game analytics: each event is sent as one TrackEvent, which writes it as a log line; no
    /// analytics service is reached. The leading flag some events take (always true at the call
    /// sites) is not part of the event.
    /// </summary>
    public class GoogleAnalyticsWrapper
    {
        public static readonly GoogleAnalyticsWrapper Instance = new GoogleAnalyticsWrapper();

        public void TrackEvent(string category, string action, string label)
        {
            EngineHost.Output("analytics: " + category + " / " + action + " / " + label);
        }

        public void screenLevelMap(bool flag)
        {
            TrackEvent("Screen", "LevelMap", "-");
        }

        public void recordLevelStart(bool flag, int level)
        {
            TrackEvent("Level", "Start", "level " + level);
        }

        public void recordLevelComplete(bool flag, int level, int stars)
        {
            TrackEvent("Level", "Complete", "level " + level + " stars " + stars);
        }

        public void death(int level)
        {
            TrackEvent("Level", "Death", "level " + level);
        }

        public void boosterUseLaser(int level)
        {
            TrackEvent("Booster", "Laser", "level " + level);
        }

        public void boosterUseSuperspin(int level)
        {
            TrackEvent("Booster", "Superspin", "level " + level);
        }

        public void boosterUseSuperspinOnDeath(int level)
        {
            TrackEvent("Booster", "SuperspinOnDeath", "level " + level);
        }

        public void happyWheelUse(bool laserOnly)
        {
            TrackEvent("Wheel", "Use", laserOnly ? "laserOnly" : "laserAndSuperspin");
        }

        public void rateUsDelay()
        {
            TrackEvent("RateUs", "Later", "-");
        }

        public void rateUsUse()
        {
            TrackEvent("RateUs", "Rate", "-");
        }
    }
}
