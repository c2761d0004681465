/*
 * Saves the music and sound-effect toggles, logs analytics when either is turned off, offers a
 * forfeit prompt and draws above other canvases while shown.
 */
using FENLEREN.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;

namespace Battleship.UI.MenuSystem
{
    /// <summary>
    /// Can be triggered when playing to display options and choices.
    /// </summary>
    public class PauseMenu : SimpleMenu<PauseMenu>
    {
        /// <summary>
        /// Both toggles save the settings as soon as they change, through the listeners added in
        /// Awake.
        /// </summary>
        [SerializeField]
        Toggle
            m_MusicToggle,
            m_SfxToggle;

        /// <summary>
        /// Toggle states captured in Setup; OnDisable compares against them to detect a switch from
        /// on to off.
        /// </summary>
        bool
            m_MusicOriginal,
            m_SfxOriginal;

        Canvas m_Canvas;
        /// <summary>
        /// The canvas's own sorting order, saved in Setup and restored in OnDisable; -1 until Setup
        /// runs.
        /// </summary>
        int m_SortOrder = -1;

        protected override void Awake()
        {
            base.Awake();

            m_MusicToggle.OnValueChanged.AddListener(_MusicValueChanged);
            m_SfxToggle.OnValueChanged.AddListener(_SFXValueChanged);
        }

        void _SFXValueChanged(string arg0)
        {
            _SaveInfo();
        }

        void _MusicValueChanged(string arg0)
        {
            _SaveInfo();
        }

        public void OnQuitPressed()
        {
            // The forfeit prompt has only a Yes action, which forfeits the game.
            Prompt p = Popup<Prompt>.Show(new PopupArgs(Utils.GetTranslation("Pause/Button/Forfeit"), Utils.GetTranslation("PopUp/Text/Forfeit")), MenuAnimator.EAnimation.None) as Prompt;
            p.onYesCallback = () => { GameController.Instance.ForfeitGame(); };
        }

        protected override void Setup()
        {
            // The toggles start from the user's saved settings, and those values are recorded as
            // the originals.
            m_MusicToggle.IsOn = AppController.Instance.User.gameSettings.music;
            m_SfxToggle.IsOn = AppController.Instance.User.gameSettings.sfx;

            m_MusicOriginal = m_MusicToggle.IsOn;
            m_SfxOriginal = m_SfxToggle.IsOn;

            m_Canvas = GetComponent<Canvas>();
            m_SortOrder = m_Canvas.sortingOrder;

            // Raises this canvas to sorting order 500 while the menu is shown.
            m_Canvas.sortingOrder = 500;
        }

        void OnDisable()
        {
            bool shouldSave = false;

            // An analytics event is logged only for a toggle that was on when the menu opened and
            // is off now; turning a toggle on logs nothing.
            if (!m_MusicToggle.IsOn && m_MusicOriginal)
            {
                shouldSave = true;
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("MusicDisabled"));
            }

            if (!m_SfxToggle.IsOn && m_SfxOriginal)
            {
                shouldSave = true;
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("SoundEffectsDisabled"));
            }

            // The sorting order is restored every time, whether or not anything is saved.
            m_Canvas.sortingOrder = m_SortOrder;
            
            if (shouldSave)
            {
                _SaveInfo();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        void _SaveInfo()
        {
            // Saves only when AppController exists. The toggle states are written together with
            // the user's current music and sound-effect volumes.
            if (AppController.Instance != null)
                AppController.Instance.User.SetGameSettings(new Settings(m_MusicToggle.IsOn, m_SfxToggle.IsOn, AppController.Instance.User.gameSettings.musicVolume, AppController.Instance.User.gameSettings.sfxVolume));
        }
    }
}
