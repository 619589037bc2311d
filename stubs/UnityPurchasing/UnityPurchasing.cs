// Stand-in for Unity Purchasing (billing). It initializes with the products the game adds,
// each with the price label the store console holds (PriceLabels), and answers every purchase
// as unpaid, so nothing is granted. Only a test's own call to PayNextPurchase makes the next
// purchase go through to ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store console's price label of each product.</summary>
        public static readonly Dictionary<string, string> PriceLabels = new Dictionary<string, string>();
        private static bool payNext;

        /// <summary>For a test only: the next purchase is paid.</summary>
        public static void PayNextPurchase()
        {
            payNext = true;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => new Product
            {
                definition = d,
                availableToPurchase = true,
                metadata = new ProductMetadata { localizedPriceString = PriceLabels.TryGetValue(d.id, out var label) ? label : "" }
            }).ToArray();
            // Initialization always succeeds at once, inside this call, and OnInitializeFailed is
            // never called, whereas Unity Purchasing answers asynchronously and can fail.
            listener.OnInitialized(new Store(listener, products), new Store(listener, products));
        }

        private class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener, Product[] products)
            {
                this.listener = listener;
                this.products = new ProductCollection { all = products };
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (payNext)
                {
                    payNext = false;
                    DeviceLog.Write("store: " + product.definition.id + " paid");
                    // The returned Pending or Complete result is ignored here, whereas Unity
                    // Purchasing keeps a Pending purchase and delivers it again until it is
                    // confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    DeviceLog.Write("store: " + product.definition.id + " refused, unpaid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                // Every extension comes back null here, whereas Unity Purchasing returns the
                // store's implementation of the requested extension.
                return default(T);
            }
        }
    }
}
