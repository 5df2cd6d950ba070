// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: it answers unpaid. A purchase fails and a
// restore finds nothing, unless a test's own call has put the product in Owned.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, UserCancelled, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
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
        void InitiatePurchase(string productId);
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

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> products = new List<string>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(id); return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Products the store says are paid for: empty, and only a test may add to it.</summary>
        public static readonly HashSet<string> Owned = new HashSet<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener, products = builder.products };
            // Initialization always succeeds on the next frame and OnInitializeFailed is never
            // called, whereas Unity IAP can fail, for example when purchasing is unavailable.
            Engine.nextFrame.Add(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            internal List<string> products;

            /// <summary>
            /// A Product here carries only its id, with no metadata or receipt as in Unity IAP.
            /// </summary>
            static Product Find(string id) { return new Product { definition = new ProductDefinition { id = id } }; }

            public void InitiatePurchase(string productId)
            {
                Debug.Log("Billing: purchase " + productId);
                Engine.nextFrame.Add(() =>
                {
                    // The ProcessPurchase result is ignored here, whereas Unity IAP keeps a
                    // transaction answered Pending until ConfirmPendingPurchase.
                    if (Owned.Contains(productId)) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = Find(productId) });
                    else listener.OnPurchaseFailed(Find(productId), PurchaseFailureReason.PaymentDeclined);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Billing: restore");
                Engine.nextFrame.Add(() =>
                {
                    foreach (string id in products)
                        if (Owned.Contains(id)) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = Find(id) });
                    callback(true);
                });
            }
        }
    }
}
