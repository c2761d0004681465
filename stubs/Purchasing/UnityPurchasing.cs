// Stands in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing: starts the store.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static LocalStoreController s_Controller;
        private static string s_ControllerDevice;
        // The store account of each device (its persistentDataPath): what a test marked as bought there.
        private static Dictionary<string, List<string>> s_TestPurchases = new Dictionary<string, List<string>>();
        // The receipts this store issued (receipt, product id), the only ones its receipt check verifies.
        internal static Dictionary<string, string> s_IssuedReceipts = new Dictionary<string, string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            s_Controller = new LocalStoreController(listener, builder.m_Products);
            s_ControllerDevice = Application.persistentDataPath;
            foreach (string productId in _Purchases())
            {
                s_Controller._MarkPurchased(productId);
            }
            listener.OnInitialized(s_Controller, s_Controller);
        }

        /// <summary>
        /// For tests only: gives the product a receipt, as the store would after a paid purchase,
        /// on this device's store account: in its running store and in every store started later
        /// on this device (persistentDataPath) in this process. The game never calls it. The game
        /// checks receipts when its store starts, so call it before then to see the product owned.
        /// </summary>
        public static void TestMarkPurchased(string productId)
        {
            _Purchases().Add(productId);
            if (s_Controller != null && s_ControllerDevice == Application.persistentDataPath)
            {
                s_Controller._MarkPurchased(productId);
            }
        }

        private static List<string> _Purchases()
        {
            List<string> purchases;
            if (!s_TestPurchases.TryGetValue(Application.persistentDataPath ?? string.Empty, out purchases))
            {
                purchases = new List<string>();
                s_TestPurchases[Application.persistentDataPath ?? string.Empty] = purchases;
            }
            return purchases;
        }
    }
}
