// Stands in for Unity IAP's UnityEngine.Purchasing.IStoreController: products and purchasing.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }
}
