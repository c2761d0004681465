// Stands in for Unity IAP's UnityEngine.Purchasing.Security.CrossPlatformValidator: refuses every receipt.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("Receipt cannot be verified: no store key is held.");
        }
    }
}
