/*
 * Pop-up the reward wheel opens after it adds a superspin.
 */
using ModestPopupManager;

namespace BubbleReaper.AccountValuables
{
    public class WheelWinPopupSpin : AbstractPopUp
    {
    }
}
