/*
 * Button that buys superspins through the shop popup and shows the superspin price for its suffix.
 * The chosen buyType picks one of three shop calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.AccountValuables {
	public class BuySuperspinButton : AbstractBuyButton {

		public enum buyTypes {
			regular,
			spinAfterwards,
			buyOneAndSpinAfterwards
		}

		private const string numberPlaceholder = "#";

		public buyTypes buyType;

		public override void executeBuy() {
			// spinAfterwards buys buyCount and then spins, buyOneAndSpinAfterwards buys a single
			// superspin and ignores buyCount, and any other value does a plain purchase of
			// buyCount.
			if(buyType == buyTypes.spinAfterwards) {
				shopPupUp.buySuperspinsAndSpin(buyCount, playStoreItemSuffix);
			} else if (buyType == buyTypes.buyOneAndSpinAfterwards) {
				shopPupUp.buySuperspinAndSpin(playStoreItemSuffix);
			} else {
				shopPupUp.buySuperspins(buyCount, playStoreItemSuffix);
			}
		}

		public override string getPriceString() {
			return shopPupUp.getSuperspinPriceString(playStoreItemSuffix);
		}

		public override void refreshPriceText() {
			base.refreshPriceText();
		}

	}

}
