// Stands in for Unity IAP's UnityEngine.Purchasing.Security.CrossPlatformValidator: refuses every receipt but
// those the store stand-in issued for a test's purchase (UnityPurchasing.TestMarkPurchased), as a store's own
// signature verifies.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            string productId;
            if (unityIAPReceipt != null && UnityPurchasing.s_IssuedReceipts.TryGetValue(unityIAPReceipt, out productId))
            {
                return new IPurchaseReceipt[] { new IssuedReceipt(productId) };
            }
            throw new IAPSecurityException("Receipt cannot be verified: no store key is held.");
        }
    }
}
