namespace FENLEREN.Debugging
{
	using System;

	/// <summary>
	/// Lives for the whole run: names the session whose debug files are written, and keeps the
	/// tracking of events and UI input.
	/// </summary>
	public class DebugSystem : Singleton<DebugSystem>
	{
		/// <summary>
		/// Local start time of the run, e.g. "20261214062421"; names the folder of its debug files.
		/// </summary>
		public static string SessionId { get; private set; } = DateTime.Now.ToString("yyyyMMddHHmmss");

		/// <summary>
		/// Listeners add their own files to the session before a bug report is sent.
		/// </summary>
		public static event Action OnPreSendBugReport;

		public TrackingSystem Tracking { get; private set; }

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);

			Tracking = new TrackingSystem();
			Tracking.Init();
		}

		private void Update()
		{
			Tracking.Update();
		}
	}
}
