/*
 * Drives a bubble in flight after a shot. shoot applies the aim force and records the start point.
 * Each reported bounce raises the count and, until the threshold is reached, recomputes which way
 * the torque spins. A collision with another flying bubble drops that bubble unless it is already
 * dropping. A hit on an anchored bubble stores it as the landing target, stops the body and
 * records a landing vector, and isLanding then reports true.
 */
using UnityEngine;

namespace BubbleReaper.BubbleBehaviours
{
    public class BubbleFlying : BubbleModuleAbstract
    {
        [HideInInspector] public Vector2 movingTo;
        [HideInInspector] public bool hasLeftTheShootingBorder = false;

        public PlayLevelController playLevelController;

        public Vector2 lastBouncePosition { get; private set; }
        public bool clockwiseTorque { get; private set; }
        public Bubble landedToBubble { get; private set; }
        public Vector2 landingVector { get; private set; }

        int bounceCount = 0;


        public override void
        OnEnable()
        {
            bubbleController.markAsDynamic();
        }
        

        public void
        shoot(Vector2 aim, bool shootedClockwise)
        {
            bubbleController.rigidBody.AddForce(aim);

            clockwiseTorque = !shootedClockwise;
            // The launch point serves as the first bounce point for the move vector in
            // recalculateTorqueEffect.
            lastBouncePosition = transform.position;

            playLevelController.playShootingSound(bubbleController);
        }


        public void
        recordBounce(Vector2 bouncePosition, Vector2 upcomingVelocity, float scale)
        {
            bounceCount++;

            // Once the threshold is reached, the torque direction stays as it was.
            if (isBounceTresholdReached()) return;

            recalculateTorqueEffect(bouncePosition, upcomingVelocity, scale);
        }


        void
        recalculateTorqueEffect(Vector2 bouncePosition, Vector2 upcomingVelocity, float scale)
        {
            // Torque turns clockwise when the angle between the path since the last bounce and the
            // direction to the scaled board center is larger than the angle between that path and
            // the new velocity.
            var move = bouncePosition - lastBouncePosition;
            var mid = levelEditorSettings.centerCoords * scale - bouncePosition;

            float angle1 = Utilities.getVectorAngle(move, mid);
            float angle2 = Utilities.getVectorAngle(move, upcomingVelocity);

            clockwiseTorque = angle1 > angle2;
            // The next bounce point is taken from the current transform, not from bouncePosition.
            lastBouncePosition = transform.position;
        }

        public bool
        isBounceTresholdReached()
        {
            return bounceCount >= levelEditorSettings.bubbleBounceTreshold;
        }

        public int
        getBounceCount()
        {
            return bounceCount;
        }

        public bool
        isLanding()
        {
            return landedToBubble != null;
        }


        public void
        OnCollisionEnter2D(Collision2D collision)
        {
            // Unity still sends collision messages to disabled behaviours, so this check keeps an
            // inactive flying module from acting.
            if (!enabled) return;

            var bubble = collision.collider.gameObject.GetComponent<Bubble>();

            if (bubble == null) return;

            if (bubble.hasModuleActive<BubbleFlying>())
                handleTwoFlyingBubblesCollision(bubble);
            else if (bubble.hasModuleActive<BubbleAnchored>())
                handleAnchoredBubbleCollision(collision, bubble);
        }


        void
        handleTwoFlyingBubblesCollision(Bubble bubble)
        {
            if (bubble.hasModuleActive<BubbleDrop>()) return;

            bubble.dropBubble();
        }


        void
        handleAnchoredBubbleCollision(Collision2D collision, Bubble bubble)
        {
            landedToBubble = bubble;
            bubbleController.rigidBody.velocity = Vector2.zero;
            // Vector from the first contact point to the hit bubble's center, exposed afterwards
            // through landingVector.
            landingVector = (Vector2)(collision.gameObject.transform.position) - collision.contacts[0].point;
        }
    }
}
