/*
 * Hands out the next fields to shoot from a bubble pool. getNext reads the pool at a running index
 * and turns an empty entry into a random special item. useNextStack restarts that index and moves
 * to the next stack.
 */
using BubbleReaper.BubbleBehaviours;

namespace BubbleReaper
{
    public class BubbleFeeder
    {
        BubblePool<Field> bubblePool;
        int index;
        int stackIndex;

        public BubbleFeeder(BubblePool<Field> bubblePool)
        {
            this.bubblePool = bubblePool;
        }

        public Field
        getNext()
        {
            var field = bubblePool.getField(index);

            index++;

            return field.isEmpty() ? new Field(Field.specialItems.random) : field;
        }

        public void
        useNextStack()
        {
            index = 0;

            // The stack counter counts down and wraps. With maxStack 3 and the initial 0, the
            // sequence is 3, 2, 1, 3.
            if (stackIndex <= 1) stackIndex = bubblePool.maxStack;
            else stackIndex--;
        }

        public int
        getCurrentStackSize()
        {
            return stackIndex;
        }

        public BubblePool<Field>
        getBubblePool()
        {
            return bubblePool;
        }
    }
}
