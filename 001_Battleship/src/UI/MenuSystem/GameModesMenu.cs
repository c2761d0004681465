/*
 * Takes the player's choice between classic and commander mode and sends them on according to the
 * variation already stored in the shared menu arguments. Solo play goes straight to arena
 * selection. Invite-a-friend goes there only while connected. Matchmaking opens a matchmaking
 * popup, hooks its cancel event and asks the challenges handler to find an opponent. On a
 * successful match, or when a simulated match is entered directly, the opponent, arena and
 * variation are written into the same arguments object and the head-to-head screen opens.
 */
using Battleship.Data;
using Battleship.GameSparks;
using GameSparks.Core;
using FENLEREN;
using TMPro;
using UnityEngine;

namespace Battleship.UI.MenuSystem
{
    public class GameModesMenu : Menu<GameModesMenu>
    {
        /// <summary>
        /// The object passed to Show and cast in Setup. Every handler changes it and hands it to
        /// the next menu, so later screens read the mode, variation, opponent and arena chosen
        /// here.
        /// </summary>
        private MenuArgs m_MenuArgs;

        [SerializeField]
        private TextMeshProUGUI m_Title;

        public object GameSparksService { get; private set; }

        // ================== //

        public static void Show(MenuArgs args = null)
        {
            Open(args);
        }

        protected override void Setup()
        {
            // Becomes null when Show got no arguments or a non-MenuArgs object, so callers opening
            // this menu are expected to pass a MenuArgs.
            m_MenuArgs = m_BaseArgs as MenuArgs;
        }

        public static void Hide()
        {
            Close();
        }

        public void OnClassicModeSelected()
        {
            // The mode is stored before branching because every destination (arena picker,
            // matchmaking request, head-to-head) reads it from the arguments.
            m_MenuArgs.SelectedGameMode = EGameMode.Classic;

            // In solo play (VsAI) the mode goes straight to arena picking and needs no
            // connection check.
            if (m_MenuArgs.SelectedVariation == EVariation.VsAI)
            {
                ArenaSelectionMenu.Show(m_MenuArgs);
            }
            else
            {
                // Online variations need a live connection; without one only the lost-connection
                // popup appears and this menu stays open.
                if (ConnectionManager.Instance.connected)
                {
                    if (m_MenuArgs.SelectedVariation == EVariation.Matchmaking)
                    {
                        var popupArgs = new PopupArgs("Matchmaking", "Matchmaking");
                        var popup = Popup<MatchmakingPopup>.Show(popupArgs) as MatchmakingPopup;
                        popup.StartMatchmaking();

                        // Pairs with the unsubscribe in _MatchMakingCancel.
                        Menu<MatchmakingPopup>.Instance.OnCancel += _MatchMakingCancel;

                        // The result arrives later through _MatchMakingCallback, and the popup
                        // stays up until that callback reports success or failure.
                        Singleton<GameSparksService>.Instance.gsChallengesHandler.DoMatchmaking(m_MenuArgs.SelectedGameMode,
                            _MatchMakingCallback);
                    }
                    else if (m_MenuArgs.SelectedVariation == EVariation.InviteFriend)
                    {
                        ArenaSelectionMenu.Show(m_MenuArgs);
                    }
                }
                else
                {
                    ConnectionManager.Instance.LostConnectionPopup();
                }
            }
        }

        /// <summary>
        /// Same routing as classic mode, differing only in the stored mode.
        /// </summary>
        public void OnCommanderModeSelected()
        {
            m_MenuArgs.SelectedGameMode = EGameMode.Commanders;

            if (m_MenuArgs.SelectedVariation == EVariation.VsAI)
            {
                ArenaSelectionMenu.Show(m_MenuArgs);
            }
            else
            {
                if (ConnectionManager.Instance.connected)
                {
                    if (m_MenuArgs.SelectedVariation == EVariation.Matchmaking)
                    {
                        var popupArgs = new PopupArgs("Matchmaking", "Matchmaking");
                        var popup = Popup<MatchmakingPopup>.Show(popupArgs) as MatchmakingPopup;
                        popup.StartMatchmaking();

                        Menu<MatchmakingPopup>.Instance.OnCancel += _MatchMakingCancel;

                        Singleton<GameSparksService>.Instance.gsChallengesHandler.DoMatchmaking(m_MenuArgs.SelectedGameMode,
                            _MatchMakingCallback);
                    }
                    else if (m_MenuArgs.SelectedVariation == EVariation.InviteFriend)
                    {
                        ArenaSelectionMenu.Show(m_MenuArgs);
                    }
                }
                else
                {
                    ConnectionManager.Instance.LostConnectionPopup();
                }
            }
        }

        /// <summary>
        /// Cancels the search and detaches itself, so a later matchmaking run does not end up with
        /// a second cancel handler.
        /// </summary>
        private void _MatchMakingCancel()
        {
            Singleton<GameSparksService>.Instance.gsChallengesHandler.CancelMatchmaking();
            Menu<MatchmakingPopup>.Instance.OnCancel -= _MatchMakingCancel;
        }

        private void _MatchMakingCallback(int retCode, GSData data)
        {
            // Codes other than Success and Failure are ignored, leaving the popup as it is.
            switch (retCode)
            {
                case ((int) EGSMatchMaking.Success):
                    Menu<MatchmakingPopup>.Instance.Success();
                    var opponentId = data.GetGSData("opp").GetString("id");
                    var opponentName = data.GetGSData("opp").GetString("displayName");
                    var arena = data.GetString("arena");
                    // Value on a missing nullable int throws, so the success payload must contain
                    // oppStars.
                    var opponentStars = data.GetInt("oppStars").Value;

                    var oppAvatar = new AvatarData(string.Empty, string.Empty);
                    var oppAvatarGSData = data.GetGSData("oppAvatar");
                    oppAvatar.Id = oppAvatarGSData.GetString("id");
                    oppAvatar.Url = oppAvatarGSData.GetString("url");

                    m_MenuArgs.OpponentInfo = new OpponentInfo(opponentId, opponentName, opponentStars, false,
                        oppAvatar);

                    // Set again because EnterFakeMPMatch writes VsAI into this same arguments
                    // object.
                    m_MenuArgs.SelectedVariation = EVariation.Matchmaking;
                    m_MenuArgs.SelectedArenaId = arena;

                    _EnterHeadToHeadWithOpponent(arena);
                    break;
                case (int) EGSMatchMaking.Failure:
                    Menu<MatchmakingPopup>.Instance.Failure();
                    break;
            }
        }

        /// <summary>
        /// The opponent has no id and is flagged true in OpponentInfo. Stars are the user's stars
        /// plus 0 to 9 (the integer Random.Range excludes its maximum), clamped to 0..1000: 995
        /// gives 995 to 1004, capped at 1000.
        /// </summary>
        public void EnterFakeMPMatch(string oppName, string arena, float timer)
        {
            var oppStars = AppController.Instance.User.stars + Random.Range(0, 10);
            oppStars = Mathf.Clamp(oppStars, 0, 1000);

            m_MenuArgs.OpponentInfo = new OpponentInfo(string.Empty, oppName, oppStars, true, new AvatarData(string.Empty, string.Empty));
            m_MenuArgs.SelectedVariation = EVariation.VsAI;

            m_MenuArgs.TurnTime = timer;

            _EnterHeadToHeadWithOpponent(arena);
        }

        private void _EnterHeadToHeadWithOpponent(string arenaId)
        {
            m_MenuArgs.SelectedArenaId = arenaId;

            if (m_MenuArgs.SelectedGameMode == EGameMode.Classic)
            {
                // Only the stored id gets the suffix, so arena "X" is saved as "XClassic" while
                // the background call below still uses "X".
                m_MenuArgs.SelectedArenaId += "Classic";
            }

            Singleton<GameController>.Instance.SetArenaBackground(arenaId, true);
            HeadToHeadMenu.Show(m_MenuArgs);
        }
    }
}
