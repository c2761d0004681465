// The outside service of this handler, Facebook App Events, is not part of this build: the
// handler hands every event it gets on to the log (M.Log) instead of sending it.
namespace FENLEREN.Analytics
{
	using System.Collections.Generic;
	using FENLEREN.Debugging;

	public class FacebookAnalyticsHandler : Singleton<FacebookAnalyticsHandler>, IAnalyticsHandler
	{
		public void Init(Dictionary<string, string> options)
		{
			M.Log("Analytics.Facebook", "Init");
		}

		public void LogEvent(AnalyticsEvent analyticsEvent)
		{
			M.Log("Analytics.Facebook", analyticsEvent.ToString());
		}
	}
}
