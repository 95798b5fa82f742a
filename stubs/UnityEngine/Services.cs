// Stand-ins for Unity's services (not rebuilt here): analytics records and prints, nobody signs in,
// the store answers every purchase unpaid, and an ad plays to the end.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> sent = new List<(string, IDictionary<string, object>)>();
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            sent.Add((customEventName, eventData));
            Debug.Log("Analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class Guest : SocialPlatforms.ILocalUser
        {
            public bool authenticated => false;
            public string id => "";
            public string userName => "";
        }
        public static SocialPlatforms.ILocalUser localUser { get; } = new Guest();
        public static void ShowAchievementsUI() => Debug.Log("Social: the platform's achievements screen (nobody is signed in)");
        public static void ShowLeaderboardUI() => Debug.Log("Social: the platform's leaderboard screen (nobody is signed in)");
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition { public string id; public ProductType type; }
    public class ProductMetadata { public string localizedTitle = "", localizedDescription = "", localizedPriceString = ""; }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        public bool hasReceipt;
    }

    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The title is the product id and the price string stays empty, whereas the real store
            // fills both from the store's product data.
            products.Add(new Product { definition = new ProductDefinition { id = id, type = type }, metadata = new ProductMetadata { localizedTitle = id } });
            return this;
        }
    }

    /// <summary>The store: it knows the products, holds no receipt and is never paid.</summary>
    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; set; }
            public void InitiatePurchase(string productId)
            {
                Debug.Log("Store: " + productId + " was not paid");
                // Every purchase fails with PaymentDeclined and ProcessPurchase is never called,
                // so nothing is granted. An id that is not among the products passes a null
                // product.
                listener.OnPurchaseFailed(products.WithID(productId), PurchaseFailureReason.PaymentDeclined);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } };
            // OnInitialized runs inside Initialize, before it returns, whereas Unity IAP reports
            // it later, once the store answers.
            listener.OnInitialized(store, store);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; }

    /// <summary>An ad that is always ready and, unless a test sets another result, is watched to the end.</summary>
    public static class Advertisement
    {
        public static ShowResult result = ShowResult.Finished;
        public static bool IsReady() => true;
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement " + placementId + ": " + result);
            options.resultCallback?.Invoke(result);
        }
    }
}
