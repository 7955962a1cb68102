// Stands in for Unity IAP (UnityEngine.Purchasing): a local store that initializes with the game's products and answers unpaid (the purchase fails); only a test's own StandInStore.PayNextPurchase() makes the next purchase succeed with a signed Google Play receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using StandIns;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        ExistingPurchasePending,
        ProductUnavailable,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        string appReceipt { get; }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata { localizedPrice = 0.01m, isoCurrencyCode = "USD" };
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; }

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration => (T)(object)StandInStore.AppleConfiguration;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.Products.Select(d => new Product(d)).ToArray());
            Debug.Log("[Store] initialized with " + store.products.all.Length + " products");
            PluginRunner.Post(() => listener.OnInitialized(store, store));
        }
    }

    public sealed class StandInStore : IStoreController, IExtensionProvider
    {
        private sealed class AppleConfig : IAppleConfiguration
        {
            public string appReceipt
            {
                get
                {
                    var json = JsonConvert.SerializeObject(Paid);
                    return Convert.ToBase64String(Encoding.UTF8.GetBytes(Sign(Security.AppleTangle.Data(), json) + "\n" + json));
                }
            }
        }

        private static bool _payNext;
        private static readonly List<object> Paid = new List<object>();
        internal static readonly IAppleConfiguration AppleConfiguration = new AppleConfig();
        private readonly IStoreListener _listener;
        private Product _pending;

        internal StandInStore(IStoreListener listener, Product[] products)
        {
            _listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public static void PayNextPurchase() => _payNext = true;

        internal static string Sign(byte[] key, string data)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            var failure = product == null ? PurchaseFailureReason.ProductUnavailable
                : _pending != null ? PurchaseFailureReason.ExistingPurchasePending
                : !_payNext ? PurchaseFailureReason.PaymentDeclined
                : (PurchaseFailureReason?)null;
            Debug.Log("[Store] purchase of " + productId + ": " + (failure?.ToString() ?? "paid"));
            if (failure != null)
            {
                PluginRunner.Post(() => _listener.OnPurchaseFailed(product ?? new Product(new ProductDefinition(productId)), failure.Value));
                return;
            }
            _payNext = false;
            _pending = product;
            product.transactionID = "GPA." + Guid.NewGuid().ToString("N");
            var time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var purchase = JsonConvert.SerializeObject(new
            {
                orderId = product.transactionID,
                packageName = Application.identifier,
                productId,
                purchaseTime = time,
                purchaseState = 0,
                purchaseToken = Guid.NewGuid().ToString("N")
            });
            var payload = JsonConvert.SerializeObject(new { json = purchase, signature = Sign(Security.GooglePlayTangle.Data(), purchase) });
            product.receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = product.transactionID, Payload = payload });
            Paid.Add(new { product_id = productId, transaction_id = product.transactionID });
            PluginRunner.Post(() =>
            {
                if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                {
                    ConfirmPendingPurchase(product);
                }
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (_pending == product)
            {
                Debug.Log("[Store] purchase of " + product.definition.id + " confirmed");
                _pending = null;
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public interface IStoreConfiguration
    {
    }
}

namespace UnityEngine.Purchasing.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) => JsonConvert.ToString(obj.ToString());
    }
}
