// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): reads the receipts the stand-in store made.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    public enum GooglePurchaseState { Purchased = 0, Cancelled = 1, Refunded = 2 }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public string purchaseToken { get; internal set; }
        public GooglePurchaseState purchaseState { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    /// <summary>
    /// Checks a receipt locally. The stand-in needs no store keys (the ones passed in are ignored): a receipt
    /// is valid when the stand-in store issued it and it names this app.
    /// </summary>
    public class CrossPlatformValidator
    {
        readonly string m_AppId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            m_AppId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt) || !StandInStore.s_Receipts.Contains(unityIAPReceipt))
                throw new IAPSecurityException("The receipt was not issued by the store.");
            Dictionary<string, string> receipt = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt);
            // Only Google Play receipts pass this stub; Unity's validator also reads Apple App
            // Store receipts.
            if (receipt["Store"] != UnityEngine.Purchasing.GooglePlay.Name)
                throw new IAPSecurityException("Unsupported store: " + receipt["Store"]);
            JsonElement payload = JsonDocument.Parse(receipt["Payload"]).RootElement;
            if (!string.IsNullOrEmpty(m_AppId) && payload.GetProperty("packageName").GetString() != m_AppId)
                throw new IAPSecurityException("The receipt is for another app.");
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt
                {
                    productID = payload.GetProperty("productId").GetString(),
                    transactionID = payload.GetProperty("orderId").GetString(),
                    purchaseToken = payload.GetProperty("purchaseToken").GetString(),
                    purchaseState = (GooglePurchaseState)payload.GetProperty("purchaseState").GetInt32(),
                },
            };
        }
    }
}
