/*
 * Wraps the JSON receipt string from Unity IAP, parses its Store, TransactionID and Payload fields
 * with JsonUtility, and gives out the payload in a form that suits each store. For Google Play the
 * payload is itself JSON and is parsed a second time into the signed data and the signature; for
 * the Apple App Store it is returned as a raw string.
 */
using System;
using FENLEREN.Debugging;
using UnityEngine;

namespace FENLEREN.Purchasing
{
    public class StoreReceipt
    {
        /// <summary>
        /// The field names match the keys of the Google Play payload JSON, because JsonUtility maps
        /// fields by name.
        /// </summary>
        [Serializable]
        public struct SGooglePayload
        {
            public string json;
            public string signature;

            public bool IsNotEmpty()
            {
                return !string.IsNullOrEmpty(json) && !string.IsNullOrEmpty(signature);
            }
        }

        [Serializable]
        private struct SReceipt
        {
            public string Store;
            public string TransactionID;
            public string Payload;
        }

        private SReceipt m_Receipt;
        
        private string m_ReceiptJson = string.Empty;

        public StoreReceipt(string receipt)
        {
            m_ReceiptJson = receipt;
            
            // Only the exact empty string skips parsing; m_Receipt then keeps its default, so the
            // getters return null and the Google payload is empty.
            if (m_ReceiptJson != string.Empty)
            {
                m_Receipt = JsonUtility.FromJson<SReceipt>(m_ReceiptJson);
            }
        }

        public SGooglePayload GetGooglePayload()
        {
            // For any other store, or a missing Store field, the payload returned has IsNotEmpty
            // false.
            if (m_Receipt.Store == "GooglePlay")
            {
                return JsonUtility.FromJson<SGooglePayload>(m_Receipt.Payload);
            }

            return new SGooglePayload();
        }

        public string GetTransactionId()
        {
            return m_Receipt.TransactionID;
        }

        public string GetStoreName()
        {
            return m_Receipt.Store;
        }

        public string GetApplePayload()
        {
            if (m_Receipt.Store == "AppleAppStore")
            {
                return m_Receipt.Payload;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the original unparsed receipt, which callers hand on to validators.
        /// </summary>
        public override string ToString()
        {
            return m_ReceiptJson;
        }
    }
}
