/*
 * Makes a bubble fixed on the game board watch its distance to the arena walls. setGameBoardCoords
 * stores its board point, makes it ignore collisions with every bubble registered before it, and
 * decides whether it may ever show danger. setDangerZone supplies the center and border values
 * that Update reads each frame to switch the danger signal on or off. isInCrashZone is a separate
 * test against the same border values. initStatic must set the static arena border and default
 * collider radius before any instance is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleReaper.BubbleBehaviours
{
    public class BubbleAnchored : BubbleModuleAbstract
    {
        static ArenaBorder arenaBorders;
        static float defaultColliderRadius;
        public DangerSignal dangerSignal;
        public Point point { get; private set; }

        /// <summary>
        /// Border arrays are read as bottom y, right x, top y and left x (indices 0 to 3), as the
        /// comparisons below use them. The ±100 defaults apply until setDangerZone replaces them.
        /// </summary>
        float[] dangerZoneBorders = new float[] { -100, 100, 100, -100 };
        float[] arenaBorderValues = new float[] { -100, 100, 100, -100 };
        Vector2 arenaCenter;

        bool canBeEndangered = true;

        /// <summary>
        /// Shared by all anchored bubbles, so each new one can be told to ignore collisions with
        /// those already registered.
        /// </summary>
        static List<Bubble> nonCollidingBubbles = new List<Bubble>();


        public static void
        initStatic(ArenaBorder tmpArenaBorders, float tmpColliderRadius)
        {
            arenaBorders = tmpArenaBorders;

            defaultColliderRadius = tmpColliderRadius;
        }


        public override void
        OnEnable()
        {
            GetComponent<CircleCollider2D>().radius = defaultColliderRadius;
            bubbleController.disableContinousDetection();
            bubbleController.markAsAnimating();
        }


        public void
        Update()
        {
            // The signal is toggled only when its state changes, so its OnEnable/OnDisable
            // registration with the coordinator runs once per transition and not every frame.
            var enableSignal  = canBeEndangered && isInDangerZone();
            var signalEnabled = dangerSignal.gameObject.activeSelf;

            // hundling the disabling
            if (signalEnabled && !enableSignal) dangerSignal.disableDangerSignal();
            // hundling the enabling
            else if (!signalEnabled && enableSignal) dangerSignal.enableDangerSignal();
        }


        public void
        setGameBoardCoords(Point point, Point gameBoardCenter)
        {
            this.point = point;
            addBubbleToNonCollisionList(bubbleController);
            // Bubbles closer to the board center than the configured distance never show the
            // danger signal. They are passed to the arena border's enableDisableContact with true.
            canBeEndangered = point.distance(gameBoardCenter) >= levelEditorSettings.canBeEndangeredDistance;
            if (!canBeEndangered) arenaBorders.enableDisableContact(gameObject, true);
        }

        static void
        addBubbleToNonCollisionList(Bubble bubble)
        {
            // Remove returns true while it still finds an entry equal to null, so this loop strips
            // all such entries before IgnoreCollision is called with them.
            while (nonCollidingBubbles.Remove(null)) { }

            foreach (var nonCollidingBubble in nonCollidingBubbles)
                Physics2D.IgnoreCollision(nonCollidingBubble.collider, bubble.collider, true);
            
            nonCollidingBubbles.Add(bubble);
        }

        bool isInDangerZone()
        {
            // check if the bubble radius+center is within danger borders
            // check if the bubble radius+center is within arena borders
            var dist = (((Vector2)transform.position) - arenaCenter).magnitude 
                       + getColliderRadius() * transform.lossyScale.x;


            if (transform.position.y < dangerZoneBorders[0]
                && dist >= Mathf.Abs(arenaBorderValues[0] - arenaCenter.y)) return true;

            if (transform.position.x > dangerZoneBorders[1]
                && dist >= Mathf.Abs(arenaBorderValues[1] - arenaCenter.x)) return true;

            if (transform.position.y > dangerZoneBorders[2]
                && dist >= Mathf.Abs(arenaBorderValues[2] - arenaCenter.y)) return true;

            if (transform.position.x < dangerZoneBorders[3]
                && dist >= Mathf.Abs(arenaBorderValues[3] - arenaCenter.x)) return true;

            return false;
        }


        public bool
        isInCrashZone()
        {
            // Unlike isInDangerZone, this uses the raw collider radius without the transform
            // scale. A bubble whose edge crosses any one border counts.
            float colliderRadius = getColliderRadius();

            if (arenaBorderValues[0] > transform.position.y - colliderRadius) return true;

            if (arenaBorderValues[1] < transform.position.x + colliderRadius) return true;

            if (arenaBorderValues[2] < transform.position.y + colliderRadius) return true;

            if (arenaBorderValues[3] > transform.position.x - colliderRadius) return true;

            return false;
        }

        public void
        setDangerZone(Vector2 arenaCenter, float[] arenaBorderValues, float[] dangerZoneBorders)
        {
            this.arenaCenter = arenaCenter;
            this.arenaBorderValues = arenaBorderValues;
            this.dangerZoneBorders = dangerZoneBorders;
        }

        public void
        setColliderRadius(float radius)
        {
            GetComponent<CircleCollider2D>().radius = radius;
        }

        float
        getColliderRadius()
        {
            return GetComponent<CircleCollider2D>().radius;
        }
    }
}
