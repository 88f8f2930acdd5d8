/*
 * Pop-up the reward wheel opens when a no-reward segment is selected.
 */
using ModestPopupManager;

namespace BubbleReaper.AccountValuables
{
    public class WheelWinPopupNoReward : AbstractPopUp
    {
    }
}
