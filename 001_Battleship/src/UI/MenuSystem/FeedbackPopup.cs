/*
 * Offers a set of feedback buttons found under a container; pressing one reports its analytics key
 * through OnFeedbackButtonPressed and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class FeedbackPopup : Popup<FeedbackPopup>
	{
	    /// <summary>
	    /// Keys are matched to buttons by position: the button at index i, in hierarchy order,
	    /// reports analyticsKeys[i].
	    /// </summary>
	    private string[] analyticsKeys = new string[6] { "Stability", "Length", "Connectivity", "Rewards and progression", "Customization", "I don't know..." };

		public FeedbackButtonPressedCallback OnFeedbackButtonPressed;
		[SerializeField] private Transform m_FeedbackButtonContainer = null;

		public delegate void FeedbackButtonPressedCallback(string key);

		protected override void Awake()
		{
			base.Awake();

			Button[] buttons = m_FeedbackButtonContainer.GetComponentsInChildren<Button>();

			if (buttons != null)
			{
				for (int i = 0; i < buttons.Length; i++)
				{
					string key = analyticsKeys[i];

					// Example: the first button, index 0, reports "Stability" and shows the
					// translation of "Rate App/Button/Feedback1".
					string feedbackKey = string.Format("Rate App/Button/Feedback{0}", (i + 1).ToString());
					buttons[i].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Utils.GetTranslation(feedbackKey);
					// key is declared inside the loop, so each lambda captures its own key rather
					// than the last one.
					buttons[i].onClick.AddListener(() => { _OnFeedbackButtonPressed(key); });
				}
			}
		}

		private void _OnFeedbackButtonPressed(string key)
		{
			if (OnFeedbackButtonPressed != null)
			{
				OnFeedbackButtonPressed(key);
			}
			Hide(MenuAnimator.EAnimation.NoOverride);
		}

		/// <summary>
		/// Empty override, so back presses do not run the base handling.
		/// </summary>
		public override void OnBackPressed()
		{
		}

	}
}
