// Stand-in for Unity IAP (UnityEngine.Purchasing), billing only as far as the game calls it: the store initialises at
// once and answers every purchase with a failure. Only a test's own call to UnityPurchasing.TestOnlyCompletePurchases
// makes purchases complete and fills the price catalogue.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>The order matters: ModestStore's PurchaseError casts these values onto its own.</summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined,
        DuplicateTransaction, Unknown
    }

    public enum ProductType { Consumable }

    public class Product
    {
        public readonly string id;
        public readonly ProductType type;

        internal Product(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        /// <summary>The price from the store's catalogue; empty while the catalogue has none for this product.</summary>
        public string localizedPriceString
        {
            get
            {
                string price;
                return UnityPurchasing.priceStrings.TryGetValue(id, out price) ? price : string.Empty;
            }
        }
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    /// <summary>The game's side of the store: told when the store is ready and how each purchase ended.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);

        void ProcessPurchase(PurchaseEventArgs args);

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        /// <summary>The registered product with that id, or null.</summary>
        Product WithID(string productId);

        /// <summary>Answers through the listener's ProcessPurchase or OnPurchaseFailed, before it returns.</summary>
        void InitiatePurchase(string productId);
    }

    /// <summary>The products to register with the store.</summary>
    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static readonly Dictionary<string, string> priceStrings = new Dictionary<string, string>();
        private static bool completePurchases;

        /// <summary>Always succeeds: the listener's OnInitialized runs before this returns.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new Store(listener, builder.products));
        }

        /// <summary>
        /// FOR TESTS ONLY; nothing in the game or the host calls it. With complete true every purchase of a registered
        /// product completes through the listener's ProcessPurchase and the catalogue holds the given price strings
        /// (product id to price); with false every purchase fails again and the catalogue is empty.
        /// </summary>
        public static void TestOnlyCompletePurchases(bool complete, IDictionary<string, string> prices = null)
        {
            completePurchases = complete;
            priceStrings.Clear();
            if (complete && prices != null)
            {
                foreach (KeyValuePair<string, string> price in prices)
                {
                    priceStrings[price.Key] = price.Value;
                }
            }
        }

        private sealed class Store : IStoreController
        {
            private readonly IStoreListener listener;
            private readonly List<Product> products;

            internal Store(IStoreListener listener, List<Product> products)
            {
                this.listener = listener;
                this.products = new List<Product>(products);
            }

            public Product WithID(string productId)
            {
                return products.Find(p => p.id == productId);
            }

            public void InitiatePurchase(string productId)
            {
                Product product = WithID(productId);
                if (product == null)
                {
                    listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (completePurchases)
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                }
            }
        }
    }
}
