// Stands in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and the IAP obfuscator's generated key classes: receipts of the stand-in store are checked against its signing keys and the app's bundle id.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public enum GooglePurchaseState
    {
        Purchased
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public string purchaseToken { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public GooglePurchaseState purchaseState { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class AppleReceipt
    {
        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts { get; internal set; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => Encoding.UTF8.GetBytes("stand-in store: google play signing key");
    }

    public static class AppleTangle
    {
        public static byte[] Data() => Encoding.UTF8.GetBytes("stand-in store: apple root key");
    }

    public class CrossPlatformValidator
    {
        private readonly byte[] _googleKey;
        private readonly string _bundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _googleKey = googlePublicKey;
            _bundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject purchase;
            try
            {
                var receipt = JObject.Parse(unityIAPReceipt);
                if ((string)receipt["Store"] != "GooglePlay")
                {
                    throw new IAPSecurityException("receipt cannot be read");
                }
                var payload = JObject.Parse((string)receipt["Payload"]);
                var json = (string)payload["json"];
                if (StandInStore.Sign(_googleKey, json) != (string)payload["signature"])
                {
                    throw new IAPSecurityException("receipt signature is not valid");
                }
                purchase = JObject.Parse(json);
            }
            catch (JsonException)
            {
                throw new IAPSecurityException("receipt cannot be read");
            }
            if ((string)purchase["packageName"] != _bundleId)
            {
                throw new IAPSecurityException("receipt is for another app");
            }
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt
                {
                    productID = (string)purchase["productId"],
                    transactionID = (string)purchase["orderId"],
                    purchaseToken = (string)purchase["purchaseToken"],
                    purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds((long)purchase["purchaseTime"]).UtcDateTime,
                    purchaseState = (GooglePurchaseState)(int)purchase["purchaseState"]
                }
            };
        }
    }

    public class AppleValidator
    {
        private readonly byte[] _rootKey;

        public AppleValidator(byte[] appleRootCertificate)
        {
            _rootKey = appleRootCertificate;
        }

        public AppleReceipt Validate(byte[] receiptData)
        {
            var text = Encoding.UTF8.GetString(receiptData);
            var at = text.IndexOf('\n');
            if (at < 0)
            {
                throw new IAPSecurityException("receipt cannot be read");
            }
            var json = text.Substring(at + 1);
            if (StandInStore.Sign(_rootKey, json) != text.Substring(0, at))
            {
                throw new IAPSecurityException("receipt signature is not valid");
            }
            return new AppleReceipt
            {
                inAppPurchaseReceipts = JArray.Parse(json).Select(p => new AppleInAppPurchaseReceipt
                {
                    productID = (string)p["product_id"],
                    transactionID = (string)p["transaction_id"]
                }).ToArray()
            };
        }
    }
}
