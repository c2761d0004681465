// The outside service of this handler, Amazon Mobile Analytics (signed in through Amazon
// Cognito), is not part of this build: the handler hands every event it gets on to the log
// (M.Log) instead of sending it.
namespace FENLEREN.Analytics
{
	using System.Collections.Generic;
	using FENLEREN.Debugging;

	public class AmazonAnalyticsHandler : Singleton<AmazonAnalyticsHandler>, IAnalyticsHandler
	{
		public void Init(Dictionary<string, string> options)
		{
			M.Log("Analytics.Amazon", "Init");
		}

		public void LogEvent(AnalyticsEvent analyticsEvent)
		{
			M.Log("Analytics.Amazon", analyticsEvent.ToString());
		}
	}
}
