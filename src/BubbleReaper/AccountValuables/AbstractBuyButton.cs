/*
 * Base for shop buttons that buy an item. In Awake it wires the click to the subclass's
 * executeBuy, asks the subclass once for the price text, and shows it; refreshPriceText later
 * reuses that cached text. The shop popup, button and text fields must be assigned before Awake
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.AccountValuables {
	[RequireComponent(typeof(Button))]
	public abstract class AbstractBuyButton : MonoBehaviour {

		public ShopPopUp shopPupUp;
		public Button button;
		public Text priceText;

		protected string priceString;
		public int buyCount;
		public string playStoreItemSuffix = "01_001";

		public abstract void executeBuy();
		public abstract string getPriceString();

		public void Awake() {
			button.onClick.AddListener(executeBuy);
			priceString = getPriceString();
			refreshPriceText();
		}

		public virtual void refreshPriceText() {
			priceText.text = priceString;
		}

	}

}
