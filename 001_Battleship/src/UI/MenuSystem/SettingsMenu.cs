/*
 * Settings screen that loads the stored music and sound toggles and volumes into its controls, and
 * writes them back to the user's game settings when a toggle changes, on Hide and when disabled.
 * Disabling also logs an analytics event for a toggle that was on at first setup and is now off.
 * It also offers purchase restore, the consent review popup and URL opening.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Battleship.Audio;
using FENLEREN.Analytics;
using FENLEREN.Purchasing;

namespace Battleship.UI.MenuSystem
{
	public class SettingsMenu : Menu<SettingsMenu>
	{
        [SerializeField]
        private Image m_Background;

		[SerializeField]
		private TextMeshProUGUI m_RevisionNumberLabel;
		[SerializeField]
		private GameObject m_SteamElements;
		[SerializeField]
		private GameObject m_MobileElements;
		[SerializeField]
		private Button m_RestorePurchasesButton;
        [SerializeField]
        private Toggle m_MusicToggle;
        [SerializeField]
        private Toggle m_SfxToggle;
		
		[SerializeField]
		private Slider m_MusicVolumeSlider;
		[SerializeField]
		private Slider m_SfxVolumeSlider;

		private bool init = false;
        private bool m_MusicOriginal;
        private bool m_SfxOriginal;

		public static void Show()
		{
            Open(null);
		}

		protected override void Setup()
		{
			// Open calls Setup on every show, so this guard stops the listeners from being added
			// twice and keeps the original toggle values from the first show.
			if (init)
				return;

			init = true;

			m_RevisionNumberLabel.text = string.Empty;
			m_RestorePurchasesButton.gameObject.SetActive(false);

			// Init with stored values
            m_MusicToggle.IsOn = AppController.Instance.User.gameSettings.music;
            m_SfxToggle.IsOn = AppController.Instance.User.gameSettings.sfx;
			m_MusicVolumeSlider.value = AppController.Instance.User.gameSettings.musicVolume;
			m_SfxVolumeSlider.value = AppController.Instance.User.gameSettings.sfxVolume;

			// Save here the initial values
            m_MusicOriginal = m_MusicToggle.IsOn;
            m_SfxOriginal = m_SfxToggle.IsOn;

			// Only the toggles save on change; slider values are saved when a toggle fires, on
			// Hide or on disable.
			m_MusicToggle.OnValueChanged.AddListener((value) => _SaveInfo());
			m_SfxToggle.OnValueChanged.AddListener((value) => _SaveInfo());

			m_SteamElements.SetActive(false);
			m_MobileElements.SetActive(true);
		}

		public static void Hide()
		{
			// Instance is used before Close's null check, so Hide expects the menu to exist.
			Instance._SaveInfo();
			Close();
		}

		public void OnVolumeChanged(float value)
		{
			// The value argument is ignored and both sliders are read, so one handler serves both
			// sliders.
			AudioSystem.Instance.SetMusicVolume(m_MusicVolumeSlider.value);
			AudioSystem.Instance.SetSFXVolume(m_SfxVolumeSlider.value);
		}

		private void OnDisable()
		{
            if (!m_MusicToggle.IsOn && m_MusicOriginal)
            {
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("MusicDisabled"));
            }

            if (!m_SfxToggle.IsOn && m_SfxOriginal)
            {
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("SoundEffectsDisabled"));
            }

            _SaveInfo();
		}

		private void _SaveInfo()
		{
			if (AppController.Instance != null)
			{
				float x = m_MusicVolumeSlider.value;
				float y = m_SfxVolumeSlider.value;
				AppController.Instance.User.SetGameSettings(new Data.Settings(m_MusicToggle.IsOn, m_SfxToggle.IsOn, x, y));
			}
		}

		public void OpenURL(string url)
		{
			Application.OpenURL(url);
		}

		public void RestorePurchases()
		{
			IAPController.Instance.RestorePurchases((result) => 
			{
				// result chooses between the restore text and a store error text; the popup's
				// button closes the popup.
				InfoPopup popup = InfoPopup.ShowPopup(string.Empty, result ? Utils.GetTranslation("PopUp/Text/RestorePurchase") : Utils.GetTranslation("PopUp/Text/StoreError9"), () =>
				{
					Menu<InfoPopup>.Close();
				});
			});
		}

        public void OnReviewConsentButtonClicked()
        {
            FENLEREN.GDPR.GDPRPopupController.Instance.StartProcedure(true);
        }

        public override void OnBackPressed()
        {
            // Back is ignored while the consent popup is open.
            if (FENLEREN.GDPR.GDPRPopupController.Instance.IsShowingPopup)
                return;

            base.OnBackPressed();
        }
	}
}
