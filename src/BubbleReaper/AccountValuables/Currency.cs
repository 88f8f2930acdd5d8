/*
 * Currency type whose ToString gives the display sign; euro is the only enum value and gets "€",
 * and any other value gets fallback text.
 */
namespace BubbleReaper.AccountValuables {
	public class Currency {

		public enum currencies {
			euro	// €
		}

		private currencies currencyType;

		public Currency(currencies currencyType) {
			this.currencyType = currencyType;
		}

		public override string ToString() {
			switch(currencyType) {
				case currencies.euro:
					return "€";
				default:
					return "undefined currency sign";
			}
		}

		public static Currency euro() {
			return new Currency(currencies.euro);
		}

	}

}
