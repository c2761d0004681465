/*
 * Stands in for the event manager when none exists: every method takes the same arguments as the
 * real one and does nothing, so registering, removing or sending through it is silently dropped.
 */
namespace FENLEREN.Core
{

	using UnityEngine.Events;

	public class NullEventManager : IEventManager
	{
		public void RegisterListener(System.Enum eventName, UnityAction<object> listener)
		{

		}

		public void RegisterListener(string eventName, UnityAction<object> listener)
		{

		}

		public void UnregisterListener(string eventName, UnityAction<object> listener)
		{

		}

		public void UnregisterListener(System.Enum eventName, UnityAction<object> listener)
		{

		}

		public void SendEvent(string eventName, object eventArg = null)
		{

		}


		public void LogActiveEventListeners()
		{

		}
	}
}
