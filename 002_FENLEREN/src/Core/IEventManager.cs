namespace FENLEREN.Core
{
	using UnityEngine.Events;

	/// <summary>
	/// The event bus as EventManager runs it and NullEventManager stands in for it.
	/// </summary>
	public interface IEventManager
	{
		void RegisterListener(System.Enum eventName, UnityAction<object> listener);

		void RegisterListener(string eventName, UnityAction<object> listener);

		void UnregisterListener(string eventName, UnityAction<object> listener);

		void UnregisterListener(System.Enum eventName, UnityAction<object> listener);

		void SendEvent(string eventName, object eventArg = null);

		void LogActiveEventListeners();
	}
}
