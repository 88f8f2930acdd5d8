using ModestStore.AndroidStore;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BubbleReaper.AndroidStore {
	/// <summary>
	/// Singleton over the IAP store: registers the booster consumables the shop sells and answers each purchase
	/// through exactly one of its two callbacks.
	/// </summary>
	public class BoosterPurchaser : IStoreListener {

		/// <summary>
		/// Suffixes of the store items: the buy buttons' default and the lose pop-up's single superspin
		/// (PlayLevelController).
		/// </summary>
		private static readonly string[] storeItemSuffixes = { "01_001", "04" };

		private static BoosterPurchaser instance;

		/// <summary>
		/// Null until the store reports that it is initialised.
		/// </summary>
		private IStoreController storeController;

		/// <summary>
		/// Signals of the purchase waiting for the store's answer, null while none waits.
		/// </summary>
		private PurchaseResultSignals pendingPurchase;

		public static BoosterPurchaser getInstance() {
			if (instance == null) {
				instance = new BoosterPurchaser();
			}
			return instance;
		}

		/// <summary>
		/// Registers a laser and a superspin per suffix, with the ids ShopPopUp builds ("001_booster_laser_04");
		/// further calls do nothing once the store is initialised.
		/// </summary>
		public void init() {
			if (storeController != null) {
				return;
			}

			ConfigurationBuilder builder = new ConfigurationBuilder();
			foreach (string suffix in storeItemSuffixes) {
				builder.AddProduct("001_booster_laser_" + suffix, ProductType.Consumable);
				builder.AddProduct("001_booster_superspin_" + suffix, ProductType.Consumable);
			}
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// onSuccess runs once the store confirms the purchase; onError when it refuses it, when the store is not
		/// initialised or when the id is not registered.
		/// </summary>
		public void buyProduct(string storeItemId, Action onSuccess, Action onError) {
			PurchaseResultSignals signals = new PurchaseResultSignals();
			signals.success.AddListener(delegate (PurchaseEventArgs args) {
				onSuccess();
			});
			signals.error.AddListener(delegate (Product product, PurchaseError error) {
				Debug.Log("purchase failed # " + error.getErrorType() + " # storeItemId: " + storeItemId);
				onError();
			});

			if (storeController == null) {
				signals.error.Dispatch(null, new PurchaseError(PurchaseError.errorTypes.StoreNotInitialized));
				return;
			}
			if (storeController.WithID(storeItemId) == null) {
				signals.error.Dispatch(null, new PurchaseError(PurchaseError.errorTypes.ProductNotAvailable));
				return;
			}

			pendingPurchase = signals;
			storeController.InitiatePurchase(storeItemId);
		}

		/// <summary>
		/// Empty while the store is not initialised or has no price for the product.
		/// </summary>
		public string getPriceString(ModestStore.AndroidStore.PurchasableProduct product) {
			Product storeProduct = storeController == null ? null : storeController.WithID(product.getStoreItemId());
			return storeProduct == null ? string.Empty : storeProduct.localizedPriceString;
		}

		public void OnInitialized(IStoreController controller) {
			storeController = controller;
		}

		public void ProcessPurchase(PurchaseEventArgs args) {
			PurchaseResultSignals signals = takePendingPurchase();
			if (signals != null) {
				signals.success.Dispatch(args);
			}
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
			PurchaseResultSignals signals = takePendingPurchase();
			if (signals != null) {
				signals.error.Dispatch(product, new PurchaseError(reason));
			}
		}

		/// <summary>
		/// Cleared before the answer is dispatched, so a purchase is answered once even if its callback starts the next.
		/// </summary>
		private PurchaseResultSignals takePendingPurchase() {
			PurchaseResultSignals signals = pendingPurchase;
			pendingPurchase = null;
			return signals;
		}

	}

}
