// Stands in for Unity IAP's UnityEngine.Purchasing.PurchaseFailureReason.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined,
    }
}
