/*
 * Laser win pop-up whose counter text is set through preparePopUp, e.g. 2 becomes "2".
 */
using ModestPopupManager;
using UnityEngine.UI;

namespace BubbleReaper.AccountValuables
{
    public class WheelWinPopupLaser : AbstractPopUp
    {
        public Text counter;

        public void preparePopUp(int count)
        {
            counter.text = string.Empty + count;
        }
    }
}
