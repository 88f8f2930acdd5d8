using UnityEngine.Purchasing;

namespace ModestStore.AndroidStore {
	/// <summary>
	/// A product the store sells: its store item id and its IAP product type.
	/// </summary>
	public interface PurchasableProduct {

		string getStoreItemId();

		ProductType getProductType();

	}

}
