/*
 * Lose pop-up variant that adds nothing to LosePopUp's behavior.
 */
namespace BubbleReaper
{
    public class LosePopUpBuy1Spin : LosePopUp
    {
    }
}
