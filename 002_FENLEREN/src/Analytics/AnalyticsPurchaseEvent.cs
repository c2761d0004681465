/*
 * Builds a purchase analytics event from the details of a store purchase, all set in its
 * constructor.
 */
namespace FENLEREN.Analytics
{
	/// <summary>
	/// The "Purchase" event of a completed store purchase.
	/// </summary>
	public class AnalyticsPurchaseEvent : AnalyticsEvent
	{
		public AnalyticsPurchaseEvent(int amount, float price, string productId, string transactionId, string isoCurrency, string storeName, string localizedPrice)
			: base("Purchase")
		{
			AddParameter("Amount", amount);
			// Price is a float, and AddParameter has no float overload, so the value goes straight
			// into the parameter dictionary.
			m_Parameters["Price"] = price;
			AddParameter("ProductId", productId);
			AddParameter("TransactionId", transactionId);
			AddParameter("Currency", isoCurrency);
			AddParameter("Store", storeName);
			AddParameter("LocalizedPrice", localizedPrice);
		}
	}
}
