// Stands in for a receipt that Unity IAP's CrossPlatformValidator verified: one the store stand-in issued.
namespace UnityEngine.Purchasing.Security
{
    internal class IssuedReceipt : IPurchaseReceipt
    {
        internal IssuedReceipt(string productId)
        {
            productID = productId;
        }

        public string productID { get; private set; }
    }
}
