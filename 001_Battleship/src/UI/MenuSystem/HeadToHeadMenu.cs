/*
 * Runs the pre-match lobby screen where the player picks a commander, and for games against the AI
 * a difficulty, before a match starts against the AI, a matchmade opponent, a simulated online
 * opponent or an invited friend. Setup rebuilds the screen from the menu arguments each time the
 * menu is shown or reopened. Button handlers then move a three-value state between commander
 * selection, standby and ready, and _UpdateState redraws the controls for the current state.
 * Server callbacks, friend-invite flows and timed fake opponent picks write the opponent's
 * commander and readiness into the same fields. Once ready is confirmed, a Game is built into the
 * shared menu arguments and handed on to the fleet deployment menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FENLEREN.UI;
using Battleship.GameSparks;
using Battleship.Data;
using Battleship.View;
using GameSparks.Core;
using FENLEREN.Debugging;
using Battleship.Audio;
using System;
using FENLEREN.Utils;
using Random = UnityEngine.Random;
using System.Linq;
using Battleship.Facebook;
using FENLEREN.Purchasing;
using FENLEREN.Analytics;
using Battleship.UI.Elements;

namespace Battleship.UI.MenuSystem
{
    /// <summary>
    /// Single lobby menu; its fields carry the state of the current lobby between Setup, the UI
    /// callbacks and the server callbacks, and _Cleanup resets the opponent part of that state when
    /// the lobby is left.
    /// </summary>
    public class HeadToHeadMenu : Menu<HeadToHeadMenu>
    {
        /// <summary>
        /// Records which side the commander picker is editing; None means the picker is only
        /// previewing the player's choice.
        /// </summary>
        public enum CommanderEdit
        {
            None,
            Player,
            Opponent
        }

        /// <summary>
        /// Lobby phases: SelectingCommander shows the picker, Standby shows the AI difficulty
        /// choice, and Ready waits for the match to start.
        /// </summary>
        public enum State
        {
            Standby,
            SelectingCommander,
            Ready
        }

        #region Public properties.
        /// <summary>
        /// Lobby code returned by the server for hosted friend games; it is filled in
        /// EnableShareCodeButton and put into the share text.
        /// </summary>
        public string codeToShare { get; private set; }
        #endregion

        #region Private fields.
        /// <summary>
        /// Written on every _ChangeState; within this class it is only written.
        /// </summary>
        State m_PrevState = State.SelectingCommander;
        State m_State = State.SelectingCommander;
        bool m_PlayerReady;
        bool m_OpponentReady;
        /// <summary>
        /// Index into m_Commanders of the user's equipped commander. If the equipped id is not in
        /// the list, the value from the last Setup is kept (0 at first).
        /// </summary>
        int m_DefaultIndex;
        MenuArgs m_MenuArgs;
        FriendsListPopup m_FriendListPopup;
        CommanderEdit m_CommanderEdit = CommanderEdit.None;

        [Header("HeadToHead Menu Specific")]
        [SerializeField] PlayerPanel m_PlayerPanel;
        [SerializeField] CommanderDetails m_PlayerCommanderDetails;
        [SerializeField] PlayerPanel m_OpponentPanel;
        [SerializeField] Transform[] m_OpponentElements;
        [SerializeField] Transform m_InviteFriendsContainer;
        [SerializeField] Transform[] m_FBSpecificElements;
        [SerializeField] ShareButton m_ShareCodeButton;
        [SerializeField] Button m_InviteFBFriendButton;

        [SerializeField] CommanderDetails m_OpponentCommanderDetails;

        [SerializeField] CommanderScrollItem m_CommanderScrollItemPrefab;
        [SerializeField] CommanderScrollView m_CommanderScrollView;
        [SerializeField] Button m_NextButton;
        [SerializeField] Button m_ReadyButton;
        [SerializeField] Button m_BackButton;
        [SerializeField] Button m_LockCommanderButton;
        [SerializeField] Button m_CancelCommanderSelectionButton;
        [SerializeField] Button[] m_EditCommanderButtons;
        [SerializeField] Transform m_DifficultyController;
        [SerializeField] Transform[] m_NavigationContainers;

        [SerializeField] Button m_CancelReadyButton;
        [SerializeField] Transform m_PlayerReadyTransform;
        [SerializeField] Transform m_OpponentReadyTransform;
        [SerializeField] TextMeshProUGUI m_CountdownLabel;

        [SerializeField] TextMeshProUGUI m_ArenaNameLabel;
        [SerializeField] GridPreview m_ArenaPreview;

        [SerializeField] GameObject[] m_MobileElements;
        [SerializeField] GameObject[] m_SteamElements;

        /// <summary>
        /// Commander ids cached on the first Setup; while it is null, Setup knows that the scroll
        /// view click handler has not been subscribed yet.
        /// </summary>
        string[] m_Commanders;
        string m_LobbyCode;
        string m_CurrentPlayerCommanderId;
        string m_CurrentOpponentCommanderId;

        Coroutine m_CountdownRoutine;
        /// <summary>
        /// Facebook id of the friend with a pending invite; non-empty means an invite is
        /// outstanding, and it is cleared when the friend joins or declines.
        /// </summary>
        string m_CurrentInviteFBID;
        #endregion

        #region Public static functions.
        /// <summary>
        /// Adds this menu's GDPR handler to the consent event so Facebook-only elements follow
        /// later consent changes. A C# event keeps duplicate handlers, so each Show adds one more
        /// subscription that a matching Hide removes.
        /// </summary>
        public static void Show(MenuArgs args = null)
        {
            Open(args);
            FENLEREN.Singleton<GDPRController>.Instance.UpdateUserConsentEvent += Instance.UpdateFBAccordingToGDPR;
        }

        public static void Hide()
        {
            Close();
            FENLEREN.Singleton<GDPRController>.Instance.UpdateUserConsentEvent -= Instance.UpdateFBAccordingToGDPR;
        }

        /// <summary>
        /// Receives the opponent's avatar texture when it is loaded from a URL. The cast throws
        /// InvalidCastException if the texture is not a Texture2D, and the sprite covers the whole
        /// texture with its pivot at the bottom-left corner.
        /// </summary>
        void _FetchAvatarCallback(Texture obj)
        {
            M.Log("HeadToHead", "_FetchAvatarCallback");
            Texture2D texture = (Texture2D)obj;
            Sprite avatar = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            m_MenuArgs.OpponentInfo.SetAvatar(avatar);
            if (m_MenuArgs.OpponentInfo.Avatar != null)
            {
                m_OpponentPanel.SetAvatar(m_MenuArgs.OpponentInfo.Avatar);
            }
        }

        /// <summary>
        /// Steam path of the avatar load; the sprite arrives ready-made, so it is stored and shown
        /// without conversion.
        /// </summary>
        void _FetchAvatarSpriteCallback(Sprite s)
        {
            m_MenuArgs.OpponentInfo.SetAvatar(s);
            if (m_MenuArgs.OpponentInfo.Avatar != null)
            {
                m_OpponentPanel.SetAvatar(m_MenuArgs.OpponentInfo.Avatar);
            }
        }
        #endregion

        #region Protected functions - Overrides.
        /// <summary>
        /// Rebuilds the lobby from m_BaseArgs on every show or reopen: it starts the opponent
        /// avatar load, resets state and readiness, fills the panels for the chosen variation,
        /// picks the commanders, tells the server about the player's commander when there is an
        /// opponent, then refreshes all views.
        /// </summary>
        protected override void Setup()
        {
            M.Log("HeadToHead", "Setup");

            m_MenuArgs = m_BaseArgs as MenuArgs;
            // The avatar id prefix before its first underscore selects the loader. For example
            // "ST_123" gives idParts[1] = "123", which is used as the Steam user id.
            if (m_MenuArgs.OpponentInfo != null && !string.IsNullOrEmpty(m_MenuArgs.OpponentInfo.DataAvatar.Id))
            {
                AvatarData avatar = m_MenuArgs.OpponentInfo.DataAvatar;
                string[] idParts = avatar.Id.Split('_');
                if (idParts[0] == "FB" && avatar.Url != string.Empty)
                {
                    FENLEREN.Utils.Web.LoadTexture(avatar.Url, _FetchAvatarCallback);
                }

                if (idParts[0] == "ST")
                {
                    string steamID = idParts[1];
                    M.LogWarning("Steam", "Getting opponent avatar through web API!");
                    FENLEREN.Singleton<FENLEREN.Steam.SteamController>.Instance.GetUserAvatarFromWeb(steamID, _FetchAvatarSpriteCallback);
                }
            }


            m_State = State.SelectingCommander;
            m_PlayerReady = m_OpponentReady = false;

            // Classic arenas share their base arena's translation. For example, "ArenaAClassic" is
            // looked up under "General/Arena/ArenaA".
            m_ArenaNameLabel.text = Utils.GetTranslation("General/Arena/" + m_MenuArgs.SelectedArenaId.Replace("Classic", string.Empty));

            m_PlayerPanel.SetPlayerInfo(AppController.Instance.User);

            // A fake multiplayer match is shown like a matchmade one, with the opponent's name and
            // rank, although it runs through the VsAI branch below.
            bool isFakeMpMatch = m_MenuArgs.OpponentInfo != null && m_MenuArgs.OpponentInfo.IsFakeMPMatch;
            bool isFakeOrMatchmaking = m_MenuArgs.SelectedVariation == EVariation.Matchmaking || isFakeMpMatch;

            // The commander passed to the panel here may not be final yet; the panel is set again
            // near the end of Setup once the opponent commander is known.
            if (isFakeOrMatchmaking)
            {
                m_OpponentPanel.SetPlayerInfo(m_MenuArgs.OpponentInfo.DisplayName, m_MenuArgs.OpponentInfo.Rank, m_CurrentOpponentCommanderId);
            }
            else if (m_MenuArgs.SelectedVariation == EVariation.InviteFriend)
            {
                // "create" means this player hosts. The share button stays disabled and loading
                // until the server returns a code through EnableShareCodeButton.
                if (m_MenuArgs.LobbyCode == "create")
                {
                    m_ShareCodeButton.SetInteractable(false);
                    m_ShareCodeButton.SetLoading(true);
                    FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.HostGameCode(m_MenuArgs.SelectedGameMode, m_MenuArgs.SelectedArenaId, EnableShareCodeButton);
                }


                if (m_MenuArgs.OpponentInfo != null)
                {
                    m_OpponentPanel.SetPlayerInfo(m_MenuArgs.OpponentInfo.DisplayName, m_MenuArgs.OpponentInfo.Rank, m_CurrentOpponentCommanderId);
                }
            }
            else if (m_MenuArgs.SelectedVariation == EVariation.VsAI)
            {
                SetAIRandomOpp();
            }


            var p = AppController.Instance.User;
            string equippedId = p.equipedCommanderId;
            // First Setup: build the commander list and subscribe the click handler only here, so
            // a reopen does not add a second handler.
            if (m_Commanders == null)
            {
                m_Commanders = DataStore.ListPossibleCommanders();

                // When the equipped id appears more than once, the last match wins, because the
                // loop does not break.
                for (int i = 0; i < m_Commanders.Length; i++)
                {
                    if (m_Commanders[i] == equippedId)
                    {
                        m_DefaultIndex = i;
                    }
                }

                m_CommanderScrollView.OnItemClicked += _OnCommanderClicked;
                if (!m_CommanderScrollView.IsLoaded())
                    m_CommanderScrollView.Init(m_CommanderScrollItemPrefab, m_Commanders, m_DefaultIndex);

                m_CurrentPlayerCommanderId = m_Commanders[m_DefaultIndex];
                // A rematch keeps the opponent commander from the previous match. Otherwise the
                // player's commander is a placeholder until a branch below replaces it.
                m_CurrentOpponentCommanderId = m_MenuArgs.IsRematch ? m_MenuArgs.SelectedOpponentCommanderId : m_CurrentPlayerCommanderId;

                if (isFakeMpMatch)
                {
                    m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);
                }
                else if (m_MenuArgs.SelectedVariation == EVariation.VsAI && !m_MenuArgs.IsRematch)
                {
                    SetAIRandomOpp();
                }

                
            }
            else
            {
                for (int i = 0; i < m_Commanders.Length; i++)
                {
                    if (m_Commanders[i] == equippedId)
                    {
                        m_DefaultIndex = i;
                    }
                }
                m_CurrentPlayerCommanderId = m_Commanders[m_DefaultIndex];
                m_CurrentOpponentCommanderId = m_MenuArgs.IsRematch ? m_MenuArgs.SelectedOpponentCommanderId : m_CurrentPlayerCommanderId;

                if (isFakeMpMatch)
                {
                    m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);
                }
                else if (m_MenuArgs.SelectedVariation == EVariation.VsAI && !m_MenuArgs.IsRematch)
                {
                    SetAIRandomOpp();
                }

                if (!m_CommanderScrollView.IsLoaded())
                    m_CommanderScrollView.Init(m_CommanderScrollItemPrefab, m_Commanders, m_DefaultIndex);
                m_CommanderScrollView.SetSelectedCommander(m_CurrentPlayerCommanderId);
            }

            // Against the AI, a new opponent commander is drawn from the available list until it
            // differs from the player's. The list must therefore hold at least one other id for
            // the loop to end.
            if (m_MenuArgs.SelectedVariation == EVariation.VsAI)
            {
                int availableCommanderCount = Utils.GetAvailableCommanders().Length;

                if (!m_MenuArgs.IsRematch)
                {
                    m_CurrentOpponentCommanderId = m_CurrentPlayerCommanderId;
                    while (m_CurrentOpponentCommanderId == m_CurrentPlayerCommanderId)
                    {
                        int validIndex = UnityEngine.Random.Range(0, availableCommanderCount);
                        m_CurrentOpponentCommanderId = Utils.GetAvailableCommanders()[validIndex];
                    }
                }

                // A real AI opponent is ready at once. A fake multiplayer opponent starts not
                // ready and changes commander a random number of times (0 to 3, as the int Range
                // excludes 4) through _FakeOppCommanderChoice.
                if (m_MenuArgs.OpponentInfo == null || !m_MenuArgs.OpponentInfo.IsFakeMPMatch)
                {
                    m_OpponentReady = true;
                    m_OpponentPanel.SetAIInfo(m_CurrentOpponentCommanderId);
                }
                else
                {
                    m_OpponentReady = false;
                    _FakeOppCommanderChoice(UnityEngine.Random.Range(0, 4));
                }
            }
            else if (m_MenuArgs.SelectedVariation == EVariation.Matchmaking)
            {
                // Sends the player's current commander to the opponent. If the server already
                // holds the opponent's commander, it is shown now instead of waiting for the
                // callback.
                string oppID = m_MenuArgs.OpponentInfo.Id;
                FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.ChangeCommander(m_CommanderScrollView.CurrentScrollItem.Item, oppID);
                if (FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.oppCommander != null)
                {
                    ChangeOppCommander(FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.oppCommander);
                }
            }
            else if (m_MenuArgs.SelectedVariation == EVariation.InviteFriend && m_MenuArgs.OpponentInfo != null)
            {
                string oppID = m_MenuArgs.OpponentInfo.Id;
                FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.ChangeCommander(m_CommanderScrollView.CurrentScrollItem.Item, oppID);
            }



            // Sort runs after the commander and opponent setup above and before the views are
            // refreshed.
            m_CommanderScrollView.Sort();

            _UpdateInviteFriendState();
            _UpdateArenaPreview();
            _UpdateCommanderDetails();
            _UpdateState();

            // Final opponent panel update, now with the chosen opponent commander. It falls back
            // to the default commander avatar while the asynchronous avatar load above has not
            // finished.
            if (m_MenuArgs.OpponentInfo != null)
            {
                m_OpponentPanel.SetPlayerInfo(m_MenuArgs.OpponentInfo.DisplayName, m_MenuArgs.OpponentInfo.Rank, m_CurrentOpponentCommanderId);

                if (m_MenuArgs.OpponentInfo.Avatar != null)
                    m_OpponentPanel.SetAvatar(m_MenuArgs.OpponentInfo.Avatar);
                else
                {
                    m_OpponentPanel.SetAvatar(ResourceManager.LoadDefaultCommanderAvatarTexture());
                }
            }

            // The Steam controls are hidden and the mobile ones shown. The mobile element whose
            // name contains "Ready" replaces m_ReadyButton, so every later state change drives
            // that button; if several names match, the last one is used.
            for (int i = 0; i < m_SteamElements.Length; i++)
            {
                m_SteamElements[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < m_MobileElements.Length; i++)
            {
                m_MobileElements[i].gameObject.SetActive(true);
                if (m_MobileElements[i].name.Contains("Ready"))
                {
                    m_ReadyButton = m_MobileElements[i].GetComponent<Button>();
                }
            }
        }

        /// <summary>
        /// Picks any available commander for the AI, even the player's own, and shows it on the
        /// opponent panel. Setup later overrides this with a commander that differs from the
        /// player's.
        /// </summary>
        void SetAIRandomOpp()
        {
            string[] available = Utils.GetAvailableCommanders();
            int randomIdx = UnityEngine.Random.Range(0, available.Length);
            m_CurrentOpponentCommanderId = available[randomIdx];
            m_OpponentPanel.SetAIInfo(m_CurrentOpponentCommanderId);
        }

        /// <summary>
        /// Facebook-specific elements are shown only while the user has given consent; this runs
        /// both on consent events and from _UpdateInviteFriendState.
        /// </summary>
        void UpdateFBAccordingToGDPR(bool consent)
        {
            for (int i = 0; i < m_FBSpecificElements.Length; i++)
            {
                m_FBSpecificElements[i].gameObject.SetActive(consent);
            }
        }
        /// <summary>
        /// An invite-friend lobby with no opponent yet shows the invite container in place of the
        /// opponent panel elements; once an opponent exists, the opposite holds.
        /// </summary>
        void _UpdateInviteFriendState()
        {
            bool inviteFriends = m_MenuArgs.SelectedVariation == EVariation.InviteFriend && m_MenuArgs.OpponentInfo == null;
            for (int i = 0; i < m_OpponentElements.Length; i++)
            {
                m_OpponentElements[i].gameObject.SetActive(!inviteFriends);
            }

            m_InviteFriendsContainer.gameObject.SetActive(inviteFriends);
            UpdateFBAccordingToGDPR(FENLEREN.Singleton<GDPRController>.Instance.userConsent);


        }


        /// <summary>
        /// Simulates an opponent browsing commanders. t is the number of picks left. For example, t
        /// = 3 picks now (t becomes 2) and again after a random 1 to 4 delay with t = 2, then with
        /// t = 1. That call brings t to 0, marks the opponent ready and sends the lobby-ready
        /// signal after a delay of 1. A start value of 0 decrements to -1, so it is neither ready
        /// nor scheduled again.
        /// </summary>
        void _FakeOppCommanderChoice(int t)
        {
            // Scheduled calls can arrive after the player has left the lobby; they stop here so no
            // other menu is changed.
            if (MenuManager.Instance.GetTopMenu(true) != this)
            {
                M.Log("HeadToHead", "No longer in h2h");
                return;
            }
            string[] commanders = DataStore.ListPossibleCommanders();
            int n = commanders.Length;
            int rand = UnityEngine.Random.Range(0, n);
            m_CurrentOpponentCommanderId = commanders[rand];

            t--;

            m_OpponentReady = t == 0;
            if (m_OpponentReady)
            {
                CoroutineExecutor.Instance.DelayedExecute(() =>
                {
                    SetOppLobbyReady(true);
                }, 1);
            }

            _UpdateArenaPreview();
            m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);

            _UpdateState();

            // The opponent details are shown again here for fake matches, while a plain AI
            // opponent gets its panel refreshed.
            if (m_MenuArgs.OpponentInfo != null && m_MenuArgs.OpponentInfo.IsFakeMPMatch)
            {
                m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);
            }
            else if (m_MenuArgs.SelectedVariation == EVariation.VsAI)
            {
                m_OpponentPanel.SetAIInfo(m_CurrentOpponentCommanderId);
            }

            if (t > 0)
            {
                CoroutineExecutor.Instance.DelayedExecute(() => { _FakeOppCommanderChoice(t); }, Random.Range(1f, 4f));
            }
            m_OpponentPanel.SetPlayerInfo(m_MenuArgs.OpponentInfo.DisplayName, m_MenuArgs.OpponentInfo.Rank, m_CurrentOpponentCommanderId);

        }

        /// <summary>
        /// Reopening runs the full Setup again, so each state change made in the previous visit is
        /// rebuilt from the menu arguments.
        /// </summary>
        public override void Reopen()
        {
            base.Reopen();

            Setup();
        }

        public override void Unload()
        {
            base.Unload();

            m_CommanderScrollView.Unload();
        }
        #endregion
        #region Private functions.
        /// <summary>
        /// A change to the same state is only logged; the previous state is still overwritten and
        /// the UI redrawn.
        /// </summary>
        void _ChangeState(State newState)
        {
            if (newState == m_State)
            {
                FENLEREN.Debugging.M.LogWarning("UI.HeadToHeadMenu", "Trying to change to the same state");
            }
            m_PrevState = m_State;
            m_State = newState;
            _UpdateState();
        }

        /// <summary>
        /// Clears the opponent and invite data on the shared menu arguments. Callers run it before
        /// leaving the lobby, so the next menu receives args with no OpponentInfo.
        /// </summary>
        void _Cleanup()
        {
            m_MenuArgs.OpponentInfo = null;
            codeToShare = null;
            m_CurrentInviteFBID = null;
            m_FriendListPopup = null;

            m_OpponentCommanderDetails.Cleanup();
            m_PlayerCommanderDetails.Cleanup();
        }

        /// <summary>
        /// Baseline for _UpdateState: hides every state-specific control and leaves only the back
        /// button, then each state turns its own controls on. The cancel-ready button is made
        /// interactable again here, undoing the lock set once both sides are ready.
        /// </summary>
        void _ResetElements()
        {
            for (int i = 0; i < m_NavigationContainers.Length; i++)
            {
                if (m_NavigationContainers[i] != null)
                    m_NavigationContainers[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < m_EditCommanderButtons.Length; i++)
            {
                if (m_EditCommanderButtons[i] != null)
                    m_EditCommanderButtons[i].gameObject.SetActive(false);
            }

            m_CancelReadyButton.gameObject.SetActive(false);
            m_CancelReadyButton.interactable = true;
            m_CancelCommanderSelectionButton.gameObject.SetActive(false);

            m_LockCommanderButton.gameObject.SetActive(false);
            m_ReadyButton.gameObject.SetActive(false);
            m_BackButton.gameObject.SetActive(true);
            m_CommanderScrollView.gameObject.SetActive(false);
            m_DifficultyController.gameObject.SetActive(false);
            m_CountdownLabel.gameObject.SetActive(false);

            m_PlayerReadyTransform.gameObject.SetActive(false);
            m_OpponentReadyTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Controls for the current state. Standby shows the difficulty choice only for a real AI
        /// game, and Ready shows the ready markers only for games with a remote opponent, as an AI
        /// game moves straight on to deployment.
        /// </summary>
        void _UpdateState()
        {
            _ResetElements();
            if (m_State == State.Standby)
            {
                bool notFakeMPMatch = m_MenuArgs.OpponentInfo == null || !m_MenuArgs.OpponentInfo.IsFakeMPMatch;
                if (m_MenuArgs.SelectedVariation == EVariation.VsAI && notFakeMPMatch)
                {
                    m_DifficultyController.gameObject.SetActive(true);
                    m_ReadyButton.gameObject.SetActive(true);
                    for (int i = 0; i < m_NavigationContainers.Length; i++)
                    {
                        if (m_NavigationContainers[i] != null)
                            m_NavigationContainers[i].gameObject.SetActive(true);
                    }
                }

                m_BackButton.gameObject.SetActive(true);
            }
            else if (m_State == State.SelectingCommander)
            {
                m_CommanderScrollView.gameObject.SetActive(true);
                m_ReadyButton.gameObject.SetActive(true);
                // In an invite-friend lobby, Ready stays disabled until a friend has joined and
                // OpponentInfo is set.
                if (m_MenuArgs.SelectedVariation == EVariation.InviteFriend)
                    m_ReadyButton.interactable = (m_MenuArgs.OpponentInfo != null);
                else
                    m_ReadyButton.interactable = true;

                for (int i = 0; i < m_NavigationContainers.Length; i++)
                {
                    if (m_NavigationContainers[i] != null)
                        m_NavigationContainers[i].gameObject.SetActive(true);
                }
            }
            else if (m_State == State.Ready)
            {
                if (m_MenuArgs.SelectedVariation != EVariation.VsAI)
                {
                    m_CancelReadyButton.gameObject.SetActive(true);
                    m_PlayerReadyTransform.gameObject.SetActive(true);
                    m_OpponentReadyTransform.gameObject.SetActive(m_OpponentReady);
                }
            }
        }



        /// <summary>
        /// The preview's button colours are turned off before Init, which loads the selected arena
        /// layout into it.
        /// </summary>
        void _UpdateArenaPreview()
        {
            m_ArenaPreview.m_ButtonColours = false;
            m_ArenaPreview.Init(DataStore.LoadArenaDesc(m_MenuArgs.SelectedArenaId));
        }

        void _UpdateCommanderDetails()
        {
            m_PlayerCommanderDetails.ShowDetails(m_CurrentPlayerCommanderId, m_MenuArgs.SelectedGameMode, true);

            // The condition comes down to "not InviteFriend, or an opponent is present", so an
            // empty invite lobby shows no opponent commander.
            if (m_MenuArgs.SelectedVariation != EVariation.InviteFriend || (m_MenuArgs.SelectedVariation == EVariation.InviteFriend && m_MenuArgs.OpponentInfo != null))

                m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);
        }

        /// <summary>
        /// Callback for the server's lobby-ready reply, and also called directly for AI games. The
        /// music fades at once, while cleanup and the switch to deployment wait for the delay of 1.
        /// </summary>
        void _GoToDeployMenu(int retCode, GSData data)
        {
            AudioSystem.Instance.FadeToMusicClip(EAudioFile.MusicInGame, 1);
            CoroutineExecutor.Instance.DelayedExecute(
                () =>
                {
                    _Cleanup();
                    FleetDeploymentMenu.Show(m_MenuArgs);
                },
                1);
        }
        #endregion

        #region Button callbacks.
        /// <summary>
        /// Server callback for the opponent's readiness; it is ignored unless this menu is on top.
        /// When both sides are ready, cancel is disabled so the player can no longer back out.
        /// </summary>
        public void SetOppLobbyReady(bool oppReady)
        {
            if (MenuManager.Instance.GetTopMenu(true) == this)
            {
                m_OpponentReady = oppReady;
                m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);
                m_OpponentReadyTransform.gameObject.SetActive(m_OpponentReady);
                if (m_OpponentReady && m_PlayerReady)
                {
                    m_CancelReadyButton.interactable = false;
                }
            }
            
        }

        /// <summary>
        /// Server callback for the opponent's commander change; it is ignored when another menu is
        /// on top.
        /// </summary>
        public void ChangeOppCommander(string commander)
        {
            if(MenuManager.Instance.GetTopMenu(true) == this)
            {
                m_CurrentOpponentCommanderId = commander;
                m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);
            }
            
        }

        /// <summary>
        /// Called when an invited friend joins. Setting OpponentInfo and redrawing makes the Ready
        /// button interactable in the selection state.
        /// </summary>
        public void FriendJoinedLobby(OpponentInfo oppInfo)
        {
            m_MenuArgs.OpponentInfo = oppInfo;
            _UpdateState();
        }

        #region Edit commanders
        /// <summary>
        /// Stores the commander the player readied with as the user's equipped one; it is skipped
        /// when there is no id or no app controller.
        /// </summary>
        void _SaveInfo()
        {
            if (m_CurrentPlayerCommanderId != null && AppController.Instance != null)
            {
                AppController.Instance.User.SetEquipedCommander(m_CurrentPlayerCommanderId);
            }
        }

        /// <summary>
        /// Handles a click in the commander list according to m_CommanderEdit. With None it
        /// previews the player's choice and enables Ready only for unlocked commanders when an
        /// opponent is known; in online games it also sends the choice to the opponent. Player mode
        /// drives the lock button instead, and Opponent mode only previews on the opponent side.
        /// </summary>
        void _OnCommanderClicked(CommanderScrollItem obj)
        {
            int commanderIdx = GetCommanderIndex(obj.Item);
            switch (m_CommanderEdit)
            {
                case CommanderEdit.None:
                    m_PlayerCommanderDetails.ShowDetails(obj.Item, m_MenuArgs.SelectedGameMode, true, obj.Locked);
                    if (m_MenuArgs.SelectedVariation == EVariation.InviteFriend && m_MenuArgs.OpponentInfo == null)
                    {
                        m_ReadyButton.interactable = false;
                    }
                    else
                    {
                        m_ReadyButton.interactable = !obj.Locked;
                    }
                    if (m_MenuArgs.SelectedVariation == EVariation.Matchmaking || (m_MenuArgs.SelectedVariation == EVariation.InviteFriend && m_MenuArgs.OpponentInfo != null))
                    {
                        FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.ChangeCommander(obj.Item, m_MenuArgs.OpponentInfo.Id);
                    }
                    break;
                case CommanderEdit.Player:
                    m_PlayerCommanderDetails.ShowDetails(obj.Item, m_MenuArgs.SelectedGameMode, true, obj.Locked);
                    m_LockCommanderButton.interactable = !obj.Locked;
                    if (m_MenuArgs.SelectedVariation != EVariation.VsAI)
                    {
                        FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.ChangeCommander(obj.Item, m_MenuArgs.OpponentInfo.Id);
                    }
                    break;
                case CommanderEdit.Opponent:
                    m_OpponentCommanderDetails.ShowDetails(obj.Item, m_MenuArgs.SelectedGameMode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the first index of name in m_Commanders, or 0 when the name is not there.
        /// </summary>
        int GetCommanderIndex(string name)
        {
            for (int i = 0; i < m_Commanders.Length; i++)
            {
                if (m_Commanders[i] == name)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Puts the edited side back to its committed commander, then returns to Standby and ends
        /// the edit. _ChangeState runs while m_CommanderEdit still holds the old mode.
        /// </summary>
        public void OnCancelCommanderSelection()
        {
            switch (m_CommanderEdit)
            {
                case CommanderEdit.None:
                    break;
                case CommanderEdit.Player:
                    m_PlayerCommanderDetails.ShowDetails(m_CurrentPlayerCommanderId, m_MenuArgs.SelectedGameMode, true);
                    break;
                case CommanderEdit.Opponent:
                    m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);
                    break;
                default:
                    break;
            }
            _ChangeState(State.Standby);
            m_CommanderEdit = CommanderEdit.None;
        }

        /// <summary>
        /// Commits the scroll view's current item to the edited side; None and Player both set the
        /// player's commander. It then returns to Standby and ends the edit mode.
        /// </summary>
        public void OnLockCommanderClicked()
        {
            switch (m_CommanderEdit)
            {
                case CommanderEdit.None:
                    m_CurrentPlayerCommanderId = m_CommanderScrollView.CurrentScrollItem.Item;
                    m_PlayerCommanderDetails.ShowDetails(m_CurrentPlayerCommanderId, m_MenuArgs.SelectedGameMode, true);
                    break;
                case CommanderEdit.Player:
                    m_CurrentPlayerCommanderId = m_CommanderScrollView.CurrentScrollItem.Item;
                    m_PlayerCommanderDetails.ShowDetails(m_CurrentPlayerCommanderId, m_MenuArgs.SelectedGameMode, true);
                    break;
                case CommanderEdit.Opponent:
                    m_CurrentOpponentCommanderId = m_CommanderScrollView.CurrentScrollItem.Item;
                    m_OpponentCommanderDetails.ShowDetails(m_CurrentOpponentCommanderId, m_MenuArgs.SelectedGameMode);
                    break;
                default:
                    break;
            }
            _ChangeState(State.Standby);
            m_CommanderEdit = CommanderEdit.None;
        }

        /// <summary>
        /// The argument must be an enum name such as "Player" or "Opponent"; Enum.Parse throws
        /// ArgumentException otherwise, even when an edit is already running. A second edit request
        /// during an edit is ignored. The simulated click at the end syncs the details and lock
        /// button with the selected item.
        /// </summary>
        public void OnCommanderEditClicked(string player)
        {
            CommanderEdit cid = (CommanderEdit)Enum.Parse(typeof(CommanderEdit), player);

            if (m_CommanderEdit != CommanderEdit.None)
            {
                return;
            }

            m_CommanderEdit = cid;
            m_CommanderScrollView.SetSelectedCommander(m_CommanderEdit == CommanderEdit.Player ? m_CurrentPlayerCommanderId : m_CurrentOpponentCommanderId);
            _ChangeState(State.SelectingCommander);
            _OnCommanderClicked(m_CommanderScrollView.CurrentScrollItem);
        }
        #endregion

        /// <summary>
        /// Online games ask the server to cancel readiness and wait for its callback. AI games call
        /// the same callback at once, with a code of 0 and no data.
        /// </summary>
        public void OnCancelReady()
        {
            if (m_MenuArgs.SelectedVariation != EVariation.VsAI)
            {
                FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.CancelLobbyReady(_OnCancelCallback);
            }
            else
            {
                _OnCancelCallback(0, null);
            }
        }

        /// <summary>
        /// Ignores its arguments; it stops any countdown and sends the player back to commander
        /// selection.
        /// </summary>
        void _OnCancelCallback(int r, GSData d)
        {
            M.Log("HeadToHead", "_OnCancelCallback");
            if (m_CountdownRoutine != null)
            {
                StopCoroutine(m_CountdownRoutine);
            }
            m_CountdownRoutine = null;
            m_CountdownLabel.gameObject.SetActive(false);
            m_PlayerReady = false;
            _ChangeState(State.SelectingCommander);
        }


        /// <summary>
        /// A two-step confirm. In SelectingCommander it commits the scrolled commander and moves to
        /// Standby, where an AI game shows the difficulty choice. Every other game sets the state
        /// directly and calls itself once to reach the Standby branch. From Standby it marks the
        /// player ready, builds the Game and either goes to deployment (AI) or tells the server the
        /// lobby is ready.
        /// </summary>
        public void OnReadyClicked()
        {
            if (m_State == State.SelectingCommander)
            {
                m_CurrentPlayerCommanderId = m_CommanderScrollView.CurrentScrollItem.Item;
                if (m_MenuArgs.SelectedVariation != EVariation.VsAI || (m_MenuArgs.OpponentInfo != null && m_MenuArgs.OpponentInfo.IsFakeMPMatch))
                {
                    // skip the standby state, there is no difficulty to choose
                    m_State = State.Standby;
                    OnReadyClicked();
                }
                else
                {
                    _ChangeState(State.Standby);
                }
            }
            else if (m_State == State.Standby)
            {
                _ChangeState(State.Ready);
                m_PlayerReady = true;
                if (m_OpponentReady && m_PlayerReady)
                {
                    m_CancelReadyButton.interactable = false;
                }

                m_MenuArgs.SelectedCommanderId = m_CurrentPlayerCommanderId;
                m_MenuArgs.SelectedOpponentCommanderId = m_CurrentOpponentCommanderId;


                int aiDiff = -1;
                // The difficulty is the index of the first toggle that is on, in child order. It
                // stays -1 when no toggle is on. The Ready state has hidden the controller by now,
                // so inactive toggles are included.
                Toggle[] diffToggles = m_DifficultyController.GetComponentsInChildren<Toggle>(true);
                for (int i = 0; i < diffToggles.Length; i++)
                {
                    if (diffToggles[i].IsOn)
                    {
                        aiDiff = i;
                        break;
                    }
                }

                // The id sent as the third lobby-ready argument gets "_CLA" appended in Classic
                // mode, while the second argument keeps the plain id.
                string cId = m_MenuArgs.SelectedCommanderId;
                if (m_MenuArgs.SelectedGameMode == EGameMode.Classic)
                {
                    cId = cId + "_CLA";
                }

                GameModifiers gameMods = new GameModifiers
                {
                    ChainedShotsEnabled = true,
                    ShowNearMisses = false,
                    GridSize = 10,
                    DynamicAbilityCosts = false,
                    GameMode = m_MenuArgs.SelectedGameMode,
                    Variation = m_MenuArgs.SelectedVariation,
                    firstPlayerIdx = Random.Range(0, 2),
                    AIDiff = aiDiff
                };

                GamePlayer.ELogicType pType;
                if(gameMods.Variation == EVariation.VsAI)
                {
                    pType = GamePlayer.ELogicType.AI;
                }
                else
                {
                    pType = GamePlayer.ELogicType.Remote;
                }


                string arenaName = m_MenuArgs.SelectedArenaId;

                Game game = new Game(pType, gameMods, arenaName, m_MenuArgs.SelectedCommanderId, m_MenuArgs.SelectedOpponentCommanderId, m_MenuArgs.OpponentInfo);
                game.UIGameView = new UIGameView(game);
                FENLEREN.Singleton<FENLEREN.Debugging.DebugSystem>.Instance.Tracking.LogEvent($"Starting {m_MenuArgs.SelectedVariation}  game with arena {arenaName}, commander {m_MenuArgs.SelectedCommanderId}, opp commander {m_MenuArgs.SelectedOpponentCommanderId}");

                // Player slot 0 is the local player and takes the service's display name.
                game.players[0].playerdisplayName = FENLEREN.Singleton<GameSparksService>.Instance.playerDisplayName;
                m_MenuArgs.Game = game;


                // A fake match uses the turn time from the menu args in place of the default match
                // timer.
                if (m_MenuArgs.OpponentInfo != null && m_MenuArgs.OpponentInfo.IsFakeMPMatch)
                {
                    game.matchTimer.SetTimerValue(m_MenuArgs.TurnTime);
                }


                // An AI game starts deployment at once. Any other game waits for the server's
                // lobby-ready reply, which calls _GoToDeployMenu.
                if (m_MenuArgs.SelectedVariation == EVariation.VsAI)
                {
                    _GoToDeployMenu(0, null);
                }
                else
                {
                    FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.SetLobbyReady(m_MenuArgs.SelectedArenaId, m_MenuArgs.SelectedCommanderId, cId, _GoToDeployMenu);
                }

                _SaveInfo();
            }
        }

        /// <summary>
        /// HostGameCode callback: reads the "code" field from the response, then enables the share
        /// button and ends its loading display.
        /// </summary>
        public void EnableShareCodeButton(int arg1, GSData arg2)
        {
            M.Log("HeadToHead", arg2.JSON);
            codeToShare = arg2.GetString("code");
            m_ShareCodeButton.SetInteractable(true);
            m_ShareCodeButton.SetLoading(false);
            m_ShareCodeButton.SetCode(codeToShare);
        }

        /// <summary>
        /// From selection, leaving needs confirmation through a prompt. From Standby, only an AI
        /// game steps back to selection; in other states back does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            if(m_State == State.SelectingCommander)
            {
                Prompt p = Popup<Prompt>.Show(new PopupArgs(string.Empty, Utils.GetTranslation("PopUp/Text/Leave")), MenuAnimator.EAnimation.NoOverride) as Prompt;
                p.onYesCallback = _OnBackConfirmed;
            }
            else if (m_State == State.Standby)
            {
                if (m_MenuArgs.SelectedVariation == EVariation.VsAI)
                {
                    _ChangeState(State.SelectingCommander);
                }
            }
        }

        /// <summary>
        /// A fake match is relabelled Matchmaking so that leaving it returns to the main menu like
        /// a real online match, whereas an AI game only closes this menu. The lobby exit request
        /// goes to the server in both cases.
        /// </summary>
        void _OnBackConfirmed()
        {
            if(m_MenuArgs.OpponentInfo != null && m_MenuArgs.OpponentInfo.IsFakeMPMatch)
            {
                m_MenuArgs.SelectedVariation = EVariation.Matchmaking;
            }
            _Cleanup();
            FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.ExitLobby(null);

            if (m_MenuArgs.SelectedVariation == EVariation.VsAI)
            {
                Close();
            }
            else
            {
                MenuManager.Instance.ResetToMainMenu();
            }
        }

        /// <summary>
        /// Leaves the lobby with no confirmation prompt, following the same path as a confirmed
        /// back press.
        /// </summary>
        public void ForceExitOfH2H()
        {
            _OnBackConfirmed();
        }

        /// <summary>
        /// The translated invite text is formatted with the lobby code and handed to the native
        /// share sheet as plain text, then the invite is logged for analytics.
        /// </summary>
        public void OnShareButtonClicked()
        {
            NativeShare.Share(string.Format(Utils.GetTranslation("Invite Friends/Text/JoinGame"), codeToShare), null, null, string.Empty, "text/plain", true, "Select sharing app");
            AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("FriendInvite").AddParameter("Type", "Code"));
        }

        /// <summary>
        /// If the user is not logged in, this method is passed to Login as its callback, so it runs
        /// again after login and opens the friend list. Clearing m_FriendListPopup on dismiss makes
        /// late friend-load callbacks skip the closed popup.
        /// </summary>
        public void OnInviteClicked()
        {
            BattleshipFacebook facebookInstance = AppController.Instance.facebook;
            M.Log("Facebook"," OnInviteClicked: " + facebookInstance.IsLoggedIn);
            if (facebookInstance.IsLoggedIn)
            {

                m_FriendListPopup = Popup<FriendsListPopup>.Show(new PopupArgs(Utils.GetTranslation("Invite Friends/Text/InviteaFriend"), string.Empty), MenuAnimator.EAnimation.None) as FriendsListPopup;
                m_FriendListPopup.OnFriendEntryClicked = _OnFBFriendEntryPressed;
                m_FriendListPopup.OnPopupDismissed = () => { m_FriendListPopup = null; };

                facebookInstance.LoadFBFriends(_SetFBEntry, _SetNoFriends);
            }
            else
            {
                facebookInstance.Login(OnInviteClicked, null);
            }

        }


        /// <summary>
        /// With an invite already pending, the user must confirm before it is replaced. The confirm
        /// callback uses the id it was created with, and both paths close the friend list, create
        /// the friend match and log analytics.
        /// </summary>
        void _OnFBFriendEntryPressed(string id)
        {
            M.Log("Facebook","Send invite to " + id);
            if (!string.IsNullOrEmpty(m_CurrentInviteFBID))
            { // an invitation already exists
                Prompt p = Popup<Prompt>.Show(new PopupArgs(string.Empty, Utils.GetTranslation("PopUp/Text/CancelInvitation")), MenuAnimator.EAnimation.NoOverride) as Prompt;
                p.onYesCallback = () =>
                {
                    m_CurrentInviteFBID = id;
                    Popup<FriendsListPopup>.Hide(MenuAnimator.EAnimation.NoOverride);
                    FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.CreateFriendMatch(id, m_MenuArgs.SelectedGameMode, m_MenuArgs.SelectedArenaId, GSMatchmaking.EOPPTYPE.FB, _OnInviteSentCallback);
                    AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("FriendInvite").AddParameter("Type", "Facebook"));
                };

            }
            else
            {
                m_CurrentInviteFBID = id;
                Popup<FriendsListPopup>.Hide(MenuAnimator.EAnimation.NoOverride);
                FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.CreateFriendMatch(id, m_MenuArgs.SelectedGameMode, m_MenuArgs.SelectedArenaId, GSMatchmaking.EOPPTYPE.FB, _OnInviteSentCallback);
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("FriendInvite").AddParameter("Type", "Facebook"));
            }
        }

        /// <summary>
        /// Shows an "invite sent" notice whatever code the server returned.
        /// </summary>
        void _OnInviteSentCallback(int code, GSData data)
        {
            M.Log("GS.Matchmaking",data.JSON);
            InfoPopup p = Popup<InfoPopup>.Show(new PopupArgs(string.Empty, Utils.GetTranslation("PopUp/Text/InviteSent")), MenuAnimator.EAnimation.NoOverride) as InfoPopup;
        }

        void _SetNoFriends()
        {
            M.Log("Facebook","No friends found");
            if (m_FriendListPopup != null)
            {
                m_FriendListPopup.SetNoFriendsAvailable();
            }
        }

        /// <summary>
        /// Adds a friend entry to the open popup, flagging it when it matches the pending invite
        /// id.
        /// </summary>
        void _SetFBEntry(string id, string name, Sprite spr)
        {
            M.Log("Facebook", "fb friend: " + name);
            if (m_FriendListPopup != null)
            {
                m_FriendListPopup.CreateEntry(id, name, spr, !string.IsNullOrEmpty(m_CurrentInviteFBID) && m_CurrentInviteFBID == id);
            }

        }

        /// <summary>
        /// Product id is "commander_" plus the lower-cased commander id. For example, item "Alpha"
        /// buys "commander_alpha".
        /// </summary>
        public void OnPurchaseButtonClicked()
        {
            M.LogWarningF("UI.HeadToHeadMenu", "Fake purchase for {0} fleet.", m_CommanderScrollView.CurrentScrollItem.Item);
            IAPController.Instance.Purchase("commander_" + m_CommanderScrollView.CurrentScrollItem.Item.ToLower());
        }

        /// <summary>
        /// Only return code 0 is handled. The opponent fields sit two "data" levels deep in the
        /// response, and the joined friend becomes the opponent of an InviteFriend lobby that is
        /// re-entered on the arena sent by the server.
        /// </summary>
        public void OppJoinedGameCode(int retCode, GSData data)
        {
            switch (retCode)
            {
                case 0:
                    m_CurrentInviteFBID = null;
                    data = data.GetGSData("data").GetGSData("data");
                    string oppID = data.GetString("oppId");
                    string oppName = data.GetString("oppDName");
                    string arenaID = data.GetString("arena");
                    int oppRank = (int)data.GetInt("oppStars");
                    AvatarData avatar = new AvatarData(string.Empty, string.Empty);
                    GSData avatarData = data.GetGSData("oppAvatar");
                    avatar.Id = avatarData.GetString("id");
                    avatar.Url = avatarData.GetString("url");

                    m_MenuArgs.OpponentInfo = new OpponentInfo(oppID, oppName, oppRank, false, avatar);
                    m_MenuArgs.SelectedVariation = EVariation.InviteFriend;
                    _EnterHeadToHeadWithOpponent(arenaID);
                    break;
                case 1:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clearing the pending invite id lets the next friend entry be invited without the replace
        /// prompt.
        /// </summary>
        public void OppDeclinedInvite()
        {
            m_CurrentInviteFBID = null;
        }

        /// <summary>
        /// A Classic game stores the arena id with "Classic" appended, while the background uses
        /// the bare id. When another menu is on top, the menu stack is reset to this lobby before
        /// Show is called with the updated args.
        /// </summary>
        void _EnterHeadToHeadWithOpponent(string arenaId)
        {
            m_MenuArgs.SelectedArenaId = arenaId;
            if (m_MenuArgs.SelectedGameMode == EGameMode.Classic)
            {
                m_MenuArgs.SelectedArenaId += "Classic";
            }
            GameController.Instance.SetArenaBackground(arenaId, true);

            if (MenuManager.Instance.GetTopMenu(true) != this)
            {
                MenuManager.Instance.ResetToMenu<HeadToHeadMenu>();
            }
            Show(m_MenuArgs);
        }
        #endregion
    }
}
