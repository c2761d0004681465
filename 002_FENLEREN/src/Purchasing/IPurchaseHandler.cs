/*
 * A store takes the receipt validators and the product list through Init and signals readiness
 * with OnInitialized. Purchase returns nothing; its outcome comes back through the success or
 * failure event.
 */
using System;

namespace FENLEREN.Purchasing
{
    /// <summary>
    /// A store that IAPController buys through: the Unity IAP one or the fake one.
    /// </summary>
    public interface IPurchaseHandler
    {
        event Action<ProductMetadata, StoreReceipt, bool> OnPurchaseSucceeded;
        event Action<ProductMetadata, string> OnPurchaseFailed;
        event Action OnInitialized;

        void Init(IReceiptValidator[] receiptValidators, ProductMetadata[] products);

        bool IsInitialized();

        bool IsOwned(string productId, bool verifyReceipt);

        string GetLocalizedPriceString(string productId);

        decimal GetLocalizedPrice(string productId);

        string GetIsoCurrencyCode(string productId);

        string GetLocalizedDescription(string productId);

        string GetLocalizedTitle(string productId);

        /// <summary>
        /// The outcome of the restore comes back as the callback's bool.
        /// </summary>
        void RestorePurchases(Action<bool> callback);

        void Purchase(string productId);
    }
}
