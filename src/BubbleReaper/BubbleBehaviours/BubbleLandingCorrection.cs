/*
 * Moves a landed bubble toward its exact board position. setupPositionTarget stores the target,
 * marks the bubble as animating and pushes it from its local position toward the target with
 * landingSpeed. landingSqrMagnitude starts at twice the squared gap, so a 3-unit gap gives 18, and
 * updateLandingSqrMagnitude can replace it.
 */
using UnityEngine;

namespace BubbleReaper.BubbleBehaviours
{
    public class BubbleLandingCorrection : BubbleModuleAbstract
    {
        public Vector2 targetPosition { get; private set; }
        public float landingSqrMagnitude { get; private set; }
        public Vector2 preCorrectionLandingPosition { get; private set; }



        public void
        setupPositionTarget(Vector2 targetPosition, Vector2 preCorrectionLandingPosition, float landingSpeed)
        {
            this.targetPosition = targetPosition;
            var direction = targetPosition - (Vector2)transform.localPosition;
            bubbleController.markAsAnimating();
            bubbleController.rigidBody.AddForce(direction.normalized * landingSpeed);
            landingSqrMagnitude = direction.sqrMagnitude * 2;
            this.preCorrectionLandingPosition = preCorrectionLandingPosition;
        }


        public void
        updateLandingSqrMagnitude(float landingSqrMagnitude)
        {
            this.landingSqrMagnitude = landingSqrMagnitude;
        }
    }
}
