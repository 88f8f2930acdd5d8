/*
 * Holds the state of a penalty shot, in the order its enum describes, plus the target and speed it
 * will be shot with. Enabling the module marks the bubble as animating. The fields are hidden in
 * the Inspector and set from other code.
 */
using UnityEngine;

namespace BubbleReaper.BubbleBehaviours
{
    public class BubblePenalty : BubbleModuleAbstract
    {
        /// <summary>
        /// A penalty shot goes start, flying, afterProcessLanding.
        /// </summary>
        public enum penaltyShootingStates { start, flying, afterProcessLanding };

        [HideInInspector] public penaltyShootingStates penaltyShootingStatus;

        [HideInInspector] public bool willBeShootedPenalty;
        [HideInInspector] public Vector2 willBeShootedPenaltyTarget;
        [HideInInspector] public float willBeShootedPenaltyShootingSpeed;


        public override void
        OnEnable()
        {
            bubbleController.markAsAnimating();
        }
    }
}
