// Stands in for Unity IAP's store: priced products with no receipt; every purchase is unpaid.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    internal class LocalStoreController : IStoreController, IExtensionProvider
    {
        private IStoreListener m_Listener;

        internal LocalStoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_Listener = listener;
            Product[] all = new Product[definitions.Count];
            for (int i = 0; i < all.Length; i++)
            {
                // Prices step by one from 0.99 in the order the products were added.
                decimal price = 0.99m + i;
                string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
                // The title is the product id and the description is empty, unlike a real store,
                // which gives its listing's texts.
                all[i] = new Product(definitions[i], new ProductMetadata(priceString, definitions[i].id, string.Empty, "USD", price));
            }
            products = new ProductCollection(all);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = _Find(productId);
            if (product == null)
            {
                m_Listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), null), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            // No payment can be made here.
            m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        internal void _MarkPurchased(string productId)
        {
            Product product = _Find(productId);
            if (product != null)
            {
                product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"test_" + productId + "\",\"Payload\":\"\"}";
                UnityPurchasing.s_IssuedReceipts[product.receipt] = productId;
            }
        }

        private Product _Find(string productId)
        {
            foreach (Product p in products.all)
            {
                if (p.definition.id == productId)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
