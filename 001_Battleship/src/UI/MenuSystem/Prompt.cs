/*
 * Asks a yes-or-no question through two optional buttons wired in Awake. Each button closes the
 * prompt first and then calls its assigned callback, or logs a warning when the callback is null.
 */
using System;
using FENLEREN.Debugging;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class Prompt : Popup<Prompt>
	{
		public Action onYesCallback		= null;
		public Action onNoCallback		= null;

		[SerializeField]
		private Button m_YesButton			= null;
		[SerializeField]
		private Button m_NoButton			= null;

		protected override void Awake()
		{
			base.Awake();
			// Either button may be left unassigned; only assigned ones get a listener.
			if( m_YesButton != null )
			{
				m_YesButton.onClick.AddListener(OnYesClicked);
			}

			if( m_NoButton != null )
			{
				m_NoButton.onClick.AddListener(OnNoClicked);
			}
		}

		private void OnYesClicked()
		{
			// Closing happens before the callback runs, so a callback that opens a new prompt does
			// so after this one has closed.
			Close(MenuAnimator.EAnimation.NoOverride);
			if (onYesCallback != null)
			{
				onYesCallback();
			}
			else
			{
				M.LogWarning("UI.Prompt", "No callback assigned! Make sure you set the callback correctly.");
			}
		}

		private void OnNoClicked()
		{
			Close(MenuAnimator.EAnimation.NoOverride);
			if (onNoCallback != null)
			{
				onNoCallback();
			}
			else
			{
				M.LogWarning("UI.Prompt", "No callback assigned! Make sure you set the callback correctly.");
			}
		}
	}
}
