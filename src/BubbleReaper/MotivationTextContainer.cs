/*
 * Shows a motivational animation chosen by how many bubbles were popped, then hides it once it
 * stops playing. triggerText picks the last definition whose minimum the count reaches, or a
 * random one when useRandom is set. It activates that animation's object and this container, and
 * tracks the animation. Update drops finished animations and deactivates the container when none
 * remain.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BubbleReaper
{
    public class MotivationTextContainer : MonoBehaviour
    {
        // FIELDS //

        [SerializeField]
        public bool useRandom = false;

        [SerializeField]
        public MotivationTextDefinition[] definitions;

        private List<Animation> runningAnimations = new List<Animation>();

        // METHODS //

        [Serializable]
        public struct MotivationTextDefinition
        {
            // FIELDS //

            [SerializeField]
            public Animation animation;

            [SerializeField]
            public int bubbleMinimum;
        }

        public void triggerText(int bubblesPopped)
        {
            //determine the highest text box
            MotivationTextDefinition highestDef = new MotivationTextDefinition();
            // The last qualifying entry in array order wins, so minimums must ascend; with
            // minimums 0, 5, 10 and 7 popped, the 5 entry is chosen.
            foreach (MotivationTextDefinition definition in definitions)
            {
                if (bubblesPopped >= definition.bubbleMinimum)
                {
                    highestDef = definition;
                }
            }
            // The default struct has no animation, so nothing shows unless some minimum is met,
            // even in random mode.
            if (highestDef.animation == null)
            {
                return;
            }
            if (useRandom)
            {
                highestDef = definitions[UnityEngine.Random.Range(0, definitions.Length)];
            }
            runningAnimations.Add(highestDef.animation);
            highestDef.animation.gameObject.SetActive(true);

            gameObject.SetActive(true);
        }

        public void Update()
        {
            List<Animation> newRunningAnimationList = new List<Animation>();

            foreach (Animation runningAnimation in runningAnimations)
            {
                if (runningAnimation.isPlaying)
                {
                    newRunningAnimationList.Add(runningAnimation);
                    continue;
                }
                runningAnimation.gameObject.SetActive(false);
            }
            runningAnimations = newRunningAnimationList;

            // Deactivating the container also stops Update until the next trigger.
            if (runningAnimations.Count == 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
