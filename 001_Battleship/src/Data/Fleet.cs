/*
 * Fleet is a Unity component whose Start and Update do nothing, and QueuedAction pairs a
 * GameAction with chained and notifySelf flags that the shown code only stores.
 */
using UnityEngine;
using Battleship.Data.Action;
using Battleship.Data.Descriptor;
using Battleship.UI;
using FENLEREN.Debugging;


namespace Battleship.Data
{
	public class Fleet : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{

		}
	}

	public struct QueuedAction
	{
		public GameAction action;
		public bool chained;
		public bool notifySelf;

		public QueuedAction(GameAction action, bool chained, bool notifySelf)
		{
			this.action = action;
			this.chained = chained;
			this.notifySelf = notifySelf;
		}
	}
}
