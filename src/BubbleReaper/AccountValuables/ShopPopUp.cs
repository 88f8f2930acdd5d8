/*
 * Runs the in-game booster shop: it buys superspins and lasers through the shared store purchaser
 * and grants them to the account, then opens a success or failure pop-up. Each buy builds a store
 * id from a fixed prefix, the booster kind and a suffix supplied by the caller, so price lookups
 * and purchases for the same suffix use the same id. Booster grants and shop unlocks happen only
 * inside the success callbacks handed to the purchaser. The "AndSpin" variants open the success
 * pop-up through a builder, so closing it fires a superspin.
 */
using BubbleReaper.AndroidStore;
using ModestPopupManager;
using UnityEngine;
using UnityEngine.Purchasing;
using System;

namespace BubbleReaper.AccountValuables
{
    public class ShopPopUp : AbstractPopUp
    {
        public GameObject laserAndSpinContainer;
        public GameObject laserOnlyContainer;
        public PurchaseSuccessfulPopUp purchaseSuccessfulPopUp;
        public PurchaseUnsuccessfulPopUp purchaseUnsuccessfulPopUp;

        public bool editorForceBuyFail;
        private static Currency defaultCurrency = Currency.euro();

        /// <summary>
        /// Shows only one of the two layouts: the laser-and-spin one when superspins are unlocked,
        /// otherwise the laser-only one.
        /// </summary>
        public override void popUpInit(Layer layer)
        {
            base.popUpInit(layer);
            bool isBoosterSuperspinUnlocked = AccountValuables.getInstance().isBoosterSuperspinUnlocked();

            laserAndSpinContainer.SetActive(isBoosterSuperspinUnlocked);
            laserOnlyContainer.SetActive(!isBoosterSuperspinUnlocked);
        }

        public void closePopUp()
        {
            popUpController.closePopUpLayer(getLayer());
        }

        // buyprocess
        private void buySuperspinsProcess(int count, string playStoreItemSuffix, Action successCallback, Action errorCallback)
        {
            // Superspin ids use the non-laser branch, e.g. suffix "3" gives
            // "001_booster_superspin_3".
            string storeItemId = getPlayStoreItemId(false, playStoreItemSuffix);

            // Superspins are added only when the store reports success, and before the caller's
            // success callback runs, so that callback sees the new balance.
            Action delegateSuccessCallback = delegate ()
            {
                AccountValuables.getInstance().addSuperspins(count);
                Debug.Log("buy superspin # " + count + " # storeItemId: " + storeItemId);
                successCallback();
            };
            playStoreBuy(storeItemId, delegateSuccessCallback, errorCallback);
        }

        /// <summary>
        /// A plain superspin purchase also unlocks everything in the shop before the success pop-up
        /// opens.
        /// </summary>
        public void buySuperspins(int count, string playStoreItemSuffix)
        {
            Action successCallback = delegate ()
            {
                AccountValuables.getInstance().unlockShopAll();
                showSuccessPopUp();
            };
            buySuperspinsProcess(count, playStoreItemSuffix, successCallback, showUnSuccessPopUp);
        }

        public void buySuperspinAndSpin(string playStoreItemSuffix)
        {
            // A single-spin purchase only adds one superspin and opens the spinning success
            // pop-up; unlike the other buys, it does not unlock the shop.
            buySuperspinsProcess(1, playStoreItemSuffix, showSuccessPopUpAndSpin, showUnSuccessPopUp);
        }

        public void buySuperspinsAndSpin(int count, string playStoreItemSuffix)
        {
            Action successCallback = delegate ()
            {
                AccountValuables.getInstance().unlockShopAll();
                showSuccessPopUpAndSpin();
            };
            buySuperspinsProcess(count, playStoreItemSuffix, successCallback, showUnSuccessPopUp);
        }

        /// <summary>
        /// Builder passed to openPopUp so the opened success pop-up is prepared to fire a superspin
        /// when it is closed.
        /// </summary>
        private void superspinPopUpBuilder(ModestPopUpInterface popUpInstance)
        {
            (popUpInstance as PurchaseSuccessfulPopUp).preparePopUp(true);
        }

        public void buyLasers(int count, string playStoreItemSuffix)
        {
            // Laser ids use the laser branch, e.g. suffix "5" gives "001_booster_laser_5".
            string storeItemId = getPlayStoreItemId(true, playStoreItemSuffix);

            // On success this adds the lasers, then unlocks the whole shop, then opens the success
            // pop-up; on failure only the failure pop-up opens.
            Action successCallback = delegate ()
            {
                AccountValuables.getInstance().addLasers(count);
                Debug.Log("buy laser # " + count + " # storeItemId: " + storeItemId);
                AccountValuables.getInstance().unlockShopAll();
                showSuccessPopUp();
            };

            playStoreBuy(storeItemId, successCallback, showUnSuccessPopUp);
        }

        // display popups
        private void showSuccessPopUp()
        {
            popUpController.openPopUp(purchaseSuccessfulPopUp);
        }

        private void showUnSuccessPopUp()
        {
            popUpController.openPopUp(purchaseUnsuccessfulPopUp);
        }

        private void showSuccessPopUpAndSpin()
        {
            // The builder marks the opened success pop-up to start a superspin on close.
            popUpController.openPopUp(purchaseSuccessfulPopUp, new PopUpBuilderDelegate(superspinPopUpBuilder));
        }

        // Play store related
        private string getPlayStoreItemId(bool isLaser, string playStoreItemSuffix)
        {
            // The prefix and format must match the product ids registered with the store, or
            // purchases and price lookups will not find the product.
            return "001_booster_" + (isLaser ? "laser" : "superspin") + "_" + playStoreItemSuffix;
        }

        private void playStoreBuy(string storeItemId, Action successCallback, Action errorCallback)
        {
            // Completion is reported only through the two callbacks, so everything that follows a
            // purchase lives in them.
            BoosterPurchaser.getInstance().buyProduct(storeItemId, successCallback, errorCallback);
        }
        
        public string getLaserPriceString(string playStoreItemSuffix)
        {
            return getPriceString(getPlayStoreItemId(true, playStoreItemSuffix));
        }

        public string getSuperspinPriceString(string playStoreItemSuffix)
        {
            return getPriceString(getPlayStoreItemId(false, playStoreItemSuffix));
        }

        private string getPriceString(string playStoreItemId)
        {
            // A product is built from the id and marked consumable only to look up its price text.
            BubbleReaper.AndroidStore.PurchasableProduct product = new BubbleReaper.AndroidStore.PurchasableProduct(playStoreItemId, ProductType.Consumable);
            return BoosterPurchaser.getInstance().getPriceString(product);
        }

        public void openShop()
        {
            // Opens this shop itself as a pop-up; popUpInit then picks the layout.
            popUpController.openPopUp(this);
        }
    }
}
