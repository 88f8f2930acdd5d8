/*
 * Store product description holding a store item id and a Unity Purchasing ProductType. It derives
 * from the ModestStore PurchasableProduct type and exposes both values through getters as well as
 * public fields.
 */
using ModestStore.AndroidStore;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BubbleReaper.AndroidStore {
	public class PurchasableProduct : ModestStore.AndroidStore.PurchasableProduct {

		public string storeItemId;
		public ProductType productType;

		public PurchasableProduct(string storeItemId, ProductType productType) {
			this.storeItemId = storeItemId;
			this.productType = productType;
		}

		public string getStoreItemId() {
			return storeItemId;
		}

		public ProductType getProductType() {
			return productType;
		}

	}

}
