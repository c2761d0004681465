/*
 * Records timestamped events in a list and appends each as one line to a per-run track file,
 * echoing it through M.Log. Init logs the start event and subscribes LogEvent to the UI tracker,
 * so it must run before Update, which polls that tracker.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace FENLEREN.Debugging
{
	public struct TrackedEvent
	{
		public DateTime 	time;
		public string		eventName;

		public TrackedEvent(DateTime time, string eventName)
		{
			this.time = time;
			this.eventName = eventName;
		}
	}

	public class TrackingSystem
	{
		private List<TrackedEvent>	m_TrackedEvents = new List<TrackedEvent>();
		private DebugUIEventTracker m_UIEventTracker;
		private string				m_Filename = string.Empty;

		public TrackingSystem()
		{
			// Local time to the second, so two instances made in the same second get the same file
			// name and share the file.
			m_Filename = "TrackFile_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + UnityEngine.Application.productName + ".txt";
		}

		public void Init()
		{
			LogEvent("Application started");
			m_UIEventTracker = new DebugUIEventTracker();
			m_UIEventTracker.OnUIEvent += LogEvent;
		}

		public void Update()
		{
			m_UIEventTracker.Update();
		}

		public void LogEvent(string eventName)
		{
			// Events are stamped in UTC although the file name uses local time.
			DateTime time = DateTime.UtcNow;
			LogEvent(new TrackedEvent(time, eventName));
		}

		private void LogEvent(TrackedEvent trackedEvent)
		{
			m_TrackedEvents.Add(trackedEvent);

			// Build string and append
			string timeString = "[" + trackedEvent.time + "] ";
			StringBuilder log = new StringBuilder(timeString);
			log.Append(trackedEvent.eventName);
			log.Append(Environment.NewLine);
			Utils.AppendToFile(DebugSystem.SessionId, m_Filename, log.ToString(), EDebugFileTypes.TrackFile);
			M.Log("TrackingSystem", log.ToString());
		}
	}
}
