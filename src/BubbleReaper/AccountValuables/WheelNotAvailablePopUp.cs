/*
 * Pop-up shown when the reward wheel can't be used yet; on init it writes the hours left until the
 * next use into its text field.
 */
using ModestPopupManager;
using UnityEngine.UI;

namespace BubbleReaper.AccountValuables
{
    public class WheelNotAvailablePopUp : AbstractPopUp
    {
        public OmniController omniController;

        public LevelMap.WheelButton wheelButton;

        public Text remainingTimeText;

        public override void popUpInit(Layer layer)
        {
            base.popUpInit(layer);
            // Prefixing string.Empty turns the number into text, e.g. 5 becomes "5".
            remainingTimeText.text = string.Empty + AccountValuables.getInstance().getHoursToNextWheelUse();
        }
    }
}
