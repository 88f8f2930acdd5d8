using UnityEngine.Purchasing;

namespace ModestStore.AndroidStore {
	/// <summary>
	/// Integrated error for Android. 
	/// 
	/// Lists the original means from android OR the original errors from StoreListeners.cs from the Store factory.
	/// </summary>
	public class PurchaseError {

		/// <summary>
		/// The first eight members follow Unity IAP's PurchaseFailureReason order so that a cast
		/// maps one onto the other; the rest are local errors.
		/// </summary>
		public enum errorTypes {	// Values from android
			PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown,
									StoreNotInitialized, ProductNotAvailable, ObfuscationInvalid	// system errors
		}

		private errorTypes errorType = errorTypes.Unknown;

		public PurchaseError(errorTypes errorType) {
			this.errorType = errorType;
		}

		public PurchaseError(PurchaseFailureReason failureReason) {
			// Direct cast; reordering or inserting members before Unknown would break this
			// mapping.
			this.errorType = (PurchaseError.errorTypes) failureReason;	// yes, the values are interchangeable in value
		}

		public errorTypes getErrorType() {
			return errorType;
		}

	}

}
