namespace FENLEREN.Analytics
{
	using System.Collections.Generic;

	/// <summary>
	/// One analytics service that AnalyticsSystem passes the app's events to.
	/// </summary>
	public interface IAnalyticsHandler
	{
		void Init(Dictionary<string, string> options);

		void LogEvent(AnalyticsEvent analyticsEvent);
	}
}
