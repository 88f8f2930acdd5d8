/*
 * Awards one to three stars from the share of the starting bubble count that has been cleared.
 * Non-empty, non-centre-star fields are counted once in the constructor and again on each
 * updateStarCount until three stars are reached. The star count never decreases.
 */
using UnityEngine;

namespace BubbleReaper.Mechanics
{
    public class Stars
    {
        public int currentStarCount { get; private set; }
        private const int maxStars = 3;
        private int treshold2Stars;
        private int treshold3Stars;
        private int startingBubbleCount;
        private int currentBubbleCount;
        private GameBoard<Field> gameBoard;

        public Stars(GameBoard<Field> gameBoard, int treshold2Stars, int treshold3Stars)
        {
            this.gameBoard = gameBoard;
            this.treshold2Stars = treshold2Stars;
            this.treshold3Stars = treshold3Stars;
            startingBubbleCount = calculateBubbleCount();
            currentBubbleCount = startingBubbleCount;
            
            // first star already preset
            currentStarCount = 1;
        }

        private int calculateBubbleCount()
        {
            int gameBoardSize = gameBoard.getFieldCount();
            int cntr = 0;
            for (int i = 0; i < gameBoardSize; i++)
            {
                Field field = gameBoard.getField(i);
                if (!field.isEmpty() && !field.isSpecial(Field.specialItems.centerStar))
                {
                    cntr++;
                }
            }

            return cntr;
        }

        public int updateStarCount()
        {
            if (currentStarCount == maxStars) return maxStars;
            
            currentBubbleCount = calculateBubbleCount();
            // The cleared share is in tenths of a percent, while the thresholds are in percent.
            // Example: 200 at start and 50 left give 1000 - 250 = 750, which is below the 800 a
            // 3-star threshold of 80 needs and above the 500 a 2-star threshold of 50 needs, so 2
            // stars.
            int percentageDone = 1000 - (int)((float)currentBubbleCount / startingBubbleCount * 1000);
            if (percentageDone >= treshold3Stars*10)
            {
                currentStarCount = maxStars;
            }
            else if (percentageDone >= treshold2Stars*10)
            {
                currentStarCount = 2;
            }

            return currentStarCount;
        }

        public float getPercentageDone()
        {
            return 1 - Mathf.Clamp01((float)currentBubbleCount / startingBubbleCount);
        }
    }
}
