// Stands in for Unity IAP (UnityEngine.Purchasing), the in-app billing service.
// Here: initialising registers the products asked for and answers OnInitialized with them (plain metadata,
// no prices, no receipts); every payment is declined (OnPurchaseFailed with PaymentDeclined), so the game's
// own code can never obtain a purchase. A test may build a Product and a PurchaseEventArgs itself and call
// the listener's ProcessPurchase directly. Apple restore reports false; subscriptions report not subscribed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum Result
    {
        True,
        False,
        Unsupported
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }

    /// <summary>Store-specific ids of one product: store name → id in that store.</summary>
    public class IDs
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                ids[store] = id;
            }
        }

        internal string Any()
        {
            foreach (string id in ids.Values)
            {
                return id;
            }
            return null;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        // No store here issues receipts.
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; private set; }
        public string transactionID { get; private set; }

        /// <summary>A product as the store lists it: no price known, no receipt.</summary>
        public Product(ProductDefinition definition)
        {
            this.definition = definition;
            // "XXX" is the ISO 4217 code for "no currency".
            metadata = new ProductMetadata("-.--", definition.id, string.Empty, "XXX", 0m);
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> list = new List<Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            list.AddRange(products);
        }

        public Product[] all { get { return list.ToArray(); } }

        public Product WithID(string id)
        {
            foreach (Product p in list)
            {
                if (p.definition.id == id)
                {
                    return p;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored here and no store is picked from them. Unity IAP takes the
            // stores it talks to from these modules.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // This stub takes whichever store id comes first. Unity IAP uses the id listed for the
            // store the game is running on.
            string storeId = storeIDs != null ? storeIDs.Any() : null;
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId ?? id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Registers the builder's products and answers the listener at once: OnInitialized with those
        /// products, or OnInitializeFailed(NoProductsAvailable) when none were asked for.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                Debug.Log("Purchasing: no products configured");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition));
            }
            Debug.Log("Purchasing: store initialised with " + products.Count + " products (no payments are taken here)");
            StoreController controller = new StoreController(listener, new ProductCollection(products));
            listener.OnInitialized(controller, new ExtensionProvider());
        }
    }

    internal class StoreController : IStoreController
    {
        private readonly IStoreListener listener;

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        /// <summary>No payment can be made here: every purchase is declined.</summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null || products.WithID(product.definition.id) == null)
            {
                Debug.Log("Purchasing: unknown product");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            Debug.Log("Purchasing: payment for '" + product.definition.id + "' declined");
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    internal class ExtensionProvider : IExtensionProvider
    {
        private readonly AppleExtensions apple = new AppleExtensions();

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (apple is T)
            {
                return (T)(object)apple;
            }
            return default(T);
        }
    }

    internal class AppleExtensions : IAppleExtensions
    {
        /// <summary>There is no App Store account here: nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Purchasing: no store account to restore from");
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    public class SubscriptionInfo
    {
        private readonly Result subscribed;

        internal SubscriptionInfo(Result subscribed)
        {
            this.subscribed = subscribed;
        }

        public Result isSubscribed()
        {
            return subscribed;
        }
    }

    public class SubscriptionManager
    {
        private readonly Product product;

        public SubscriptionManager(Product product, string intro_json)
        {
            this.product = product;
        }

        /// <summary>Only a store receipt can show a subscription; the store here issues none.</summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            return new SubscriptionInfo(Result.False);
        }
    }
}
