// Stand-in for the in-app purchase package and its store, written for this project: it answers every purchase unpaid, holds no key, and its receipt check refuses.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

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

    public interface IExtensionProvider { T GetExtension<T>(); }
    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
    public interface IGooglePlayConfiguration { void SetPublicKey(string key); }

    /// <summary>Only a test sets Pays; otherwise every purchase is declined.</summary>
    public static class StoreStandIn
    {
        public static bool Pays;
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductDefinition(string id) { this.id = id; storeSpecificId = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; } = string.Empty;   // the stand-in has no prices
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; } = true;
        public string receipt { get; internal set; }
        internal Product(ProductDefinition d) { definition = d; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Defs = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        /// <summary>
        /// Returns its one Google Play configuration object whatever T is asked for, so any other T
        /// fails the cast. The real builder returns the configuration of the requested type.
        /// </summary>
        public T Configure<T>() => (T)(object)new GooglePlayConfig();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { Defs.Add(new ProductDefinition(id)); return this; }

        class GooglePlayConfig : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key) { }   // no key check is made
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.Defs.ConvertAll(d => new Product(d)).ToArray()));
            // Calls OnInitialized at once, inside Initialize, whereas the real
            // UnityPurchasing.Initialize reports back later, asynchronously.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener Listener;
            int TransactionCt;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, ProductCollection products) { Listener = listener; this.products = products; }

            public void InitiatePurchase(Product product)
            {
                if (!StoreStandIn.Pays)
                {
                    Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = "{\"Store\":\"StoreStandIn\",\"ProductId\":\"" + product.definition.id
                    + "\",\"TransactionID\":\"standin-" + ++TransactionCt + "\"}";
                // The result of ProcessPurchase is dropped, so a Pending answer is neither kept
                // nor delivered again, unlike in the real store.
                Listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() => (T)(object)this;
            public void RestoreTransactions(Action<bool> callback) => callback(true);   // nothing to restore
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googleData, byte[] appleData, string appId) { }

        /// <summary>Refuses every receipt: there is no key to check a signature with.</summary>
        public IPurchaseReceipt[] Validate(string receipt) => throw new IAPSecurityException("No key: the receipt cannot be checked.");
    }

    public static class GooglePlayTangle { public static byte[] Data() => new byte[0]; }
    public static class AppleTangle { public static byte[] Data() => new byte[0]; }
}
