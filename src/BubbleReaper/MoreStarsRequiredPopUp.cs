/*
 * Message pop-up that puts a star shortfall into its text in place of "#" and appends an optional
 * suffix. A negative shortfall puts empty text in place of the number.
 */
using ModestPopupManager;
using UnityEngine.UI;

namespace BubbleReaper
{
    public class MoreStarsRequiredPopUp : AbstractPopUp
    {
        private const string numberPlaceholder = "#";
        public Text messageText;

        private int levelIndex;

        public void preparePopUp(int starCountDiff, string textSuffix)
        {
            // E.g. diff 3 with suffix "more" replaces "#" with "3" and appends " more"; diff -1
            // with an empty suffix just removes "#".
            string starCountDiffText = starCountDiff < 0 ? string.Empty : (string.Empty + starCountDiff);
            textSuffix = textSuffix == string.Empty ? string.Empty : " " + textSuffix;
            messageText.text = messageText.text.Replace(numberPlaceholder, starCountDiffText) + textSuffix;
        }

        // buttons
        public void closePopUp()
        {
            // This closes just this pop-up through closePopUp, where the other pop-ups close their
            // whole layer.
            popUpController.closePopUp(this);
        }
    }
}
