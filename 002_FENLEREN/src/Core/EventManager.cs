/*
 * Routes named events from senders to listeners through one scene-wide component. Awake stores the
 * component as the static instance and creates the name-to-event dictionary, RegisterListener adds
 * a callback under a name, SendEvent invokes every callback under that name with one object
 * argument, and OnDestroy clears the instance. Enum overloads turn the value into a string with
 * ToString, so an enum value and the matching string reach the same event. While no component is
 * live, Instance hands back a do-nothing manager, so callers need no null check.
 */
namespace FENLEREN.Core
{
	using UnityEngine;
	using UnityEngine.Events;
	using System.Collections.Generic;

	public class EventManager : MonoBehaviour, IEventManager
	{
		private static NullEventManager m_NullEventManager = new NullEventManager();
		private Dictionary<string, Event> m_EventDictionary;
		private static EventManager m_EventManagerInstance;

		public static IEventManager Instance
		{
			get
			{
				if( m_EventManagerInstance == null )
				{
					FENLEREN.Debugging.M.Log("EventManager", "already shutdown or doesn't exist. No worries if this " +
						"happens during OnDestroy while the app terminates. NullEventManager gets returned. If this " +
						"happens during startup the EventManager is missing on the main scene!");

					return m_NullEventManager;
				}

				return m_EventManagerInstance;
			}
		}

		private void Awake()
		{
			m_EventManagerInstance = this;
			m_EventDictionary = new Dictionary<string, Event>();
		}

		private void OnDestroy()
		{
			m_EventManagerInstance = null;
		}

		public void RegisterListener(System.Enum eventName, UnityAction<object> listener)
		{
			RegisterListener( eventName.ToString(), listener );
		}

		public void RegisterListener( string eventName, UnityAction<object> listener )
		{
			Event thisEvent = null;

			// A name registered for the first time gets its own event, and later calls with the
			// same name add to that one event.
			if (m_EventDictionary.TryGetValue(eventName, out thisEvent))
			{
				thisEvent.AddListener (listener);
			} 
			else
			{
				thisEvent = new Event();
				thisEvent.AddListener (listener);
				m_EventDictionary.Add(eventName, thisEvent);
			}
		}

		/// <summary>
		/// Don't remove the listener while the app is shutdown!
		/// </summary>
		public void UnregisterListener( string eventName, UnityAction<object> listener )
		{
			// Once OnDestroy has cleared the instance, the call returns without touching the
			// dictionary.
			if( m_EventManagerInstance == null )
			{
				return;
			}

			Event thisEvent = null;

			if (m_EventDictionary.TryGetValue(eventName, out thisEvent))
			{
				thisEvent.RemoveListener (listener);
			}
		}

		public void UnregisterListener( System.Enum eventName, UnityAction<object> listener )
		{
			UnregisterListener( eventName.ToString(), listener );
		}

		public void SendEvent(string eventName, object eventArg = null)
		{
			Event thisEvent = null;

			// A name that has no event gets a log call instead of an invocation.
			if (m_EventDictionary.TryGetValue(eventName, out thisEvent))
			{
				thisEvent.Invoke(eventArg);
			}
			else
			{
				FENLEREN.Debugging.M.Log("EventManager", "SendEvent '"+ eventName +"' has no receiver!");
			}
		}
			
		public void LogActiveEventListeners()
		{
		}


		public class Event : UnityEvent<object> { }
	}
}
