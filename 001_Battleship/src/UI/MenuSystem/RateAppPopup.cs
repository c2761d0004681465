/*
 * Shows a rate-the-app popup with a logo chosen by the current language and a rate button that
 * raises OnRatePressedCallback. Back presses run the base handling and then raise
 * OnPopupDismissed.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class RateAppPopup : Popup<RateAppPopup>
	{
		public RatePressedCallback OnRatePressedCallback;
        [SerializeField] private Image m_BSLogo             = null;
        [SerializeField]  private Button m_RateButton       = null;

		public delegate void RatePressedCallback();

		protected override void Awake()
		{
			base.Awake();
			m_RateButton.onClick.AddListener(_OnRatePressed);

			string currLangCode = LocalizationManager.CurrentLanguageCode;
			// Example: language code "en" loads "Textures/Splash/Logo/en_LOGO"; Resources.Load
			// returns null when no sprite exists at that path.
			string path = "Textures/Splash/Logo/" + currLangCode + "_LOGO";
			var texture = Resources.Load<Sprite>(path);
			m_BSLogo.sprite = texture;
			m_RateButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Utils.GetTranslation("Rate App/Button/Rate");
		}

		/// <summary>
		/// The popup is not hidden here; whatever handles OnRatePressedCallback decides what
		/// happens next.
		/// </summary>
		private void _OnRatePressed()
		{
			if (OnRatePressedCallback != null)
			{
				OnRatePressedCallback();
			}
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();

			// OnPopupDismissed is raised only after the base back-press handling has run.
			if (OnPopupDismissed != null)
			{
				OnPopupDismissed();
			}
		}
	}
}
