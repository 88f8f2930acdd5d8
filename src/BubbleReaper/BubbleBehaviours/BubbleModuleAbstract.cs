/*
 * Base for bubble behaviour modules. Each instance gets its owning Bubble through init, and all
 * share one LevelEditorSettings set by initStatic, which must run before subclasses read settings
 * in OnEnable. A module counts as active while its component is enabled.
 */
using UnityEngine;

namespace BubbleReaper.BubbleBehaviours
{
    public class BubbleModuleAbstract : MonoBehaviour, BubbleModule
    {
        protected static LevelEditorSettings levelEditorSettings;
        protected Bubble bubbleController;


        public virtual void
        init(Bubble bubble)
        {
            this.bubbleController = bubble;
        }

        public static void
        initStatic(LevelEditorSettings settings)
        {
            levelEditorSettings = settings;
        }

        public bool
        isModuleActive()
        {
            return this.enabled;
        }
        
        public virtual void
        OnEnable() { }
    }
}
