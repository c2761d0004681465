/*
 * Sits between the game and an injected purchase handler and optional consumable handler,
 * re-raising their results as its own events. Init must run before anything else. It subscribes to
 * the purchase handler, loads every product asset under the IAPs resources folder, and initializes
 * the purchase handler with them, then the consumable handler. A successful purchase flows from
 * the handler's event into PurchaseSucceeded, which credits consumables, notifies listeners and
 * logs analytics. Consumable counts come from a cached list that is replaced whenever the
 * consumable handler reports an update.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Analytics;
using FENLEREN.Debugging;
using FENLEREN.Utils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Purchasing;

namespace FENLEREN.Purchasing
{
	public class IAPController : Singleton<IAPController>
	{
		IConsumableHandler m_ConsumableHandler;
		IPurchaseHandler m_PurchaseHandler;
		/// <summary>
		/// Held only to be passed to the purchase handler's Init from LoadPurchases, so it must be
		/// set before that call.
		/// </summary>
		IReceiptValidator[] m_ReceiptValidators;
		/// <summary>
		/// Starts empty and is replaced wholesale by OnConsumablesLoaded; GetNumConsumables and the
		/// consumable branch of IsOwned read only this copy.
		/// </summary>
		ConsumableList m_CachedConsumableList = new ConsumableList();
		List<ProductMetadata> m_ProductMetadata = new List<ProductMetadata>();

		public event Action OnProductsUpdated;
		public event Action OnConsumablesUpdated;
		public event Action<ProductMetadata, string> OnPurchaseFailed;
		public event Action<ProductMetadata, bool> OnPurchaseSucceeded;
		public event Action<ProductMetadata, StoreReceipt> OnPurchaseSucceededWithReceipt;

		public void Init(IPurchaseHandler purchaseHandler, IConsumableHandler consumableHandler, params IReceiptValidator[] receiptValidators)
		{
			M.Log("IAP.IAPController", "Init");

			m_PurchaseHandler = purchaseHandler;
            m_ReceiptValidators = receiptValidators;

			// Subscribe to purchase handler events
			m_PurchaseHandler.OnPurchaseSucceeded += PurchaseSucceeded;
			m_PurchaseHandler.OnPurchaseFailed += PurchaseFailed;
			// These subscriptions come before LoadPurchases calls the handler's Init, because a
			// handler may raise OnInitialized during Init, as the fake handler does.
			m_PurchaseHandler.OnInitialized += OnHandlerInitialized;

			// Set our consumable handler
			m_ConsumableHandler = consumableHandler;
			
            // Load purchases from resources
            LoadPurchases();

			// Init consumables if we have a handler
			if (m_ConsumableHandler != null)
			{
				// Subscribed before Init so that an update raised during Init still reaches the
				// cache.
				m_ConsumableHandler.OnConsumablesUpdated += OnConsumablesLoaded;
				m_ConsumableHandler.Init();
			}
			else
			{
				M.Log("IAP.IAPController", "No ConsumableHandler set");
			}
		}

		void OnHandlerInitialized()
		{
			if (OnProductsUpdated != null)
			{
				OnProductsUpdated();
			}
		}

		public void ForceConsumableReload()
		{
			if (m_ConsumableHandler != null)
			{
				m_ConsumableHandler.LoadConsumables();
			}
		}

		public bool IsHandlerInitialized()
		{
			return m_PurchaseHandler.IsInitialized();
		}
		 
		public void RestorePurchases(Action<bool> callback)
		{
			M.Log("IAP.IAPController", "RestorePurchases");
			m_PurchaseHandler.RestorePurchases(callback);
		}

        private void LoadPurchases()
        {
            M.Log("IAP.IAPController", "LoadPurchases");

			// LoadAll brings the assets into memory; FindObjectsOfTypeAll then returns every
			// loaded ProductMetadata, including any loaded from elsewhere.
			Resources.LoadAll<ProductMetadata>("IAPs");

			var products = Resources.FindObjectsOfTypeAll<ProductMetadata>();

			for (int i = 0; i < products.Length; i++)
			{
				M.Log("IAP.IAPController", "querying product " + products[i].product_id + ", hasReceipt: " + products[i].hasReceipt);
				m_ProductMetadata.Add(products[i]);
			}

			m_PurchaseHandler.Init(m_ReceiptValidators, m_ProductMetadata.ToArray());
        }

        /// <summary>
        /// Returns the live list, so changes made by callers also affect lookups here.
        /// </summary>
        public List<ProductMetadata> GetProductMetadata()
        {
            return m_ProductMetadata;
        }

		/// <summary>
		/// Runs on the handler's success event. Consumables with a non-empty consumable_type go to
		/// the consumable handler first. Listeners then get OnPurchaseSucceeded, the receipt event
		/// only if a receipt exists, and OnProductsUpdated. Analytics is sent only when
		/// isStartupCheck is false, so purchases reported during a startup check are not logged as
		/// new sales.
		/// </summary>
		void PurchaseSucceeded(ProductMetadata product, StoreReceipt receipt, bool isStartupCheck)
		{
            // Add consumables
            if (product.GetProductType() == ProductType.Consumable && product.consumable_type != String.Empty)
        	{
				if (m_ConsumableHandler != null)
				{
					m_ConsumableHandler.PurchaseCompleted(product, receipt);
				}
				else
				{
					M.LogWarning("IAP.IAPController", "No ConsumableHandler set!");
				}
			}

			if (OnPurchaseSucceeded != null)
			{
				M.Log("IAP.IAPController", "invoking OnPurchaseSucceeded");
				OnPurchaseSucceeded(product, isStartupCheck);
			}
            else
            {
				M.Log("IAP.IAPController", "PurchaseSucceeded: no event listeners");
            }

			if (OnPurchaseSucceededWithReceipt != null)
			{
				if (receipt != null)
				{
					OnPurchaseSucceededWithReceipt(product, receipt);
				}
			}

			if (OnProductsUpdated != null)
			{
				OnProductsUpdated();
			}

			if (!isStartupCheck)
			{
				// The event takes the transaction id and store name from the receipt, and the
				// price, currency and price string back through the handler.
				M.Log("IAP.IAPController", "Sending AnalyticsPurchase events for " + product.GetProductID());

                //FENLEREN.Analytics
				AnalyticsSystem.Instance.LogEvent(new AnalyticsPurchaseEvent(product.GetAmount(), (float)GetLocalizedPrice(product), product.GetProductID(), receipt.GetTransactionId(),
				                                 GetIsoCurrencyCode(product), receipt.GetStoreName(), GetLocalizedPriceString(product)));

			}
		}

		void PurchaseFailed(ProductMetadata product, string reason)
		{
			// Reads product.product_id, so the handler must pass a non-null product.
			M.LogWarningF("IAP.IAPController", "Purchase '{0}' failed. Reason: '{1}'", product.product_id, reason);

			if (OnPurchaseFailed != null)
			{
				OnPurchaseFailed(product, reason);
			}
		}

		void OnConsumablesLoaded(ConsumableList list)
		{
			m_CachedConsumableList = list;

			// OnProductsUpdated fires before OnConsumablesUpdated, and both run after the cache is
			// replaced.
			if (OnProductsUpdated != null)
			{
				OnProductsUpdated();
			}

			if (OnConsumablesUpdated != null)
			{
				OnConsumablesUpdated();
			}
		}

		public void Purchase(string productId)
		{
			// Logged before the handler is asked, so an InitiatedPurchase is recorded even if the
			// purchase fails. The outcome arrives through the events, not a return value.
			AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("InitiatedPurchase").AddParameter("ContentType", productId));
			m_PurchaseHandler.Purchase(productId);
		}

		/// <summary>
		/// Scans linearly by product_id; the first match wins, and null is returned when there is
		/// none.
		/// </summary>
		public ProductMetadata GetProductMetadata(string product_id)
		{
			for (int i = 0; i < m_ProductMetadata.Count; i++)
			{
				if (m_ProductMetadata[i].product_id == product_id)
				{
					return m_ProductMetadata[i];
				}
			}

			return null;
		}

		public bool IsOwned(string product_id, bool verifyReceipt)
		{
            ProductMetadata metadata = GetProductMetadata(product_id);
			if (metadata != null)
			{
				return IsOwned(metadata, verifyReceipt);
			}

            // Unknown ids log a warning and count as not owned.
            M.LogWarningF("IAP.IAPController", "isOwned: product '{0}' not found", product_id);
			return false;
		}

		public bool IsOwned(ProductMetadata metadata, bool verifyReceipt = false)
		{
			// A consumable counts as owned while its cached count is above zero, for example 3
			// left gives true and 0 gives false. Other product types ask the handler.
			if (metadata.GetProductType() == ProductType.Consumable)
			{
				// We don't really have the concept of 'owning' a consumable
				return GetNumConsumables(metadata.consumable_type) > 0;
			}

			return m_PurchaseHandler.IsOwned(metadata.product_id, verifyReceipt);
		}

		public string GetLocalizedPriceString(ProductMetadata metadata)
		{
			return m_PurchaseHandler.GetLocalizedPriceString(metadata.GetProductID());
		}

		public decimal GetLocalizedPrice(ProductMetadata metadata)
		{
			return m_PurchaseHandler.GetLocalizedPrice(metadata.GetProductID());
		}

		public string GetIsoCurrencyCode(ProductMetadata metadata)
		{
			return m_PurchaseHandler.GetIsoCurrencyCode(metadata.GetProductID());
		}

		public string GetLocalizedDescription(ProductMetadata metadata)
		{
			return m_PurchaseHandler.GetLocalizedDescription(metadata.GetProductID());
		}

		public string GetLocalizedTitle(ProductMetadata metadata)
		{
			return m_PurchaseHandler.GetLocalizedTitle(metadata.GetProductID());
		}

		public void UseConsumable(string consumableType, int amount, Action<bool> callback)
		{
			if (m_ConsumableHandler != null)
			{
				m_ConsumableHandler.UseConsumable(consumableType, amount, callback);
			}
			else
			{
				M.LogWarning("IAP.IAPController", "No ConsumableHandler set!");
			}
		}

		/// <summary>
		/// Reads only the cached list, so it lags until the consumable handler's next update;
		/// ForceConsumableReload asks the handler to load again.
		/// </summary>
		public int GetNumConsumables(string consumableType)
		{
			return m_CachedConsumableList.GetAmount(consumableType);
		}
	}
}
