// Stands in for Unity IAP's UnityEngine.Purchasing.PurchaseProcessingResult.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }
}
