/*
 * Keeps the queue of bubbles waiting to be shot in a horizontal row, with index 0 at the shooting
 * spot and later slots further along negative x. prepareBubblePoolStack fills the row from the
 * feeder's next stack. getNext re-checks every queued colour against the board and then removes
 * the front bubble. animateToBeBulletsPositions then slides the rest forward one slot over several
 * calls. getStackBubblePosition and getScaleAtPosition share the same slot indices, so position
 * and size stay in step as bubbles are added or removed.
 */
using System;
using System.Collections.Generic;
using BubbleReaper.BubbleBehaviours;
using UnityEngine;

namespace BubbleReaper.Mechanics
{
    public class BubblePool
    {
        private List<Bubble> toBeBullets = new List<Bubble>();

        private BubbleFeeder bubbleFeeder;
        private BubbleFactory bubbleFactory;
        private GameBoardMetaInfo gameBoardMetaInfo;
        private float[] bubblesInPoolSizes;
        private float bubbleScale;
        private float[] toBeBulletsDistances;
        private float loadingBulletAnimationDuration;
        private float loadingBulletAnimationTime = 0;

        public BubblePool(BubbleFeeder bubbleFeeder, BubbleFactory bubbleFactory, GameBoardMetaInfo gameBoardMetaInfo,
            float[] bubblesInPoolSizes, float bubbleScale, float[] toBeBulletsDistances, float loadingBulletAnimationDuration)
        {
            this.bubbleFeeder = bubbleFeeder;
            this.bubbleFactory = bubbleFactory;
            this.gameBoardMetaInfo = gameBoardMetaInfo;
            this.bubblesInPoolSizes = bubblesInPoolSizes;
            this.bubbleScale = bubbleScale;
            this.toBeBulletsDistances = toBeBulletsDistances;
            this.loadingBulletAnimationDuration = loadingBulletAnimationDuration;
            
        }

        public bool isStackEmpty()
        {
            return toBeBullets.Count == 0;
        }

        /// <summary>
        /// The queue must not be empty, because [0] throws ArgumentOutOfRangeException on an empty
        /// list; check isStackEmpty first.
        /// </summary>
        public Bubble getNext()
        {
            regenerateStackFields();   //must be outside queue acces, body of feeder can change during animating shooting bubble outside the pool queue
            
            var toRet = toBeBullets[0]; 
            toBeBullets.RemoveAt(0);
            return toRet;
        }

        public void regenerateStackFields()
        {
            foreach (var bubble in toBeBullets)
            {
                BubbleField bubbleField = bubble.getModule<BubbleField>();
                bubbleField.setField(ensureValidFieldFromFeeder(bubbleField.getField()));
            }
        }

        public void fixToBeBulletsPositions(Vector2 shootingSpot)
        {
            var bubbleCount = toBeBullets.Count;
            for (int i = 0; i < bubbleCount; i++)
            {
                toBeBullets[i].transform.position = getStackBubblePosition(shootingSpot, i);
            }
        }

        /// <summary>
        /// Moves each bubble i from slot i+1 toward slot i, and from that slot's scale to its own,
        /// by the fraction time/duration. Each call adds Time.deltaTime, so repeated calls play the
        /// slide. Returns true once the slide is complete.
        /// </summary>
        public bool animateToBeBulletsPositions(Vector2 shootingSpot)
        {
            int count = toBeBullets.Count;

            if (count == 1)
            {
                fixToBeBulletsPositions(shootingSpot);
                return true;
            }

            // The last bubble starts from slot count, one past the end of the row.
            Vector2 prevPosition = getStackBubblePosition(shootingSpot, count);
            float prevScale = getScaleAtPosition(count);

            for (int i = count-1; i >= 0 ; i--)
            {
                Vector2 currPosition = getStackBubblePosition(shootingSpot, i);
                float currScale = getScaleAtPosition(i);

                toBeBullets[i].transform.position = (currPosition - prevPosition) * loadingBulletAnimationTime / loadingBulletAnimationDuration + prevPosition;
                toBeBullets[i].transform.localScale = Vector3.one * ((currScale - prevScale) * loadingBulletAnimationTime / loadingBulletAnimationDuration + prevScale);

                prevPosition = currPosition;
                prevScale = currScale;
            }

            // The bubbles are placed before this check, so on the call where time equals the
            // duration they land exactly on their slots before the timer resets.
            if (loadingBulletAnimationTime >= loadingBulletAnimationDuration)
            {
                loadingBulletAnimationTime = 0;
                return true;
            }

            loadingBulletAnimationTime += Time.deltaTime;
            // Clamping makes the final call interpolate at exactly t = 1. Example: duration 0.3,
            // time 0.28 and deltaTime 0.05 give 0.33, which is clamped to 0.3.
            loadingBulletAnimationTime = Math.Min(loadingBulletAnimationTime, loadingBulletAnimationDuration);

            return false;
        }

        public void prepareBubblePoolStack(Vector2 shootingSpot, Transform parentTransform)
        {
            // useNextStack must run before getCurrentStackSize so the size belongs to the new
            // stack. New bubbles are appended after any still queued.
            bubbleFeeder.useNextStack();

            var stackSize = bubbleFeeder.getCurrentStackSize();

            for (int i = 0; i < stackSize; i++)
            {
                Field field = getFieldFromFeeder();
                Bubble toBePrepared = prepareOneBubble(getStackBubblePosition(shootingSpot, i), parentTransform, field);
                toBeBullets.Add(toBePrepared);
            }

            rescaleToBeBullets();
        }

        //position parameter is meant as legacy position from previous functions (stack of n, now the n is n-1 but we want to maintain size)
        private float getScaleAtPosition(int position)
        {
            // Slot 0 uses bubbleScale. Slot p ≥ 1 uses bubblesInPoolSizes[p-1], repeating the last
            // entry past the end. Example: sizes {0.8, 0.6} and slot 3 give index 2, which is out
            // of range, so 0.6.
            if (position <= 0) return bubbleScale;

            position--;

            if (position >= bubblesInPoolSizes.Length) return bubblesInPoolSizes[bubblesInPoolSizes.Length - 1];

            return bubblesInPoolSizes[position];
        }

        private Bubble prepareOneBubble(Vector2 position, Transform parentTransform, Field field)
        {
            Bubble toBePrepared = bubbleFactory.createBubbleAt(position, field);
            toBePrepared.transform.SetParent(parentTransform);
            toBePrepared.castAsBullet();
            return toBePrepared;
        }

        private Field getFieldFromFeeder()
        {
            return ensureValidFieldFromFeeder(bubbleFeeder.getNext());
        }

        /// <summary>
        /// Random specials, and colours no longer on the board, are replaced by a colour present on
        /// the board. An empty result falls back to new Field(0).
        /// </summary>
        private Field ensureValidFieldFromFeeder(Field field)
        {
            if (field.isSpecial(Field.specialItems.random))
            {
                field = gameBoardMetaInfo.getRandomFieldPresent();
            }

            if (!gameBoardMetaInfo.colorIsPresent(field.index))
            {
                field = gameBoardMetaInfo.getRandomFieldPresent();
            }

            if (field.isEmpty()) field = new Field(0);

            return field;
        }

        public int getPenaltyBubbleCount()
        {
            return bubbleFeeder.getBubblePool().penalty;
        }

        private void rescaleToBeBullets()
        {
            var toBeBulletsCount = toBeBullets.Count;
            for (int i = 0; i < toBeBulletsCount; i++)
            {
                toBeBullets[i].transform.localScale = Vector2.one * getScaleAtPosition(i);
            }
        }

        public Bubble prependBubble(Vector2 shootingSpot, Transform parentTransform, Field field)
        {
            // Only the new bubble is placed, at slot 0. The older bubbles keep their positions
            // until they are fixed or animated, but their scales change at once.
            var newBubble = prepareOneBubble(shootingSpot, parentTransform, field);
            toBeBullets.Insert(0, newBubble);
            
            rescaleToBeBullets();

            return newBubble;
        }

        public Bubble appendBubble(Vector2 shootingSpot, Transform parentTransform, Field field)
        {
            int count = toBeBullets.Count;
            var newBubble = prepareOneBubble(getStackBubblePosition(shootingSpot, count), parentTransform, field);
            toBeBullets.Insert(count, newBubble);
            
            rescaleToBeBullets();

            return newBubble;
        }

        private Vector2 getStackBubblePosition(Vector2 shootingSpot, int bubbleIndex)
        {
            // Sums the gaps before bubbleIndex, repeating the last gap past the array's end.
            // Example: distances {1.0, 0.7} and index 3 give 1.0 + 0.7 + 0.7 = 2.4, so the
            // position is shootingSpot - (2.4, 0).
            float offset = 0;
            for (int i = 0; i < bubbleIndex; i++)
            {
                if (i >= toBeBulletsDistances.Length) offset += toBeBulletsDistances[toBeBulletsDistances.Length - 1];
                else offset += toBeBulletsDistances[i];
            }

            return shootingSpot - new Vector2(offset, 0);
        }
    }
}
