/*
 * Lets the player either create a friend lobby or join one by typing a code on the touch-screen
 * keyboard. OnCreateLobbyClicked sets the lobby code to "create" and moves to the game-modes menu.
 * OnJoinLobbyClicked opens a number-pad keyboard that Update polls each frame; an accepted code
 * goes to _JoinLobby, which shows a waiting popup and sends the code to the GameSparks challenges
 * handler. _GameCodeLobbyCallback then either fills the shared menu args with the opponent and
 * opens the head-to-head menu (code 2) or marks the popup as failed (code -1). m_UserCanceled
 * links the popup's cancel handler to that callback, so a reply that arrives after a cancel is
 * dropped.
 */
using UnityEngine;
using Battleship.GameSparks;

namespace Battleship.UI.MenuSystem
{
    public class InviteFriendMenu : Menu<InviteFriendMenu>
    {
        /// <summary>
        /// Caller's args as cast in Setup; the join callback and the create button write into this
        /// same object and pass it on to the next menu.
        /// </summary>
        private MenuArgs m_MenuArgs;
        /// <summary>
        /// Set only while a join-code keyboard is open; Update polls it and clears it once a code
        /// is accepted.
        /// </summary>
        private TouchScreenKeyboard m_Keyboard;
        /// <summary>
        /// Reset at the start of each join attempt and set by the popup's cancel handler;
        /// _GameCodeLobbyCallback returns early while it is true.
        /// </summary>
        private bool m_UserCanceled;

        /// <summary>
        /// Replaced by translated text in Setup. It is the keyboard's starting text, its length is
        /// stripped from typed input, and input equal to it counts as no entry.
        /// </summary>
        private string PLACEHOLDER = "Friend Lobby Code";
        private string m_LobbyCode = "0000";
        private JoinFriendGamePopup m_JoinFriendGamePopup;

        // ================================================================================================================
        // PUBLIC ---------------------------------------------------------------------------------------------------------

        public static void Show(MenuArgs args = null)
        {
            Open(args, MenuAnimator.EAnimation.NoOverride);
        }

        // ----------------------------------------------------------------------------------------------------------------

        protected override void Setup()
        {
            m_MenuArgs = m_BaseArgs as MenuArgs;

            PLACEHOLDER = Utils.GetTranslation("Invite Friends/Text/LobbyCode");
        }

        // ----------------------------------------------------------------------------------------------------------------

        public static void Hide()
        {
            Close(MenuAnimator.EAnimation.NoOverride);
        }

        // ================================================================================================================
        // MONOBEHAVIOUR --------------------------------------------------------------------------------------------------

        private void OnEnable()
        {
            
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void Update()
        {
            // Unity TouchScreenKeyboard bug workaround

            if (m_Keyboard != null)
            {
                // While the keyboard is up, anything longer than the placeholder loses its first
                // PLACEHOLDER.Length characters. With the 17-character default, "Friend Lobby
                // Code1" becomes "1"; after that the text is short enough to be left alone.
                if (m_Keyboard.status == TouchScreenKeyboard.Status.Visible)
                {
                    if (m_Keyboard.text.Length > PLACEHOLDER.Length)
                    {
                        m_Keyboard.text = m_Keyboard.text.Substring(PLACEHOLDER.Length);
                    }
                }

                // Input is read only after the keyboard reports done and is no longer shown.
                if (m_Keyboard.done && m_Keyboard.status != TouchScreenKeyboard.Status.Visible)
                {
                    var input = m_Keyboard.text;
                    
                    // A canceled keyboard, or one still holding the placeholder, is ignored;
                    // m_Keyboard is left set, so this check runs again each frame with no effect.
                    if (m_Keyboard.wasCanceled == false && input != PLACEHOLDER)
                    {
                        FENLEREN.Debugging.M.Log("UI.Menu.InviteFriend", "Input was: " + input);

                        // Cleared before joining so the next frame cannot submit the same code a
                        // second time.
                        m_Keyboard = null;
                                                
                        _JoinLobby(input);
                    }
                }
            }
        }

        // ================================================================================================================
        // PRIVATE --------------------------------------------------------------------------------------------------------

        private void _JoinLobby(string code)
        {
            // Clears a cancel left over from an earlier attempt, which would otherwise drop this
            // attempt's reply.
            m_UserCanceled = false;

            // The popup is shown and its cancel handler is hooked up before the request is sent,
            // so a cancel is caught even if the reply comes back quickly.
            m_JoinFriendGamePopup = Popup<JoinFriendGamePopup>.Show(new PopupArgs(string.Empty, string.Empty), MenuAnimator.EAnimation.NoOverride) as JoinFriendGamePopup;
            m_JoinFriendGamePopup.OnCancel += _OnUserJoinCancel;
            m_JoinFriendGamePopup.JoinFriendGame();

            GameSparksService.Instance.gsChallengesHandler.JoinGameCode(code, _GameCodeLobbyCallback);
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void _OnUserJoinCancel()
        {
            // Hides the waiting popup and sets the flag that makes _GameCodeLobbyCallback ignore
            // any reply still on its way.
            Popup<JoinFriendGamePopup>.Hide(MenuAnimator.EAnimation.NoOverride);
            m_JoinFriendGamePopup = null;
            m_UserCanceled = true;
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void _GameCodeLobbyCallback(int retCode, global::GameSparks.Core.GSData data)
        {
            // If the user has canceled, we don't go on
            if (m_UserCanceled)
                return;

            // Only codes 2 and -1 are handled; any other code leaves the waiting popup as it is.
            switch (retCode)
            {
                case 2:
                    Menu<JoinFriendGamePopup>.Close(MenuAnimator.EAnimation.NoOverride);

                    // Reads the opponent's id and display name from the "opp" object, plus the
                    // arena id and "oppStars". Calling .Value on the nullable result throws if
                    // "oppStars" is missing.
                    var oppUserId = data.GetGSData("opp").GetString("id");
                    var oppUserDisplayName = data.GetGSData("opp").GetString("displayName");
                    var arenaId = data.GetString("arena");
                    var oppElo = data.GetInt("oppStars").Value;

                    Data.AvatarData opAvatarData = new Data.AvatarData();
                    var avatarData = data.GetGSData("oppAvatar");
                    opAvatarData.Id = avatarData.GetString("id");
                    opAvatarData.Url = avatarData.GetString("url");

                    m_MenuArgs.OpponentInfo = new Data.OpponentInfo(oppUserId, oppUserDisplayName, oppElo, false, opAvatarData);
                    m_MenuArgs.SelectedVariation = Data.EVariation.InviteFriend;
                    _EnterHeadToHeadWithOpponent(arenaId);

                    break;
                case -1:
                    // The popup may already be closed, so the failure state is shown only if an
                    // instance still exists.
                    if (Menu<JoinFriendGamePopup>.Instance != null)
                    {
                        Menu<JoinFriendGamePopup>.Instance.Failure();
                    }

                    break;
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void _EnterHeadToHeadWithOpponent(string arenaId)
        {
            // In Classic mode the stored id gets a suffix, so "arena1" becomes "arena1Classic".
            // The background is still set from the unsuffixed arenaId.
            m_MenuArgs.SelectedArenaId = arenaId;

            if (m_MenuArgs.SelectedGameMode == Data.EGameMode.Classic)
                m_MenuArgs.SelectedArenaId += "Classic";

            GameController.Instance.SetArenaBackground(arenaId, true);

            HeadToHeadMenu.Show(m_MenuArgs);
        }

        private void _Cleanup()
        {
            // Doing nothing on purpose
        }

        //==========// BUTTONS //==========

        // ----------------------------------------------------------------------------------------------------------------

        public void OnCreateLobbyClicked()
        {
            // The "create" lobby code goes with the args to the game-modes menu.
            m_MenuArgs.LobbyCode = "create";
            GameModesMenu.Show(m_MenuArgs);
            _Cleanup();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public void OnJoinLobbyClicked()
        {
            // Opens a number pad prefilled with the placeholder. Where selection is supported, the
            // whole placeholder is selected so typing replaces it. Elsewhere, typed digits are
            // appended after it, and Update strips it off.
            m_Keyboard = TouchScreenKeyboard.Open(PLACEHOLDER, TouchScreenKeyboardType.NumberPad, false, false, false, false);

            if (m_Keyboard != null && m_Keyboard.canSetSelection)
                m_Keyboard.selection = new RangeInt(0, PLACEHOLDER.Length);
        }
    }
}
