/*
 * Level-lost pop-up. preparePopUp stores the level index and shows a one-based label. While the
 * pop-up is open, the shared controller's escape handling is turned off, and it is turned back on
 * when the pop-up is destroyed. restartLevel replays the stored level through the controller.
 */
using ModestPopupManager;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper
{
    public class LosePopUp : AbstractPopUp
    {
        public OmniController omniController;

        public Text levelText;

        public string levelTextPrefix = "Level #";

        private int levelIndex;

        /// <summary>
        /// The level index is stored even with no levelText assigned, so restartLevel replays it.
        /// </summary>
        public void preparePopUp(int levelIndex)
        {
            this.levelIndex = levelIndex;
            if (levelText == null)
            {
                return;
            }
            // The stored index is zero-based, so index 0 shows "Level #1".
            levelText.text = levelTextPrefix + (levelIndex + 1);
        }

        public override void popUpInit(Layer layer)
        {
            base.popUpInit(layer);
            // Escape stays disabled until destroyPopUp runs, so the back key can't close this
            // pop-up.
            omniController.disableEscapeClick();
        }

        public override void destroyPopUp()
        {
            base.destroyPopUp();
            omniController.enableEscapeClick();
        }

        public void restartLevel()
        {
            // Replays by index, which switches screens and closes all pop-up layers.
            omniController.viewPlayLevel(levelIndex);
        }
    }
}
