/*
 * Button that buys buyCount lasers through the shop popup and shows the laser price for its store
 * item suffix.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.AccountValuables {
	public class BuyLaserButton : AbstractBuyButton {

		public override void executeBuy() {
			shopPupUp.buyLasers(buyCount, playStoreItemSuffix);
		}

		public override string getPriceString() {
			return shopPupUp.getLaserPriceString(playStoreItemSuffix);
		}

	}

}
