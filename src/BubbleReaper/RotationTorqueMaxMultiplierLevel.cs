using System;

namespace BubbleReaper
{
    /// <summary>
    /// One band of the board's fill percentage and the impact torque multiplier used inside it;
    /// a band holds percentages above minBubblePercentage up to maxBubblePercentage.
    /// </summary>
    [Serializable]
    public class RotationTorqueMaxMultiplierLevel
    {
        public float minBubblePercentage;
        public float maxBubblePercentage;
        public float multiplier;
    }
}
