// Stand-in for Unity IAP (namespace UnityEngine.Purchasing), a billing service that cannot be reached
// here. It has no price list and answers unpaid: every purchase is declined, unless a test's own call
// lets the next one through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    // A product's id in each store, by the store's name.
    public class IDs : IEnumerable
    {
        Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, string store) { ids[store] = id; }
        public IEnumerator GetEnumerator() { return ids.GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        /// <summary>
        /// Every product stays available in this stub; in Unity IAP the store decides this for each
        /// product.
        /// </summary>
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored in this stub; in Unity IAP the module decides which store
        /// the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

        // This platform has none of the named stores, so the product keeps its own id there.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Localized prices by product id; empty unless a test sets one.
        public static Dictionary<string, string> prices = new Dictionary<string, string>();
        internal static bool paid;

        // For tests only: the store lets the next purchase through.
        public static void LetNextPurchaseThrough() { paid = true; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            foreach (ProductDefinition d in builder.products)
            {
                string price;
                prices.TryGetValue(d.id, out price);
                store.products.all.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = price ?? "" } });
            }
            // This stub calls OnInitialized before Initialize returns and never calls
            // OnInitializeFailed, whereas Unity IAP answers later, once the store replies, and may
            // report a failure.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal IStoreListener listener;
        ProductCollection all = new ProductCollection();

        public ProductCollection products { get { return all; } }

        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            UnityPurchasing.paid = false;
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        // Nothing was bought here before, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback) { callback(false); }
    }
}
