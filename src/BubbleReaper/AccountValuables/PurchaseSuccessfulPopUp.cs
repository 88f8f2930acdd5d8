/*
 * Success pop-up shown after a store purchase. When preparePopUp(true) ran before it opened,
 * closing it closes its layer and then starts the play level's superspin-after-death booster.
 */
using ModestPopupManager;

namespace BubbleReaper.AccountValuables
{
    public class PurchaseSuccessfulPopUp : AbstractPopUp
    {
        public PlayLevelController playLevelController;

        private bool useSuperspinOnClose;

        public void preparePopUp(bool useSuperspinOnClose)
        {
            this.useSuperspinOnClose = useSuperspinOnClose;
        }

        public void closePopUp()
        {
            // The layer closes before the booster call, so the spin runs with this pop-up already
            // gone.
            popUpController.closePopUpLayer(getLayer());
            if (useSuperspinOnClose)
            {
                playLevelController.useBoosterSuperspinAfterDeath();
            }
        }
    }
}
