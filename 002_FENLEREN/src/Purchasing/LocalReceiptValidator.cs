/*
 * Validates a receipt on the device with Unity IAP's CrossPlatformValidator, using the Google Play
 * and Apple tangle data and the app identifier. It succeeds only when one of the decoded purchase
 * receipts carries the requested product ID, and it reports that result through both the callback
 * and the return value.
 */
using System;
using FENLEREN.Debugging;
using UnityEngine;
using UnityEngine.Purchasing.Security;

namespace FENLEREN.Purchasing
{
    public class LocalReceiptValidator : IReceiptValidator
    {
        public bool Validate(ProductMetadata product, string receipt, bool defaultReturnValue, Action<bool> callback)
        {
            var val = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            try
            {
                // Validate throws IAPSecurityException for a receipt that fails verification; the
                // catch below reports that case as false.
                var result = val.Validate(receipt.ToString());
                foreach (IPurchaseReceipt prod in result)
                {
                    // A receipt that is valid but belongs to a different product still counts as a
                    // failure.
                    if (prod.productID == product.product_id)
                    {
                        callback.Invoke(true);
                        return true;
                    }
                }

                callback.Invoke(false);
                return false;
            }
            catch (IAPSecurityException)
            {
                // purchase is unverified
                callback.Invoke(false);
                return false;
            }
        }
    }
}
