namespace BubbleReaper.BubbleBehaviours
{
    /// <summary>
    /// A bubble state that Bubble initialises once and asks whether it is switched on.
    /// </summary>
    public interface BubbleModule
    {
        void
        init(Bubble bubble);

        bool
        isModuleActive();
    }
}
