namespace FENLEREN.Debugging
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Reports each press of the pointer (mouse or first touch) with its screen position.
	/// </summary>
	public class DebugUIEventTracker
	{
		public event Action<string> OnUIEvent;

		public void Update()
		{
			if (Input.GetMouseButtonDown(0) && OnUIEvent != null)
			{
				OnUIEvent("Pointer down at " + Input.mousePosition);
			}
		}
	}
}
