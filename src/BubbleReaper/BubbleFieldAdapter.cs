/*
 * Wraps a Bubble so it can be stored as a field. An adapter with no bubble counts as empty, and
 * clone makes a new adapter pointing to the same bubble.
 */
using BubbleReaper.BubbleBehaviours;

namespace BubbleReaper
{
    public class BubbleFieldAdapter : FieldInterface<BubbleFieldAdapter>
    {
        public Bubble bubble;

        public BubbleFieldAdapter() { }

        public BubbleFieldAdapter(Bubble bubble)
        {
            this.bubble = bubble;
        }


        public BubbleFieldAdapter
        clone()
        {
            return new BubbleFieldAdapter(bubble);
        }

        public bool
        isEmpty()
        {
            return bubble == null;
        }
    }
}
