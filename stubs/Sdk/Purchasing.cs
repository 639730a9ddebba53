// Stands in for Unity IAP (UnityEngine.Purchasing): the store reports the products asked for at the prices the host sets; a purchase fails as unpaid unless a test approves it; no receipts unless a test gives one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public string receipt { get; internal set; }
        public bool hasReceipt => receipt != null;
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();
        public Product WithID(string id) { byId.TryGetValue(id, out Product product); return product; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<KeyValuePair<string, ProductType>> products = new List<KeyValuePair<string, ProductType>>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new KeyValuePair<string, ProductType>(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // The store's side: every product it knows, by id, and the purchases a test approved.
        static readonly Dictionary<string, Product> catalog = new Dictionary<string, Product>();
        static readonly List<string> approved = new List<string>();

        // Answers on a later frame with the products the builder asked for.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (KeyValuePair<string, ProductType> p in builder.products)
            {
                Product product = Find(p.Key);
                product.definition.type = p.Value;
                store.products.byId[p.Key] = product;
            }
            SdkCallbacks.Later(() => listener.OnInitialized(store, store));
        }

        // Stand-in only: the store's price for a product.
        public static void SetPrice(string productId, string localizedPriceString, decimal localizedPrice, string isoCurrencyCode)
        {
            ProductMetadata metadata = Find(productId).metadata;
            metadata.localizedPriceString = localizedPriceString;
            metadata.localizedPrice = localizedPrice;
            metadata.isoCurrencyCode = isoCurrencyCode;
        }

        // Stand-in only: the store holds a receipt for the product.
        public static void GiveReceipt(string productId, string receipt) { Find(productId).receipt = receipt; }

        // Stand-in only: the next purchase of the product is paid.
        public static void ApprovePurchase(string productId) { approved.Add(productId); }

        static Product Find(string id)
        {
            if (!catalog.TryGetValue(id, out Product product))
            {
                product = new Product();
                product.definition.id = id;
                catalog[id] = product;
            }
            return product;
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public Store(IStoreListener listener) { this.listener = listener; }

            // Answers on a later frame: paid if a test approved it, else failed as unpaid.
            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                SdkCallbacks.Later(() =>
                {
                    if (approved.Remove(productId))
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }

        internal static void Reset() { catalog.Clear(); approved.Clear(); }
    }
}
