// Stand-in for the platform store behind Unity IAP: a purchase is cancelled unless a test's own call pays the next one.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store that Unity IAP talks to. Every purchase ends unpaid (OnPurchaseFailed, UserCancelled),
    /// unless a test called PayNextPurchase: then that one purchase gets a Google Play receipt and goes to
    /// ProcessPurchase. Answers come on the next frame, like a store dialog.
    /// </summary>
    public static class StandInStore
    {
        static bool s_PayNext;
        static int s_Orders;
        static readonly List<string> s_Paid = new List<string>();
        static readonly List<string> s_Confirmed = new List<string>();
        internal static readonly HashSet<string> s_Receipts = new HashSet<string>();

        /// <summary>Test hook: the next purchase started is paid.</summary>
        public static void PayNextPurchase() { s_PayNext = true; }
        /// <summary>Transaction ids of the paid purchases, oldest first.</summary>
        public static IReadOnlyList<string> PaidTransactionIds { get { return s_Paid; } }
        /// <summary>Transaction ids the game confirmed with ConfirmPendingPurchase, oldest first.</summary>
        public static IReadOnlyList<string> ConfirmedTransactionIds { get { return s_Confirmed; } }
        /// <summary>Forgets payments, confirmations and receipts (a fresh device).</summary>
        public static void Reset()
        {
            s_PayNext = false; s_Orders = 0;
            s_Paid.Clear(); s_Confirmed.Clear(); s_Receipts.Clear();
        }

        internal sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_Listener;
            readonly List<Product> m_Products = new List<Product>();
            public ProductCollection products { get; }

            internal Controller(IStoreListener listener, List<ProductDefinition> definitions)
            {
                m_Listener = listener;
                foreach (ProductDefinition d in definitions) m_Products.Add(new Product(d));
                products = new ProductCollection(m_Products);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !m_Products.Contains(product))
                {
                    Later(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                if (!s_PayNext)
                {
                    Later(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled));
                    return;
                }
                s_PayNext = false;
                s_Orders++;
                string transactionId = "standin.order." + s_Orders;
                string payload = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "orderId", transactionId },
                    { "packageName", Application.identifier },
                    { "productId", product.definition.id },
                    { "purchaseToken", "standin-token-" + s_Orders },
                    { "purchaseState", 0 },
                });
                string receipt = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "Store", GooglePlay.Name }, { "TransactionID", transactionId }, { "Payload", payload },
                });
                s_Receipts.Add(receipt);
                s_Paid.Add(transactionId);
                product.transactionID = transactionId;
                product.receipt = receipt;
                Later(() =>
                {
                    PurchaseProcessingResult result = m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                    Debug.Log("StandInStore: " + transactionId + " processed as " + result);
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null && product.transactionID != null) s_Confirmed.Add(product.transactionID);
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

            /// <summary>The stand-in store is Google Play: there is no App Store receipt.</summary>
            public string GetTransactionReceiptForProduct(Product product) { return ""; }
        }

        // ---- the store's answers, one frame later, inside the frame loop ----
        internal static void Later(Action action) { Engine.NextFrame(action); }
    }
}
