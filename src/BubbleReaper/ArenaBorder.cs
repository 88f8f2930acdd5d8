using System.Collections.Generic;
using BubbleReaper.BubbleBehaviours;
using UnityEngine;

namespace BubbleReaper
{
    /// <summary>
    /// The arena walls: four non-trigger BoxCollider2Ds on this object in the order bottom, right,
    /// top, left, plus a trigger collider around the shooting spot (the shooting border). Walls
    /// count the bounces of flying bubbles and report an anchored bubble that touches them, unless
    /// that bubble is volatile (the walls ignore it) or a superspin runs.
    /// </summary>
    public class ArenaBorder : MonoBehaviour
    {
        /// <summary>
        /// The last anchored bubble that touched a wall; PlayLevelController declares the loss
        /// and clears it.
        /// </summary>
        [HideInInspector] public Bubble collidingBubble;
        [HideInInspector] public bool superspinEnabled;

        private BoxCollider2D[] walls;
        private List<Bubble> volatileBubbles = new List<Bubble>();

        /// <summary>
        /// Collision messages reach this object after the physics has resolved the bounce, so the
        /// bubble's velocity is already the one it leaves the wall with.
        /// </summary>
        public void OnCollisionEnter2D(Collision2D collision)
        {
            Bubble bubble = collision.gameObject.GetComponent<Bubble>();
            if (bubble == null)
            {
                return;
            }

            if (bubble.hasModuleActive<BubbleFlying>())
            {
                bubble.getModule<BubbleFlying>().recordBounce(collision.contacts[0].point, bubble.rigidBody.velocity, LevelEditorSettings.Instance.scale);
            }
            else if (bubble.hasModuleActive<BubbleAnchored>() && !volatileBubbles.Contains(bubble))
            {
                // During a superspin the board may swing bubbles into the walls; they pass
                // through until the spin ends and clearVolatility gives them back their contact.
                if (superspinEnabled)
                {
                    makeVolatile(bubble);
                }
                else
                {
                    collidingBubble = bubble;
                }
            }
        }

        /// <summary>
        /// A flying bubble leaving the trigger around the shooting spot has left the shooting
        /// border, so its landing no longer counts as the board reaching the shooting spot.
        /// </summary>
        public void OnTriggerExit2D(Collider2D other)
        {
            Bubble bubble = other.gameObject.GetComponent<Bubble>();
            if (bubble != null && bubble.hasModuleActive<BubbleFlying>())
            {
                bubble.getModule<BubbleFlying>().hasLeftTheShootingBorder = true;
            }
        }

        public void enableVolatilitySelective(List<Bubble> bubbles)
        {
            foreach (Bubble bubble in bubbles)
            {
                makeVolatile(bubble);
            }
        }

        public void clearVolatileBubble(Bubble bubble)
        {
            volatileBubbles.Remove(bubble);
            enableDisableContact(bubble.gameObject, true);
        }

        /// <summary>
        /// Destroyed bubbles are only dropped from the list; their colliders are gone.
        /// </summary>
        public void clearVolatility()
        {
            foreach (Bubble bubble in volatileBubbles)
            {
                if (bubble != null)
                {
                    enableDisableContact(bubble.gameObject, true);
                }
            }
            volatileBubbles.Clear();
        }

        /// <summary>
        /// Switches the contact between every wall and the object's collider on or off.
        /// </summary>
        public void enableDisableContact(GameObject bubbleObject, bool enable)
        {
            Collider2D bubbleCollider = bubbleObject.GetComponent<Collider2D>();
            foreach (BoxCollider2D wall in getWalls())
            {
                Physics2D.IgnoreCollision(wall, bubbleCollider, !enable);
            }
        }

        private void makeVolatile(Bubble bubble)
        {
            if (!volatileBubbles.Contains(bubble))
            {
                volatileBubbles.Add(bubble);
            }
            enableDisableContact(bubble.gameObject, false);
        }

        /// <summary>
        /// Read on first use, since the walls are asked for while this object may still be
        /// inactive and before its Awake.
        /// </summary>
        private BoxCollider2D[] getWalls()
        {
            if (walls == null)
            {
                List<BoxCollider2D> found = new List<BoxCollider2D>();
                foreach (BoxCollider2D box in GetComponents<BoxCollider2D>())
                {
                    if (!box.isTrigger)
                    {
                        found.Add(box);
                    }
                }
                walls = found.ToArray();
            }
            return walls;
        }
    }
}
