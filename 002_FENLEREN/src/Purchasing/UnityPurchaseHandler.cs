/*
 * Connects the game's product list to Unity IAP and passes every purchase and every owned receipt
 * through a chain of IReceiptValidator objects. Init registers the products; OnInitialized stores
 * the controller and re-checks the receipts of non-consumables; ProcessPurchase validates new
 * purchases. _ValidateReceipt sends a receipt to all validators. It reports success only after
 * each one has passed through its callback, and it reports failure on the first callback that
 * fails. The outcome is written into the ProductMetadata hasReceipt flag, which IsOwned reads. The
 * price and text lookups return empty values until the store is initialized.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FENLEREN.Debugging;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace FENLEREN.Purchasing
{
    public class UnityPurchaseHandler : IPurchaseHandler, IStoreListener
    {
        /// <summary>
        /// The bool is true when the success comes from the startup receipt check rather than from
        /// a new purchase.
        /// </summary>
        public event Action<ProductMetadata, StoreReceipt, bool> OnPurchaseSucceeded; 
        public event Action<ProductMetadata, string> OnPurchaseFailed;
        public event Action OnInitialized;

        private IStoreController m_StoreController;
        private IExtensionProvider m_ExtensionProvider;
        /// <summary>
        /// Each receipt is sent to every validator in this array, and it counts as valid only when
        /// all of them pass.
        /// </summary>
        private IReceiptValidator[] m_ReceiptValidators;
        /// <summary>
        /// Receipts whose validation is still running. An entry is removed on the first failure or
        /// once all validators pass, and later callbacks for a removed entry are ignored.
        /// </summary>
        private List<UnvalidatedPurchase> m_UnvalidatedPurchases = new List<UnvalidatedPurchase>(); 
        private ProductMetadata[] m_Products; 
        
        /// <summary>
        /// Must be called before the other members, which read m_Products and m_ReceiptValidators;
        /// Unity IAP answers later through OnInitialized or OnInitializeFailed.
        /// </summary>
        public void Init(IReceiptValidator[] receiptValidators, ProductMetadata[] products)
        {
            M.Log("IAP.UnityPurchaseHandler", "Init");

            m_ReceiptValidators = receiptValidators;
            m_Products = products;

            StandardPurchasingModule purchasingModule = StandardPurchasingModule.Instance();

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(purchasingModule);

            for (int i = 0; i < m_Products.Length; i++)
            {
                M.Log("IAP.UnityPurchaseHandler", "Adding product " + m_Products[i].GetProductID());
                builder.AddProduct(m_Products[i].GetProductID(), m_Products[i].GetProductType());
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            // Both fields are set together in OnInitialized, so until that callback every store
            // lookup returns null.
            return m_StoreController != null && m_ExtensionProvider != null;
        }

        private Product GetUnityProductById(string productId)
        {
            if (IsInitialized())
            {
                for (int i = 0; i < m_StoreController.products.all.Length; i++)
                {
                    if (m_StoreController.products.all[i].definition.id == productId)
                    {
                        return m_StoreController.products.all[i];
                    }
                }
            }

            return null;
        }
  
        private ProductMetadata GetProductMetadataById(string productId)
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

        /// <summary>
        /// Ownership comes from the cached hasReceipt flag. With verifyReceipt set, the product
        /// must also have a store receipt that passes the immediate part of validation.
        /// </summary>
        public bool IsOwned(string productId, bool verifyReceipt)
        {
            // productId must be one of the products passed to Init; otherwise product is null and
            // the hasReceipt read below throws NullReferenceException.
            var product = GetProductMetadataById(productId);

            bool receiptCheckResult = true;

            if (verifyReceipt)
            {
                string receipt = string.Empty;

                Product unityProduct = GetUnityProductById(productId);

                if (unityProduct != null)
                {
                    receipt = unityProduct.receipt;
                }

                // This passes true as the default and no callback, so a validator that cannot
                // decide at once counts as passing here, and only its later result updates
                // hasReceipt.
                receiptCheckResult = (!string.IsNullOrEmpty(receipt) && _ValidateReceipt(product, receipt, true, null));
            }

            // For example, hasReceipt true with verifyReceipt false returns true, while hasReceipt
            // false returns false whatever the receipt check gave.
            return product.hasReceipt ? receiptCheckResult : false;
        }

        public string GetLocalizedPriceString(string productId)
        {
            Product product = GetUnityProductById(productId);

            if (product != null)
            {
                return product.metadata.localizedPriceString;
            }

            return string.Empty;
        }

        public decimal GetLocalizedPrice(string productId)
        {
            Product product = GetUnityProductById(productId);

            if (product != null)
            {
                return product.metadata.localizedPrice;
            }

            return 0;
        }

        public string GetIsoCurrencyCode(string productId)
        {
            Product product = GetUnityProductById(productId);

            if (product != null)
            {
                return product.metadata.isoCurrencyCode;
            }

            return string.Empty;
        }

        public string GetLocalizedDescription(string productId)
        {
            Product product = GetUnityProductById(productId);

            if (product != null)
            {
                return product.metadata.localizedDescription;
            }

            return string.Empty;
        }

        public string GetLocalizedTitle(string productId)
        {
            Product product = GetUnityProductById(productId);

            if (product != null)
            {
                string localizedTitle = product.metadata.localizedTitle;
                // Removes every parenthesised part, matching non-greedily, so "Gold Pack (My
                // Game)" becomes "Gold Pack " with the trailing space kept.
                string cleanedTitle = Regex.Replace(localizedTitle, @"\((.*?)\)", string.Empty);
                return cleanedTitle;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reports false through the callback at once, without contacting the store.
        /// </summary>
        public void RestorePurchases(Action<bool> callback)
        {
            callback.Invoke(false);
        }

        public void Purchase(string productId)
        {
            if (IsInitialized())
            {
                // The outcome arrives later, through ProcessPurchase or
                // IStoreListener.OnPurchaseFailed.
                m_StoreController.InitiatePurchase(productId);
            }
            else
            {
                M.LogWarning("IAP.UnityPurchaseHandler", "Initiate purchase failed - Unity IAP not initialized");

                // This is null when productId was not passed to Init, and listeners receive it as
                // it is.
                ProductMetadata product = GetProductMetadataById(productId);
                
                if (OnPurchaseFailed != null)
                {
                    OnPurchaseFailed.Invoke(product, "Store not initialized");
                }
            }
        }
        
        // Called by Unity IAP once initialized
        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            M.Log("IAP.UnityPurchaseHandler", "store initialized!");

            m_StoreController = controller;
            m_ExtensionProvider = extensions;

            // Runs after the controller is stored, because _VerifyReceipts looks products up
            // through it.
            _VerifyReceipts(true);

            // Raised once the receipt checks have started, not when they finish; asynchronous
            // validators may still change hasReceipt afterwards.
            if (OnInitialized != null)
            {
                OnInitialized.Invoke();
            }
        }

        /// <summary>
        /// For each non-consumable, validates the receipt that Unity IAP holds and raises
        /// OnPurchaseSucceeded when all validators pass. A product without a receipt has hasReceipt
        /// cleared, and consumables are skipped.
        /// </summary>
        private void _VerifyReceipts(bool isStartupCheck)
        {
            for (int i = 0; i < m_Products.Length; i++)
            {
                var pm = m_Products[i];
                if (pm.product_type == ProductType.NonConsumable)
                {
                    string receipt = string.Empty;

                    var product = GetUnityProductById(pm.product_id);
                    if (product != null && product.hasReceipt)
                    {
                        receipt = product.receipt;
                    }
                    if (receipt != string.Empty)
                    {
                        // With the default true, the GameSparks validator passes at once while not
                        // authenticated, so an unchecked receipt keeps ownership.
                        _ValidateReceipt(pm, receipt, true, (bool result, string reason) => 
                        {
                            // _ValidateReceipt sets hasReceipt before calling back: true on
                            // success, so the event is raised, and false on failure, so nothing is
                            // raised.
                            if (pm.hasReceipt && OnPurchaseSucceeded != null)
                            {
                                OnPurchaseSucceeded.Invoke(pm, new StoreReceipt(receipt),  isStartupCheck);
                            }
                        });
                    }
                    else
                    {
                        pm.hasReceipt = false;
                    }
                }
            }
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            M.LogF("IAP.UnityPurchaseHandler", "store init failed with reason '{0}'", error);

            // With no store, no receipt can be checked, so every product is treated as not owned.
            for (int i = 0; i < m_Products.Length; i++)
            {
                m_Products[i].hasReceipt = false;
            }
        }
        
        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            M.LogF("IAP.UnityPurchaseHandler", "Purchase fail: '{0}', reason: '{1}'", product.definition.id, reason);

            // This is null for a product that was not passed to Init.
            var pm = GetProductMetadataById(product.definition.id);

            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed.Invoke(pm, reason.ToString());
            }
            else
            {
                M.LogWarning("IAP.UnityPurchaseHandler", "Purchase failed but no one listened!");
            }
        }
        
        /// <summary>
        /// Returns the AND of all the validators' immediate answers, while the callback reports the
        /// combined later outcome. Take two validators, A and B. If A calls back true, one pass is
        /// recorded and the method waits. If B then calls back true, the passes reach 2, equal to
        /// the array length, so hasReceipt becomes true and the callback gets (true, ""). If B
        /// calls back false instead, hasReceipt becomes false and the callback gets false with B's
        /// type name.
        /// </summary>
        private bool _ValidateReceipt(ProductMetadata product, string receipt, bool defaultReturnValue, Action<bool, string> callback)
        {
            UnvalidatedPurchase validation = new UnvalidatedPurchase(product, receipt);

            m_UnvalidatedPurchases.Add(validation);

            bool passedSynchronousValidations = true;

            // With an empty validator array the loop never runs, so the callback is never invoked,
            // hasReceipt stays unchanged and the method returns true.
            for (int i = 0; i < m_ReceiptValidators.Length; i++)
            {
                IReceiptValidator rv = m_ReceiptValidators[i];

                // &= does not short-circuit, so every validator is called even after one returns
                // false.
                passedSynchronousValidations &= rv.Validate(product, receipt, defaultReturnValue, (bool result) =>
                {
                    if (m_UnvalidatedPurchases.Contains(validation))
                    {
                        if (result)
                        {
                            // Each pass is recorded under the validator's type name.
                            validation.PassedValidation(rv.GetType().ToString());

                            if (validation.GetValidationsPassed().Length == m_ReceiptValidators.Length)
                            {
                                m_UnvalidatedPurchases.Remove(validation);
                                product.hasReceipt = true;

                                if (callback != null)
                                {
                                    callback.Invoke(true, string.Empty);
                                }
                            }
                        }
                        else
                        {
                            m_UnvalidatedPurchases.Remove(validation);
                            product.hasReceipt = false;

                            if (callback != null)
                            {
                                callback.Invoke(false, rv.GetType().ToString());
                            }
                        }
                    }
                });
            }

            return passedSynchronousValidations;
        }
        
        /// <summary>
        /// Returns Complete as soon as validation starts, before its result is known. Pending is
        /// returned only for an unknown product, or when no one listens to OnPurchaseSucceeded, and
        /// it leaves the purchase pending in Unity IAP.
        /// </summary>
        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs args)
        {
            var pm = GetProductMetadataById(args.purchasedProduct.definition.id);

            if (pm != null && OnPurchaseSucceeded != null)
            {
                var sr = new StoreReceipt(args.purchasedProduct.receipt);

                // With the default false, the GameSparks validator queues the check until
                // authentication instead of passing it.
                _ValidateReceipt(pm, sr.ToString(), false, (bool result, string reason) => 
                {
                    if (result)
                    {
                        OnPurchaseSucceeded.Invoke(pm, sr, false);
                    }
                    else
                    {
                        // The failing validator's name in reason is not passed on; listeners get a
                        // fixed reason text.
                        OnPurchaseFailed.Invoke(pm, "unknown");
                    }
                });

                return PurchaseProcessingResult.Complete;
            }

            return PurchaseProcessingResult.Pending;
        }
    }
}
