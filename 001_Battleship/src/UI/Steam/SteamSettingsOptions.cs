/*
 * Drives the display-mode, resolution and language dropdowns of a desktop settings screen. Display
 * and resolution picks are only staged in m_IsFullscreenChosen and m_ResolutionChosen. The apply
 * button shows while those differ from the last applied values, and OnApplyButtonPressed pushes
 * them to Screen. A language pick takes effect at once through the localization manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using FENLEREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.Steam
{
    public class SteamSettingsOptions : MonoBehaviour
    {
        [SerializeField]
        public TMP_Dropdown m_DisplayModeDropdown;
        [SerializeField]
        public TMP_Dropdown m_ResolutionDropdown;
        [SerializeField]
        public TMP_Dropdown m_LanguageDropdown;

        [SerializeField]
        public Button m_ApplySettingButton;

        /// <summary>
        /// Maps localization language names to the labels listed in the language dropdown.
        /// </summary>
        private Dictionary<string, string> m_Languages = new Dictionary<string, string>();
        private int m_CurrentlySelectedLanguageIndex;
        private List<string> m_I2Languages;

        /// <summary>
        /// Holds width and height only, so resolutions that differ in other Resolution fields count
        /// as the same size.
        /// </summary>
        [Serializable]
        public struct WidthHeightResolution
        {
            public int width;
            public int height;

            public WidthHeightResolution(int _width, int _height)
            {
                width = _width;
                height = _height;
            }

            public WidthHeightResolution(Resolution resolution)
            {
                width = resolution.width;
                height = resolution.height;
            }

            public bool Equals(WidthHeightResolution other)
            {
                return other.width == width && other.height == height;
            }
        }

        private List<WidthHeightResolution> m_Resolutions = new List<WidthHeightResolution>();
        private bool m_IsFullscreenChosen;
        private bool m_PrevFullscreen;
        private WidthHeightResolution m_ResolutionChosen;
        private WidthHeightResolution m_PrevResolution;

        public void OnEnable()
        {
        }

        /// <summary>
        /// Fills the label map from the localization language list using positions 0 and 2 to 5,
        /// skipping 1, so that list must hold at least six names. It then finds the dropdown index
        /// of the current language.
        /// </summary>
        private void SetupLanguageDropdown()
        {
            m_I2Languages = LocalizationManager.GetAllLanguages();
            m_Languages.Clear();
            m_Languages.Add(m_I2Languages[0], "English");
            m_Languages.Add(m_I2Languages[2], "Deutsch");
            m_Languages.Add(m_I2Languages[3], "Français");
            m_Languages.Add(m_I2Languages[4], "Italiano");
            m_Languages.Add(m_I2Languages[5], "Español");
            
            m_CurrentlySelectedLanguageIndex = GetCurrentlyUsedLanguageIndex(LocalizationManager.CurrentLanguage);

            RefreshLanguageDropdown();
        }

        /// <summary>
        /// Walks m_Languages counting entries and returns the position of the matching key, setting
        /// that key as the current language again. An unknown language gives 0, the first option.
        /// </summary>
        private int GetCurrentlyUsedLanguageIndex(string language)
        {
            var index = 0;
            foreach (var localeKeyPair in m_Languages)
            {
                if (localeKeyPair.Key == language)
                {
                    LocalizationManager.CurrentLanguage = localeKeyPair.Key;
                    return index;
                }
                index++;
            }

            return 0;
        }

        /// <summary>
        /// Convert.ToInt32 gives 1 for full screen and 0 for windowed, the same option order
        /// SetWindowedMode reads.
        /// </summary>
        public void SetupWindowedModeDropdown()
        {
            m_DisplayModeDropdown.value = Convert.ToInt32(Screen.fullScreen);
            m_DisplayModeDropdown.RefreshShownValue();
        }

        public void SetWindowedMode(int isFullScreen)
        {
            m_IsFullscreenChosen = isFullScreen == 1;
            UpdateApplyButtonState();
        }

        public void SetResolution(int resolutionIndex)
        {
            m_ResolutionChosen = m_Resolutions[resolutionIndex];
            UpdateApplyButtonState();
        }

        /// <summary>
        /// The button shows while either staged value differs from the last applied one. For
        /// example, choosing 1280 x 720 after 1920 x 1080 was applied shows it.
        /// </summary>
        public void UpdateApplyButtonState()
        {
            var showButton = !m_PrevResolution.Equals(m_ResolutionChosen) || m_PrevFullscreen != m_IsFullscreenChosen;
            m_ApplySettingButton.gameObject.SetActive(showButton);
        }

        /// <summary>
        /// Dropdown positions skip localization index 1 to match SetupLanguageDropdown. Dropdown 0
        /// maps to language 0, dropdown 1 to language 2, and dropdown 4 to language 5.
        /// </summary>
        public void SetLanguage(int languageIndex)
        {
            m_CurrentlySelectedLanguageIndex = languageIndex;
            if (languageIndex >= 1)
                languageIndex++;
            LocalizationManager.CurrentLanguage = m_I2Languages[languageIndex];
            RefreshLanguageDropdown();
        }

        /// <summary>
        /// The options are rebuilt from the map's labels, then the stored position is selected and
        /// shown again.
        /// </summary>
        private void RefreshLanguageDropdown()
        {
            m_LanguageDropdown.ClearOptions();
            var options = m_Languages.Values.ToList();
            m_LanguageDropdown.AddOptions(options);

            m_LanguageDropdown.value = m_CurrentlySelectedLanguageIndex;
            m_LanguageDropdown.RefreshShownValue();
        }

        /// <summary>
        /// Recording the applied values as the previous ones hides the apply button until another
        /// change is staged.
        /// </summary>
        public void OnApplyButtonPressed()
        {
            Screen.fullScreen = m_IsFullscreenChosen;
            Screen.SetResolution(m_ResolutionChosen.width, m_ResolutionChosen.height, m_IsFullscreenChosen);
            m_PrevResolution = m_ResolutionChosen;
            m_PrevFullscreen = m_IsFullscreenChosen;
            UpdateApplyButtonState();
        }

        /// <summary>
        /// Screen.resolutions can list one size several times, and only the first of each width and
        /// height is kept. This keeps m_Resolutions and the option strings index-aligned for
        /// SetResolution. For example, 1920 x 1080 at two refresh rates gives a single "1920 x
        /// 1080" option.
        /// </summary>
        private void SetupResolutionDropdown()
        {
            var rawResolutions = Screen.resolutions;

            var newResolutions = new List<string>();
            for (var i = 0; i < rawResolutions.Length; i++)
            {
                var rawWidthHeightRes = new WidthHeightResolution(rawResolutions[i].width, rawResolutions[i].height);
                var option = rawWidthHeightRes.width + " x " + rawWidthHeightRes.height;
                if (!m_Resolutions.Contains(rawWidthHeightRes))
                {
                    m_Resolutions.Add(new WidthHeightResolution(rawResolutions[i].width, rawResolutions[i].height));
                    newResolutions.Add(option);
                }
            }

            var selectedResolutionIndex = 0;
            // A zero width or height means nothing was chosen yet, so the first option stays
            // selected. A chosen size missing from the list also falls back to 0.
            if (m_ResolutionChosen.width != 0 && m_ResolutionChosen.height != 0)
            {
                var customResolution = new WidthHeightResolution(m_ResolutionChosen.width, m_ResolutionChosen.height);

                if (m_Resolutions.Contains(customResolution))
                    selectedResolutionIndex = m_Resolutions.IndexOf(customResolution);
            }

            m_ResolutionDropdown.ClearOptions();
            m_ResolutionDropdown.AddOptions(newResolutions);

            m_ResolutionDropdown.value = selectedResolutionIndex;
            m_ResolutionDropdown.RefreshShownValue();
        }

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a missing key, so the staged resolution is overwritten
        /// only when both stored values exist.
        /// </summary>
        private void RetrieveCurrentScreenResolution()
        {
            var width = PlayerPrefs.GetInt("Screenmanager Resolution Width");
            var height = PlayerPrefs.GetInt("Screenmanager Resolution Height");

            if (width != 0 && height != 0)
            {
                m_ResolutionChosen.width = width;
                m_ResolutionChosen.height = height;
            }
        }
    }
}
