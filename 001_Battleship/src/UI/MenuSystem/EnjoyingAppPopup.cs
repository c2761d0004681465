/*
 * Asks whether the player enjoys the app with Yes and No buttons whose labels are translated in
 * Awake. Each button closes the popup first and then calls its assigned callback, or logs a
 * warning when none is set.
 */
using System;
using FENLEREN.Debugging;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class EnjoyingAppPopup : Popup<EnjoyingAppPopup>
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
			if( m_YesButton != null )
			{
				m_YesButton.onClick.AddListener(OnYesClicked);
				// The label comes from the button's TextMeshProUGUI child, so the button needs
				// one.
				m_YesButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Utils.GetTranslation("PopUp/Button/Yes");
			}

			if( m_NoButton != null )
			{
				m_NoButton.onClick.AddListener(OnNoClicked);
				m_NoButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Utils.GetTranslation("PopUp/Button/No");
			}
		}

		private void OnYesClicked()
		{
			// Closing happens before the callback, so a callback that opens another popup does so
			// after this one closes.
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

		/// <summary>
		/// Overridden with an empty body so the base back-press handling is not run.
		/// </summary>
		public override void OnBackPressed()
		{
		}
	}
}
