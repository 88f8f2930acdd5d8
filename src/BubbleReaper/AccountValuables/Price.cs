/*
 * Pairs an integer price amount with its Currency.
 */
namespace BubbleReaper.AccountValuables {
	public class Price {

		public int price;
		public Currency currency;

		public Price(Currency currency, int price) {
			this.price = price;
			this.currency = currency;
		}

	}

}
