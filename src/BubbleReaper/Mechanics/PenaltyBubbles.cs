/*
 * Runs a volley of penalty bubbles. They are spawned evenly on a circle around a target, shot
 * toward it in random order at a fixed interval, and tracked until each settles, drops or leaves
 * play. shootPenaltyBubbles creates and tags the bubbles, and flyingIteration is then called
 * repeatedly. Each flyingIteration call rebuilds the tracked list from bubbles still waiting,
 * flying or finishing a landing, and hands landings to the shared Landing instance. An empty list
 * ends the volley.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleReaper.BubbleBehaviours;
using UnityEngine;

namespace BubbleReaper.Mechanics
{
    public class PenaltyBubbles
    {
        private BubbleFactory bubbleFactory;
        private Landing landing;
        private const float fullCircle = 360;
        /// <summary>
        /// Converts degrees to radians for Math.Cos and Math.Sin.
        /// </summary>
        private const float angleToRadians = 0.017453292f;

        private List<Bubble> penaltyBubbles = new List<Bubble>();
        /// <summary>
        /// Seconds between consecutive shots.
        /// </summary>
        private float shootingTimeTreshold = 0.05f;
        private float timeAccumulator;
        private GameBoardMetaInfo gameBoardMetaInfo;
        private ArenaBorder arenaBorder;

        public PenaltyBubbles(BubbleFactory bubbleFactory, Landing landing, GameBoardMetaInfo gameBoardMetaInfo, ArenaBorder arenaBorder)
        {
            this.bubbleFactory = bubbleFactory;
            this.landing = landing;
            this.gameBoardMetaInfo = gameBoardMetaInfo;
            this.arenaBorder = arenaBorder;
        }

        public List<Bubble> shootPenaltyBubbles(int count, float radius, Vector2 target, float shootingSpeed)
        {
            // Replaces the tracked list, so flyingIteration stops updating bubbles from an earlier
            // call.
            penaltyBubbles = prepareBubbles(count, radius, target);
            foreach (Bubble bubble in penaltyBubbles)
            {
                var penaltyBubble = bubble.getModule<BubblePenalty>();
                penaltyBubble.willBeShootedPenalty = true;
                penaltyBubble.willBeShootedPenaltyTarget = target;
                penaltyBubble.willBeShootedPenaltyShootingSpeed = shootingSpeed;

            }

            return penaltyBubbles;
        }

        private List<Bubble> prepareBubbles(int count, float radius, Vector2 target)
        {
            List<Bubble> toRet=new List<Bubble>();
            
            // Example: count 4 gives a 90-degree step, placing bubbles at 0, 90, 180 and 270
            // degrees. With count 0 the loop never runs.
            float angleStep = fullCircle / count * angleToRadians;

            for (int i = 0; i < count; i++)
            {
                Vector2 point = target + getPointOnCircle(radius, angleStep * i);
                Bubble penaltyBubble = bubbleFactory.createBubbleAt(point, gameBoardMetaInfo.getRandomFieldPresent());
                penaltyBubble.castAsPenalty();
                toRet.Add(penaltyBubble);
            }

            System.Random rand = new System.Random();
            // Sorting on random keys shuffles the shooting order away from the circle order.
            toRet = toRet.OrderBy(tmp => rand.Next()).ToList();

            return toRet;
        }

        private Vector2 getPointOnCircle(float radius, float angle)
        {
            return new Vector2(radius * (float)Math.Cos(angle), radius * (float)Math.Sin(angle));
        }

        public bool flyingIteration(Transform toBeParentOnLanding)
        {
            timeAccumulator += Time.deltaTime;
            // Counts the whole intervals elapsed and carries the remainder forward. Example: an
            // accumulator of 0.12 fires 2 shots and leaves 0.02.
            int iterate = (int)(timeAccumulator / shootingTimeTreshold);
            if (iterate > 0)
            {
                timeAccumulator -= shootingTimeTreshold*iterate;
            }

            List<Bubble> newList = new List<Bubble>();

            foreach (Bubble bubble in penaltyBubbles)
            {
                // iterate > 0 is re-evaluated per bubble and decremented per shot, so at most that
                // many waiting bubbles fire this call, in list order.
                if (updatePenaltyBubble(bubble, iterate > 0, newList, toBeParentOnLanding))
                {
                    // write down that one bubble has been consumed for shooting
                    iterate--;
                }
            }

            // Bubbles not added to newList (settled, dropped or already dropping) stop being
            // tracked.
            penaltyBubbles = newList;

            if (penaltyBubbles.Count == 0)        //no more bubbles to shoot - animation finished
                return true;

            return false;
        }

        private bool updatePenaltyBubble(Bubble bubble, bool canBeShoot, List<Bubble> newList, Transform toBeParentOnLanding)
        {
            if (!bubble.getModule<BubblePenalty>().willBeShootedPenalty)
            {    // bubble landed before shooting process, the rest must be put in time ladder to land as well
                updatePenaltyBubbleFlying(bubble, newList, toBeParentOnLanding);
                return false;
            }

            // A waiting bubble is kept until shot; the return value reports whether a shot was
            // used.
            newList.Add(bubble);

            if (!canBeShoot) //not precise time for shooting yet
                return false;

            // do shooting calculations
            stepShootBubble(bubble);
            return true;
        }

        private void updatePenaltyBubbleFlying(Bubble bubble, List<Bubble> newList, Transform toBeParentOnLanding)
        {
            // Bubbles already dropping are left out of newList.
            if (bubble.GetComponent<BubbleBehaviours.BubbleDrop>().enabled) {
                return;
            }
            BubblePenalty pen =bubble.getModule<BubblePenalty>();

            if (pen.penaltyShootingStatus == BubblePenalty.penaltyShootingStates.afterProcessLanding)
            {       // this bubble must be in temporary visual position correction, graviation rerender
                stepAfterProcessLanding(bubble, newList);
                return;
            }

            // Any status other than flying or afterProcessLanding removes the bubble from
            // tracking.
            if (pen.penaltyShootingStatus != BubblePenalty.penaltyShootingStates.flying) return;

            if (!bubble.getModule<BubbleFlying>().isLanding()) {        // not landing, must be flying away
                newList.Add(bubble);
                return;
            }

            // landing bubble
            if (bubble.getModule<BubbleAnchored>().isInCrashZone())
            {       // the bubble wont be landing, it would already be out of field
                bubble.dropBubble();
                return;
            }

            stepLandingStart(bubble, newList, toBeParentOnLanding);
        }

        private bool stepShootBubble(Bubble bubble)
        {
            BubblePenalty penaltyBubble = bubble.getModule<BubblePenalty>();
            penaltyBubble.willBeShootedPenalty = false;     // acknowledge the shooting process
            penaltyBubble.penaltyShootingStatus = BubblePenalty.penaltyShootingStates.flying;
            var circleCollider2D = bubble.GetComponent<CircleCollider2D>();
            circleCollider2D.sharedMaterial = null;         // src of bug: attach to ground (numerical stability on bouncy pmat)

            // Velocity points from the bubble's current position toward the stored target at the
            // stored speed.
            bubble.shoot((penaltyBubble.willBeShootedPenaltyTarget - (Vector2)bubble.transform.position).normalized * penaltyBubble.willBeShootedPenaltyShootingSpeed, true);

            return true;
        }

        private void stepLandingStart(Bubble bubble, List<Bubble> newList, Transform toBeParentOnLanding)
        {
            // False means the touched bubble had no free neighbour, so the bubble drops and is not
            // kept.
            if (!landing.processLanding(bubble,toBeParentOnLanding))
            {   // bubble skipped
                bubble.dropBubble();
                return;
            }

            newList.Add(bubble);
            bubble.getModule<BubblePenalty>().penaltyShootingStatus = BubblePenalty.penaltyShootingStates.afterProcessLanding;
        }

        private void stepAfterProcessLanding(Bubble bubble, List<Bubble> newList)
        {
            if (landing.bubblePostLanding(bubble))
            {
                // Once the correction ends, the bubble is cleared from arenaBorder and left out of
                // the list.
                arenaBorder.clearVolatileBubble(bubble);
                return;
            }

            newList.Add(bubble);
        }

        public void clearAllPenaltyBubbles()
        {
            foreach (Bubble bubble in penaltyBubbles)
            {
                // Unity's overloaded null check also skips bubbles whose objects were already
                // destroyed.
                if (bubble == null) continue;
                UnityEngine.Object.Destroy(bubble.gameObject);
            }

            penaltyBubbles = new List<Bubble>();
        }
    }
}
