// Stands in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing: starts the store.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static LocalStoreController s_Controller;
        private static List<string> s_TestPurchases = new List<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            s_Controller = new LocalStoreController(listener, builder.m_Products);
            foreach (string productId in s_TestPurchases)
            {
                s_Controller._MarkPurchased(productId);
            }
            listener.OnInitialized(s_Controller, s_Controller);
        }

        /// <summary>
        /// For tests only: gives the product a receipt, as the store would after a paid purchase,
        /// in the running store and in every store started later in this process. The game never
        /// calls it.
        /// </summary>
        public static void TestMarkPurchased(string productId)
        {
            s_TestPurchases.Add(productId);
            if (s_Controller != null)
            {
                s_Controller._MarkPurchased(productId);
            }
        }
    }
}
