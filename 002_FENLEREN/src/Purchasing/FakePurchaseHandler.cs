/*
 * Stands in for a real store: prices are fixed at "0.00" GBP, and titles and descriptions come
 * from product metadata. Purchase records the product id as pending and runs the injected
 * confirmation coroutine. When that coroutine reports a bool, a second coroutine waits half a
 * second, then raises success or failure for the pending product. Successful ids go into an
 * in-memory list that IsOwned checks, so ownership lasts only as long as this instance. Init must
 * run before any lookup because it supplies the product array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENLEREN.Debugging;
using FENLEREN.Utils;
using UnityEngine;

namespace FENLEREN.Purchasing
{
    public class FakePurchaseHandler : IPurchaseHandler
    {
        public event Action<ProductMetadata, StoreReceipt, bool> OnPurchaseSucceeded;
        public event Action<ProductMetadata, string> OnPurchaseFailed;
        public event Action OnInitialized;

        /// <summary>
        /// Supplied by the caller, this delegate receives a callback. The purchase outcome is
        /// whatever bool it passes to that callback.
        /// </summary>
        System.Func<Action<bool>, IEnumerator> m_PurchaseConfirmationDelegate;
        ProductMetadata[] m_Products;

        /// <summary>
        /// Holds the product ids bought through this instance; buying the same id twice adds it
        /// twice.
        /// </summary>
        private List<string> m_FakeReceipts = new List<string>();

        /// <summary>
        /// Only one pending id is held, so a Purchase started before the previous result arrives
        /// replaces it.
        /// </summary>
        private string m_PendingPurchaseId = string.Empty;

		public FakePurchaseHandler(Func<Action<bool>,IEnumerator> purchaseConfirmationDelegate)
		{
			m_PurchaseConfirmationDelegate = purchaseConfirmationDelegate;
		}

        /// <summary>
        /// Raises OnInitialized synchronously, so handlers subscribed before this call hear it and
        /// later subscribers do not.
        /// </summary>
        public void Init(IReceiptValidator[] receiptValidators, ProductMetadata[] products)
        {
			M.Log("IAP.FakePurchaseHandler", "Init");
            m_Products = products;
            if (OnInitialized != null)
            {
                OnInitialized();
            }
        }

        public bool IsInitialized()
        {
            return true;
        }

        /// <summary>
        /// Scans linearly and returns the first product whose id matches, or null when none does.
        /// </summary>
        ProductMetadata GetProductMetadataById(string productId)
        {
            for (int i = 0; i < m_Products.Length; i++)
            {
                if (m_Products[i].GetProductID() == productId)
                {
                    return m_Products[i];
                }
            }

            return null;
        }

		public void PrintReceipts()
		{
		}

		/// <summary>
		/// Checks only the in-memory list of ids bought through this instance.
		/// </summary>
		public bool IsOwned(string productId, bool verifyReceipt)
		{
            return m_FakeReceipts.Contains(productId);
		}

		public string GetLocalizedPriceString(string productId)
		{
			return "0.00";
		}

		public decimal GetLocalizedPrice(string productId)
		{
			return 0.0m;
		}

		public string GetIsoCurrencyCode(string productId)
		{
			return "GBP";
		}

		public string GetLocalizedDescription(string productId)
		{
            var product = GetProductMetadataById(productId);
            // For a product with consumable_type "coins" and amount 100, this gives "coins (100)".
            return String.Format("{0} ({1})", product.consumable_type, product.amount);
		}

		public string GetLocalizedTitle(string productId)
		{
			var product = GetProductMetadataById(productId);
			return String.Format("{0} ({1})", product.consumable_type, product.amount);
		}

        IEnumerator _PurchaseConfirmationRoutine(Action<bool> callback)
        {
            // Yields the delegate's enumerator so the confirmation runs nested inside this
            // coroutine, forwarding its bool to callback.
            yield return m_PurchaseConfirmationDelegate.Invoke((result) => { callback(result); });
        }

        IEnumerator DelayedResult(bool result, float delay)
        {
            var product = GetProductMetadataById(m_PendingPurchaseId);

            yield return new WaitForSeconds(delay);

            if (result)
            {
                m_FakeReceipts.Add(m_PendingPurchaseId);
                if (OnPurchaseSucceeded != null)
                {
                    // Success carries an empty receipt and isStartupCheck false, so listeners
                    // treat it as a fresh purchase.
                    var receipt = new StoreReceipt(string.Empty);
                    OnPurchaseSucceeded(product, receipt, false);
                }
            }
            else
            {
                if (OnPurchaseFailed != null)
                {
                    OnPurchaseFailed(product, "Intentional fail");
                }
            }

            // Cleared after either outcome so that no id stays pending.
            m_PendingPurchaseId = string.Empty;
        }

		public void RestorePurchases(Action<bool> callback)
		{
            // Reports success at once without restoring anything.
            callback(true);
		}

		public void Purchase(string productId)
		{
            var product = GetProductMetadataById(productId);

            // Unknown ids are ignored silently: no pending id is set and neither event is raised.
            if (product != null)
            {
                m_PendingPurchaseId = productId;

                Singleton<CoroutineExecutor>.Instance.StartRoutine(_PurchaseConfirmationRoutine((result)=> 
                                                                                           {
                    // Starts the half-second result routine from inside the confirmation callback,
                    // so the delay begins only after confirmation.
                    Singleton<CoroutineExecutor>.Instance.StartRoutine(DelayedResult(result, 0.5f));
                                                                                               }));
            }
		}
    }
}
