// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the configured products, has
// nothing paid for (no receipts) and fails every purchase attempt. Only a test may mark a product
// bought: Stores.TestStore.MarkPurchased(id) (host API, for tests only).
using System;
using System.Collections.Generic;
using Stores;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;

        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }

        public override string ToString() { return id + " (" + type + ")"; }
    }

    // The store has no listing data: titles, descriptions and prices are empty.
    public class ProductMetadata
    {
        public string localizedPriceString = string.Empty;
        public string localizedTitle = string.Empty;
        public string localizedDescription = string.Empty;
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true in this stub, unlike Unity IAP, where it follows what the store reports for
        /// the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return TestStore.IsMarkedPurchased(definition.id); } }

        internal Product(ProductDefinition def) { definition = def; metadata = new ProductMetadata(); }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> defs)
        {
            foreach (ProductDefinition d in defs) byId[d.id] = new Product(d);
        }

        public Product WithID(string id)
        {
            Product p;
            return id != null && byId.TryGetValue(id, out p) ? p : null;
        }

        public Product[] all { get { return new List<Product>(byId.Values).ToArray(); } }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        /// <summary>
        /// The module argument is ignored here, whereas Unity IAP sets up its stores from it.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public static class UnityPurchasing
    {
        // Answers at once: the store comes up with the configured products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            TestStore store = new TestStore(listener, new ProductCollection(builder.products));
            listener.OnInitialized(store, store);
        }
    }
}

namespace Stores
{
    using UnityEngine.Purchasing;

    // The store behind UnityPurchasing: no payment is ever taken, so a purchase always fails.
    public class TestStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>
        /// Marks are static, so they hold for every store and for every later Initialize, and
        /// nothing here clears them.
        /// </summary>
        private static readonly HashSet<string> markedPurchased = new HashSet<string>();
        private readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal TestStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        // For tests only: the product reports a receipt from now on.
        public static void MarkPurchased(string productId) { markedPurchased.Add(productId); }

        internal static bool IsMarkedPurchased(string productId) { return markedPurchased.Contains(productId); }

        public void InitiatePurchase(Product product)
        {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ext ? ext : default(T);
        }

        // Restoring hands back each product that holds a receipt, then reports the restore done.
        public void RestoreTransactions(Action<bool> callback)
        {
            // The result of ProcessPurchase is dropped, so a Pending answer leaves no purchase
            // pending here, unlike Unity IAP.
            foreach (Product p in products.all)
                if (p.hasReceipt) listener.ProcessPurchase(new PurchaseEventArgs(p));
            if (callback != null) callback(true);
        }
    }
}
