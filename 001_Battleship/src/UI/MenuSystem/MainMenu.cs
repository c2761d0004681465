/*
 * Runs the main hub screen. It shows the player's badge, rank progress, name, equipped commander
 * portrait and mission bars, plus a Facebook login button, and routes each button to another menu
 * with one shared MenuArgs. Show opens the menu and then attaches Instance's handlers to GDPR
 * consent and Facebook events; Hide detaches them, so each Show needs a matching Hide. OnEnable
 * and Reload refresh every panel in the same order. Update keeps polling for the player's display
 * name behind a loading icon until a non-empty name arrives.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Battleship.Facebook;
using Battleship.FTUE;
using Battleship.GameSparks;

namespace Battleship.UI.MenuSystem
{
    public class MainMenu : Menu<MainMenu>
    {
        /// <summary>
        /// Built in Setup. Each play button sets SelectedVariation on this object before handing it
        /// to the next menu.
        /// </summary>
        private MenuArgs m_MenuArgs;

        [Header("MainMenu specific")]
        [SerializeField]
        private Image m_Commander;
        [SerializeField]
        private Image m_CommanderBackground;
        [SerializeField]
        private TextMeshProUGUI m_PlayerNameLabel;
        [SerializeField]
        private RankProgressBar m_PlayerRankProgress;
        [SerializeField]
        private PlayerBadge m_PlayerBadge;
        [SerializeField]
        private MissionProgressBar m_MissionProgressBarPrefab;
        [SerializeField]
        private Transform m_MissionsContainer;
        [SerializeField]
        private LoadingIcon m_LoadingIconPrefab;
        [SerializeField]
        FacebookButton m_FacebookButton;
        [SerializeField] Button m_QuitButton;

        // ================================================================================================================
        // DATA -----------------------------------------------------------------------------------------------------------

        private string m_DisplayedCommander = string.Empty;
        /// <summary>
        /// Mission bars currently on screen; null until the first mission refresh.
        /// </summary>
        private List<MissionProgressBar> m_MissionProgressList;
        /// <summary>
        /// True while the display name is still awaited; once it becomes false, Update stops
        /// polling for good.
        /// </summary>
        bool checkName = true;
        /// <summary>
        /// Spinner placed over the name label while the name is awaited.
        /// </summary>
        LoadingIcon m_LoadingIcon;
        /// <summary>
        /// Seconds left before the next try when the GameSparks service does not exist yet.
        /// </summary>
        float count = 0;

        // ================================================================================================================
        // PUBLIC ---------------------------------------------------------------------------------------------------------

        public static void Show(MenuArgs args = null)
        {
            Open(args, MenuAnimator.EAnimation.NoOverride);

            // The handlers are attached through Instance after Open has run.
            GDPRController.Instance.UpdateUserConsentEvent += Instance.UpdateFBAccordingToGDPR;

            AppController.Instance.facebook.OnGetFBPicture += Instance.SetFBSprite;
            AppController.Instance.facebook.OnFBLoginChanged += Instance._OnFBLoginChanged;

            // Sets the button state right away instead of waiting for a login change; the handler
            // ignores its name argument.
            Instance._OnFBLoginChanged(string.Empty);
        }

        /// <summary>
        /// The button is shown only when the "user_consent" pref is 1 and the user is not logged
        /// in; the button's login state is set either way.
        /// </summary>
        private void _OnFBLoginChanged(string name)
        {
            var consent = PlayerPrefs.GetInt("user_consent", 0);
            var logged = AppController.Instance.facebook.IsLoggedIn;

            if (consent == 1)
            {
                m_FacebookButton.gameObject.SetActive(!logged);
            }
            else
            {
                m_FacebookButton.gameObject.SetActive(false);
            }

            m_FacebookButton.SetLoginState(logged);
        }

        public static void Hide()
        {
            Close(MenuAnimator.EAnimation.NoOverride);

            // Detaches exactly what Show attached. Otherwise closed-menu handlers keep receiving
            // events, and the next Show adds a second copy.
            GDPRController.Instance.UpdateUserConsentEvent -= Instance.UpdateFBAccordingToGDPR;

            AppController.Instance.facebook.OnGetFBPicture -= Instance.SetFBSprite;
            AppController.Instance.facebook.OnFBLoginChanged -= Instance._OnFBLoginChanged;
        }

        /// <summary>
        /// A null picture is ignored; any other argument is cast to Sprite, and a non-Sprite throws
        /// InvalidCastException.
        /// </summary>
        public void SetFBSprite(object arg0)
        {
            if (arg0 != null)
            {
                Sprite spt = (Sprite)arg0;
                m_PlayerBadge.SetAvatar(spt);
            }
        }

        protected override void Setup()
        {
            // With no args a fresh MenuArgs is used. Args of another type come out of the 'as'
            // cast as null.
            if (m_BaseArgs == null)
            {
                m_MenuArgs = new MenuArgs();
            }
            else
            {
                m_MenuArgs = m_BaseArgs as MenuArgs;
            }

            // The commanders lesson is triggered on every Setup.
            FTUEController.Instance.TriggerLesson(FTUE.EFTUEIds.CommandersMode);

            // REMOVED BUTTON
            m_QuitButton.gameObject.SetActive(false);
        }

        // ================================================================================================================
        // PRIVATE --------------------------------------------------------------------------------------------------------

        private void UpdateFBAccordingToGDPR(bool consent)
        {
            // Unlike _OnFBLoginChanged, this reads the "use_facebook" pref. The button is shown
            // only with consent and that pref at 0, which is also its value when the pref was
            // never set.
            if (consent && PlayerPrefs.GetInt("use_facebook",0) == 0)
            {
                m_FacebookButton.gameObject.SetActive(true);
            }
            else
            {
                m_FacebookButton.gameObject.SetActive(false);
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void _UpdatePlayerInfo()
        {
            m_PlayerBadge.Init(AppController.Instance.User, true);
            m_PlayerRankProgress.Init(AppController.Instance.User);
            m_PlayerNameLabel.text = Utils.StandardizeFBDisplayName(GameSparksService.Instance.playerDisplayName);
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void _UpdateMissionList()
        {
            // Old bars are destroyed and rebuilt from the current missions, so the list always
            // matches the mission system.
            List<Missions.Mission> missions = Missions.MissionSystem.Instance.GetMissions();

            if (m_MissionProgressList != null)
            {
                foreach (var item in m_MissionProgressList)
                    Destroy(item.gameObject);

                m_MissionProgressList.Clear();
            }
            else
            {
                m_MissionProgressList = new List<MissionProgressBar>();
            }

            foreach (var item in missions)
            {
                var missionProgressBarGO = Instantiate(m_MissionProgressBarPrefab, m_MissionsContainer);
                missionProgressBarGO.Init(item, false, true);
                m_MissionProgressList.Add(missionProgressBarGO);
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void _UpdateEquipedCommander()
        {
            string commanderId = AppController.Instance.User.equipedCommanderId;

            // Returns early only when a non-empty id is already on screen; an empty id always goes
            // on to the default.
            if (!string.IsNullOrEmpty(commanderId) && commanderId == m_DisplayedCommander)
                return; // displayed commander is the right one, no need to bother updating it

            if (string.IsNullOrEmpty(commanderId))
                commanderId = "ENG"; // default commander is Engineer

            // The texture name is the id plus "_BASE", e.g. "ENG_BASE". If loading fails, the old
            // sprite stays, but the id is still recorded, so the next call won't retry.
            Sprite commanderSprite = ResourceManager.LoadCommanderTexture(string.Format("{0}_BASE", commanderId));

            if (commanderSprite != null)
            {
                m_Commander.sprite = commanderSprite;
            }

            m_DisplayedCommander = commanderId;
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void _UpdateFacebookButtonStatus()
        {
            // UpdateFBAccordingToGDPR decides visibility first; the button is then made clickable
            // again and shows logged in only if Facebook is both initialized and logged in.
            if (m_FacebookButton != null)
            {
                UpdateFBAccordingToGDPR(GDPRController.Instance.userConsent);

                // Undoes the disabling done by OnConnectToFacebookClicked while a login is
                // pending.
                m_FacebookButton.Button.interactable = true;
                m_FacebookButton.SetLoginState(AppController.Instance.facebook.IsInitialized && AppController.Instance.facebook.IsLoggedIn);
            }
        }

        // ================================================================================================================
        // MONOBEHAVIOUR --------------------------------------------------------------------------------------------------

        private void OnEnable()
        {
            // Runs the same refresh sequence as Reload each time the menu object is enabled.
            _UpdatePlayerInfo();
            _UpdateEquipedCommander();
            _UpdateMissionList();
            _UpdateFacebookButtonStatus();

            // Opened a frame later, once this menu is on the stack: opened from here, inside Open, the
            // popup would be pushed first and hidden under MainMenu.
            if (Rate.RateController.Instance.ShouldTriggerPopup())
                StartCoroutine(_ShowEnjoyingAppPopup());

            GameController.Instance.SetMainMenuBackground(true);
        }

        private System.Collections.IEnumerator _ShowEnjoyingAppPopup()
        {
            // Waits one frame before asking the rate controller to show its popup.
            yield return null;
            Rate.RateController.Instance.ShowEnjoyingAppPopup();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public override void OnBackPressed()
        {
            // Not going back on purpose
        }

        // ----------------------------------------------------------------------------------------------------------------

        void Update()
        {
            if (checkName == true)
            {
                // On the first polled frame, a loading icon is placed at half scale inside the
                // name label, and the label is hidden.
                if (m_LoadingIcon == null)
                {
                    m_LoadingIcon = Instantiate(m_LoadingIconPrefab, m_PlayerNameLabel.transform);
                    m_PlayerNameLabel.enabled = false;

                    m_LoadingIcon.transform.localScale *= 0.5f;
                }

                // The service is checked only when count has run out. Without a service, count is
                // set to 3 and counts down by frame time, so at 60 fps the next check comes about
                // 180 frames later.
                if (count <= 0)
                {
                    if (GameSparksService.Instance != null)
                    {
                        string name = GameSparksService.Instance.playerDisplayName;

                        // An empty name keeps checkName true, so the next frame reads it again
                        // without the 3-second wait.
                        checkName = String.IsNullOrEmpty(name);

                        if (checkName == false)
                        {
                            // Once a name arrives, the label is filled, the spinner is destroyed
                            // and the label is shown again.
                            m_PlayerNameLabel.text = Utils.StandardizeFBDisplayName(name);

                            if (m_LoadingIcon != null)
                                Destroy(m_LoadingIcon.gameObject);
                            m_PlayerNameLabel.enabled = true;
                        }
                    }
                    else
                    {
                        count = 3;
                    }
                }
                else
                {
                    count -= Time.deltaTime;
                }
            }
        }

        // ================================================================================================================
        // BUTTONS --------------------------------------------------------------------------------------------------------

        public void OnCommanderSelectionClicked()
        {
            CommanderSelectionMenu.Show(m_MenuArgs);
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void OnProfileClicked()
        {
            // Background ships are cleared before the profile and settings screens, and before
            // starting play.
            GameController.Instance.ClearBackgroundShips();

            ProfileMenu.Show();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void Reload()
        {
            _UpdatePlayerInfo();
            _UpdateEquipedCommander();
            _UpdateMissionList();
            _UpdateFacebookButtonStatus();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void OnShopClicked()
        {
            ShopMenu.Show();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void OnSettingsClicked()
        {
            GameController.Instance.ClearBackgroundShips();

            SettingsMenu.Show();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void OnSoloPlayClicked()
        {
            m_MenuArgs.SelectedVariation = Data.EVariation.VsAI;

            GameController.Instance.ClearBackgroundShips();

            GameModesMenu.Show(m_MenuArgs);
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void OnInviteFriendClicked()
        {
            // Online variations need a connection; without one, only the lost-connection popup is
            // shown.
            if (_HasConnection())
            {
                m_MenuArgs.SelectedVariation = Data.EVariation.InviteFriend;

                GameController.Instance.ClearBackgroundShips();

                InviteFriendMenu.Show(m_MenuArgs);
            }
            else
            {
                ConnectionManager.Instance.LostConnectionPopup();
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void OnMatchmakingClicked()
        {
            if (_HasConnection())
            {
                m_MenuArgs.SelectedVariation = Data.EVariation.Matchmaking;

                GameController.Instance.ClearBackgroundShips();

                GameModesMenu.Show(m_MenuArgs);
            }
            else
            {
                ConnectionManager.Instance.LostConnectionPopup();
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void OnConnectToFacebookClicked()
        {
            BattleshipFacebook fb = AppController.Instance.facebook;

            // Does nothing unless Facebook is initialized and not yet logged in.
            if (fb.IsInitialized && !fb.IsLoggedIn)
            {
                // Disabled while login runs so it can't be pressed again. On success the button is
                // hidden and friends are loaded; on failure it is only re-enabled. The null checks
                // cover callbacks that run after the button is gone.
                m_FacebookButton.Button.interactable = false;
                fb.Login(() => { if (m_FacebookButton != null) { m_FacebookButton.gameObject.SetActive(false); m_FacebookButton.Button.interactable = true; } fb.LoadFBFriends(); }, () => { if (m_FacebookButton != null) m_FacebookButton.Button.interactable = true; });
            }
        }

        bool _HasConnection()
        {
            return ConnectionManager.Instance.connected;
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void ShowExitPopup()
        {
            // Asks before quitting: Yes quits the application, and No only closes the prompt.
            Prompt p = Popup<Prompt>.Show(new PopupArgs(string.Empty, Utils.GetTranslation("PopUp/Text/LeaveApp")), MenuAnimator.EAnimation.NoOverride) as Prompt;
            p.onYesCallback = () => { Application.Quit(); };
            p.onNoCallback = () => { };
        }
    }
}
