namespace FENLEREN.Analytics
{
	using System.Collections.Generic;
	using FENLEREN.Debugging;

	/// <summary>
	/// Passes the app's events to every registered handler. Until Init registers them (only with the
	/// player's consent), and after Disable, events are dropped.
	/// </summary>
	public class AnalyticsSystem : Singleton<AnalyticsSystem>
	{
		private List<IAnalyticsHandler> m_Handlers = new List<IAnalyticsHandler>();

		/// <summary>
		/// Starts each handler with its own options (null where it takes none) and registers it.
		/// </summary>
		public void Init(Dictionary<IAnalyticsHandler, Dictionary<string, string>> handlers)
		{
			M.Log("Analytics", "Init with " + handlers.Count + " handlers");

			foreach (var handler in handlers)
			{
				handler.Key.Init(handler.Value);
				m_Handlers.Add(handler.Key);
			}
		}

		public void Disable()
		{
			M.Log("Analytics", "Disabled");
			m_Handlers.Clear();
		}

		public void LogEvent(AnalyticsEvent analyticsEvent)
		{
			for (int i = 0; i < m_Handlers.Count; i++)
			{
				m_Handlers[i].LogEvent(analyticsEvent);
			}
		}
	}
}
