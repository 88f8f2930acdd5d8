/*
 * Failure pop-up the shop opens when a store purchase fails; closing it closes its whole layer.
 */
using ModestPopupManager;

namespace BubbleReaper.AccountValuables
{
    public class PurchaseUnsuccessfulPopUp : AbstractPopUp
    {
        public void closePopUp()
        {
            popUpController.closePopUpLayer(getLayer());
        }
    }
}
