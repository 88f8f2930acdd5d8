/*
 * Bundles the success and error signals of a purchase so they can be passed around and reused.
 */
using strange.extensions.signal.impl;
using UnityEngine.Purchasing;

namespace ModestStore.AndroidStore {
	/// <summary>
	/// Reusable return value packaging.
	/// </summary>
	public class PurchaseResultSignals {

		public readonly Signal<PurchaseEventArgs> success;
		public readonly Signal<Product, PurchaseError> error;

		/// <summary>
		/// Creates fresh signals with no listeners.
		/// </summary>
		public PurchaseResultSignals() {
			success = new Signal<PurchaseEventArgs>();
			error = new Signal<Product, PurchaseError>();
		}

		/// <summary>
		/// Reuses signals passed in, so listeners already attached to them receive this purchase's
		/// results.
		/// </summary>
		public PurchaseResultSignals(Signal<PurchaseEventArgs> success, Signal<Product, PurchaseError> error) {
			this.success = success;
			this.error = error;
		}

	}

}
