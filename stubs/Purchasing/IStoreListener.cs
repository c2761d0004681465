// Stands in for Unity IAP's UnityEngine.Purchasing.IStoreListener: the store's callbacks.
namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }
}
