/*
 * Coordinates a player's challenge life cycle on GameSparks by sitting between the UI and game
 * code and two helpers, GSMatchmaking and GSChallengeActions. Most public methods log and then
 * delegate to one of those helpers; incoming server messages arrive through the Received methods,
 * which update menus, popups or the match timer. The class keeps the current challenge id, clears
 * it whenever a new match search, hosted code or join begins, and sets it again when a challenge
 * is accepted, created or started. Responses to the requests sent here go through RequestResponse,
 * which turns each typed response into a return code plus an argument array. The local GamePlayer
 * must be set before a challenge is accepted, because the player is serialized into the accept
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battleship.Data;
using Battleship.UI;
using Battleship.UI.MenuSystem;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using FENLEREN;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.GameSparks
{
    public class GSChallenges
    {
        public delegate void OnActionRequestDelegate(GSMessage message);

        /// <summary>
        /// Settings for a standard challenge; _GetChallengeConfig fills it with fixed defaults.
        /// </summary>
        public struct ChallengeConfig
        {
            public string shortCode;
            public string accessType;
            public int gridSize;
            public DateTime expiryTime;
            public DateTime endTime;
            public List<string> opponentIds;
            public GameModifiers modifiers;
        }

        /// <summary>
        /// Used as the maximum response time, in milliseconds, for the accept-challenge request.
        /// </summary>
        public int requestTimout { get; private set; }
        public string currentChallengeId { get; private set; }
        public string oppCommander { get { return m_Matchmaking.oppCommander; } }

        private GSChallengeMessages m_ChallengeMessages = null;
        private PlayerModifiers m_PlayerModifiers;
        private GameModifiers m_GameModifiers;
        private GSMatchmaking m_Matchmaking = null;
        private GSChallengeActions m_Actions = null;
        private GamePlayer m_Player = null;

        /// <summary>
        /// The message listeners are registered here, so building this object rewires every
        /// challenge message type to a new GSChallengeMessages instance. Matchmaking and actions
        /// receive this object as their owner.
        /// </summary>
        public GSChallenges(int timeout)
        {
            requestTimout = timeout;
            currentChallengeId = null;
            m_ChallengeMessages = new GSChallengeMessages();
            m_ChallengeMessages.Init(this);
            m_Matchmaking = new GSMatchmaking(this);
            m_Actions = new GSChallengeActions(this);
        }

        public void SetOnActionRequestCallback(Action<GSMessage> callback)
        {
            m_Actions.SetOnActionRequestCallback(callback);
        }

        /// <summary>
        /// Return code 1 means the response had errors; it is only logged, and neither delegate is
        /// called. On success the code is 0. If responseBody is given, it receives [response,
        /// callback, args...]; otherwise callback receives [response, args...]. Example: extra args
        /// (a, b) with only a callback give callback(0, [response, a, b]).
        /// </summary>
        public void RequestResponse(
            GSTypedResponse response,
            Action<int, object[]> callback,
            Action<int, object[]> responseBody,
            params object[] args)
        {
            int ret = 1;
            if (response.HasErrors)
            {
                M.LogError("GS.Challenges", response.JSONString);
            }
            else
            {
                ret = 0;
                if (responseBody != null)
                {
                    var _args = new List<System.Object>();
                    _args.Add(response);
                    _args.Add(callback);
                    _args.AddRange(args);
                    responseBody(ret, _args.ToArray());
                }
                else if (callback != null)
                {
                    var _args = new List<System.Object>();
                    _args.Add(response);
                    _args.AddRange(args);
                    System.Object[] _resp = null;
                    if (_args != null)
                        _resp = _args.ToArray();
                    callback(ret, _resp);
                }
            }
        }

        public void ReceivedExitLobby(GSMessage message)
        {
            m_Matchmaking.ReceivedExitLobby(message);
        }

        public void ReceivedResetTimer(GSMessage message)
        {
            M.Log("GS.Challenges", "ReceivedResetTimer");
            // Expects a game to be running: it reads the match timer of the game the
            // GameController returns.
            Game game = Singleton<GameController>.Instance.GetGame();
            game.matchTimer.ResetTimer();
        }

        public void ReceivedOutOfTime(GSMessage message)
        {
            M.Log("GS.Challenges", "ReceivedOutOfTime");
            Game game = Singleton<GameController>.Instance.GetGame();
            GamePlayer current = game.GetCurrentPlayer();
            // This is a reference comparison against the player set through SetGamePlayer or
            // SetDeployReady; the local turn is force-ended only when that player is the current
            // player.
            if(current == m_Player)
            {
                // we just sync the time to match what server how much time is left, the end turn will do the rest
                game.matchTimer.SyncGSTime(message);
                ((Battleship.GameLogic.Player.HumanPlayerLogic)m_Player.Logic).ForceEndTurn();
            }
        }

        public void ReceivedOppLeftGameCode(GSMessage message)
        {
            Menu topMenu = MenuManager.Instance.GetTopMenu(true);
            // Exact type comparison, so a subclass of either menu matches neither branch and the
            // message has no effect.
            if (topMenu.GetType() == typeof(RewardsMenu))
            {
                (topMenu as RewardsMenu).OppDeclinedRematch();
            }
            else if (topMenu.GetType() == typeof(HeadToHeadMenu))
            {
                (topMenu as HeadToHeadMenu).OppDeclinedInvite();
                Popup<InfoPopup>.Show(new PopupArgs(string.Empty, Utils.GetTranslation("PopUp/Text/InvitationDeclined")));

                // After the invite is declined, matchmaking is asked to generate a new host code.
                m_Matchmaking.ReGenerateHostCode();
            }
        }

        public void AcceptChallenge(string code)
        {
            GameController gameController = Singleton<GameController>.Instance;
            // An existing game is ended first; the menu reset to MainMenu happens only when no
            // game is running. The join then proceeds in both cases.
            if (gameController.GetGame() != null)
            {
                //If a game currently exists we should kill it now
                gameController.EndGame();
            }
            else
            {
                MenuManager.Instance.ResetToMenu<MainMenu>(false);
            }
            this.JoinGameCode(code, this._ReceiveInviteCallback);
        }

        public void ReceivedInvite(GSMessage message)
        {
            // The opponent's name and the code both sit two levels deep, under data.data in the
            // message's base data.
            string oppDisplayName = message.BaseData.GetGSData("data").GetGSData("data").GetString("oppDisplayName");
            Prompt prompt = Popup<Prompt>.Show(new PopupArgs(string.Empty, string.Format(Utils.GetTranslation("PopUp/Text/InvitationReceived"), Utils.StandardizeFBDisplayName(oppDisplayName)))) as Prompt;

            string code = message.BaseData.GetGSData("data").GetGSData("data").GetString("code");
            // Both callbacks capture the code. Yes accepts the challenge by joining with that
            // code, and No reports to matchmaking that this player left the code, with no
            // callback.
            prompt.onYesCallback = () => { this.AcceptChallenge(code);  };
            prompt.onNoCallback = () => { this.m_Matchmaking.LeftGameCode(code, null); };
        }

        private void _ReceiveInviteCallback(int retCode, GSData data)
        {
            // Only return code 2 opens the head-to-head menu; this callback ignores every other
            // code.
            if (retCode == 2)
            {
                string oppId = data.GetGSData("opp").GetString("id");
                string oppName = data.GetGSData("opp").GetString("displayName");
                string arenaId = data.GetString("arena");
                string gameMode = data.GetString("gameMode");
                // GetInt returns a nullable int, so .Value throws if oppStars is missing; the
                // Enum.Parse below likewise throws if gameMode is not an EGameMode name.
                int oppStars = data.GetInt("oppStars").Value;

                AvatarData oppAvatar = new AvatarData(string.Empty, string.Empty);
                GSData oppGSAvatar = data.GetGSData("oppAvatar");
                oppAvatar.Id = oppGSAvatar.GetString("id");
                oppAvatar.Url = oppGSAvatar.GetString("url");
                MenuArgs menuArgs = new MenuArgs
                {
                    OpponentInfo = new OpponentInfo(oppId, oppName, oppStars, false, oppAvatar),
                    SelectedGameMode = (EGameMode)Enum.Parse(typeof(EGameMode), gameMode),
                    SelectedVariation = EVariation.InviteFriend,
                    SelectedArenaId = arenaId,
                };

                _EnterHeadToHeadWithOpponent(menuArgs);
            }
        }

        private void _EnterHeadToHeadWithOpponent(MenuArgs menuArgs)
        {
            if (menuArgs.SelectedGameMode == EGameMode.Classic)
            {
                // The Classic mode uses a separate arena variant, named by a suffix: the arena id
                // "Arena1" becomes "Arena1Classic" before the background is set and the menu
                // opens.
                menuArgs.SelectedArenaId += "Classic";
            }

            Singleton<GameController>.Instance.SetArenaBackground(menuArgs.SelectedArenaId, true);
            HeadToHeadMenu.Show(menuArgs);
        }

        public void ReceivedCancelInvite(GSMessage message)
        {
            ReceivedOppLeftGameCode(message);
        }

        public void ReceivedOppJoinedGameCode(GSMessage message)
        {
            HeadToHeadMenu headToHeadMenu = MenuManager.Instance.GetMenu<HeadToHeadMenu>();
            GSData gsMessage = message.ScriptData;
            M.Log("GS.Challenges", message.JSONString);
            // Passes 0 as the return code together with the whole base data, and not only the
            // script data.
            headToHeadMenu.OppJoinedGameCode(0, message.BaseData);
        }

        public void ReceivedChangeOppCommander(GSMessage message)
        {
            m_Matchmaking.ChangeOppCommander(message);
        }

        public void ReceivedOppLobbyReady(GSMessage message)
        {
            m_Matchmaking.SetOppLobbyReady(message);
        }

        public void ReceivedOppDeployReady(GSMessage message)
        {
            m_Matchmaking.SetOppDeployReady(message);
        }

        public void ChangeCommander(string id, string oppId)
        {
            m_Matchmaking.ChangeCommander(id, oppId);
        }

        public void ExitLobby(Action<int, GSData> callback)
        {
            M.Log("GS.Challenges", "ExitLobby");
            m_Matchmaking.ExitLobby(callback);
        }

        public void AcceptChallengeRequest(ChallengeIssuedMessage obj)
        {
            M.Log("GS.Challenges", "AcceptChallengeRequest");
            // When the message carries errors, the challenge id stays as it was and no accept
            // request is sent.
            if (obj == null || obj.HasErrors)
            {
                M.LogErrorF("GS.Challenges", "AcceptChallengeRequest errors: {0}",
                    obj.Errors.JSON);
            }
            else
            {
                string cid = obj.Challenge.ChallengeId;
                M.Log("GS.Challenges", "accepted challenge: " + cid);
                // The id is recorded and given to matchmaking before the request is sent, so
                // IsOnChallenge is already true while the accept is in flight.
                currentChallengeId = cid;

                m_Matchmaking.SetChallenge(cid);

                AcceptChallengeRequest request = new AcceptChallengeRequest();
                GSRequestData request_data = new GSRequestData();
                GSRequestData request_json = new GSRequestData();
                // The script data has the shape {"json": {"player2": <m_Player as JSON>}}, so
                // m_Player must already be set by SetGamePlayer or SetDeployReady.
                request_data.Add("json", (request_json));
                request_json.Add("player2", JsonUtility.ToJson(m_Player));

                request.SetChallengeInstanceId(cid);
                request.SetScriptData(request_data);
                request.SetMaxResponseTimeInMillis(requestTimout);
                // Marked durable so that the GameSparks SDK keeps the request and sends it again
                // after a reconnect.
                request.SetDurable(true);
                request.Send((response) =>
                {
                    // With no responseBody, _AcceptChallengeCallback receives (0, [response]) on
                    // success and is not called on error.
                    RequestResponse(
                        response,
                        _AcceptChallengeCallback,
                        null);
                });
            }
        }

        public void SetGamePlayer(GamePlayer p)
        {
            m_Player = p;
        }

        private void _AcceptChallengeCallback(int retCode, System.Object[] arg2)
        {
            M.Log("GS.Challenges", "_AcceptChallengeCallback");
            // Success needs no further step here; the game continues when the challenge-started
            // message arrives.
            if (retCode == 0)
            {
            }
            else
            {
                M.LogErrorF("GS.Challenges", "_AcceptChallengeCallback error code: {0}",
                    retCode);
            }
        }

        public void ChallengeStarted(ChallengeStartedMessage obj)
        {
            M.Log("GS.Challenges", "ChallengeStarted");
            currentChallengeId = obj.Challenge.ChallengeId;

            // The game data is read from the path challenge.scriptData.game in the message's base
            // data and passed to matchmaking.
            GSData data = obj.BaseData.GetGSData("challenge").GetGSData("scriptData").GetGSData("game");
            m_Matchmaking.ChallengeStarted(data);
        }

        // MATCHMAKING HELPERS
        private ChallengeConfig _GetChallengeConfig(GameModifiers modifiers)
        {
            // Both the end time and the expiry time are one day after the moment of the call, in
            // local time.
            return new ChallengeConfig
            {
                shortCode = "StandardChallenge",
                accessType = "PUBLIC",
                gridSize = 10,
                opponentIds = null,
                modifiers = modifiers,
                endTime = DateTime.Now + TimeSpan.FromDays(1),
                expiryTime = DateTime.Now + TimeSpan.FromDays(1)
            };
        }

        public void CreateChallenge(GameModifiers modifiers, PlayerModifiers playerModifiers)
        {
        }

        private void _CreateChallenge(ChallengeConfig config)
        {
        }

        private void _CreateChallengeCallback(int retCode, System.Object[] r)
        {
            M.Log("GS.Challenges", "_CreateChallengeCallback");
            if (retCode == 0)
            {
                // RequestResponse places the typed response first in the argument array, so r[0]
                // is the create response.
                CreateChallengeResponse response = r[0] as CreateChallengeResponse;
                currentChallengeId = response.BaseData.GetString("challengeInstanceId");
                M.LogF("GS.Challenges", "current challenge is {0}", new object[] { currentChallengeId });
            }
            else
            {
                M.LogErrorF("GS.Challenges", "_CreateChallengeCallback error code: {0}",
                    retCode);
            }
        }

        public void DoMatchmaking(EGameMode gameMode, Action<int, GSData> callback)
        {
            M.Log("GS.Challenges", "DoMatchMaking");
            // Clearing the id first makes IsOnChallenge return false for the whole search, until a
            // challenge is accepted or started again.
            currentChallengeId = null;

            m_Matchmaking.DoMatchmaking(gameMode, m_PlayerModifiers, callback);
        }

        public void HostGameCode(EGameMode gameMode, string arenaId, Action<int, GSData> callback)
        {
            M.Log("GS.Challenges", "HostGameCode");
            currentChallengeId = null;

            // A hosted code game uses opponent type CODE, passes true, and gives "none" in place
            // of an opponent id. RematchFriend below instead passes GS, false and the known
            // opponent's GameSparks id.
            m_Matchmaking.HostGameCode(gameMode, arenaId, callback, GSMatchmaking.EOPPTYPE.CODE, true, "none");
        }

        public void RematchFriend(string oppGSId, EGameMode gameMode, string arenaId, Action<int, GSData> callback)
        {
            M.Log("GS.Challenges", "RematchFriend");
            currentChallengeId = null;

            m_Matchmaking.HostGameCode(gameMode, arenaId, callback, GSMatchmaking.EOPPTYPE.GS, false, oppGSId);
        }

        public void JoinGameCode(string code, Action<int, GSData> callback)
        {
            M.Log("GS.Challenges", "JoinGameCode");
            currentChallengeId = null;
            m_Matchmaking.JoinGameCode(code, m_PlayerModifiers, callback);
        }

        public void CancelMatchmaking()
        {
            M.Log("GS.Challenges", "CancelMatchmaking");
            m_Matchmaking.CancelMatchmaking();
        }

        public void SetLobbyReady(string arenaId, string playerCommanderId, string playerFleetId, Action<int, GSData> callback)
        {
            M.Log("GS.Challenges", "SetLobbyReady");
            // Lobby readiness is accepted only while matchmaking is in the FindOpp phase. The
            // arena, fleet and commander are stored in the player modifiers before they are sent,
            // so later steps such as SetDeployReady send them again.
            if (m_Matchmaking.phase == GSMatchmaking.EMATCHMAKING.FindOpp)
            {
                m_PlayerModifiers.arenaDesc = arenaId;
                m_PlayerModifiers.fleetDesc = playerFleetId;
                m_PlayerModifiers.commanderId = playerCommanderId;

                m_Matchmaking.SetLobbyReady(m_PlayerModifiers, callback);
            }
            else
            {
                M.LogWarning("GS.Challenges", "SetLobbyReady invalid state: " + m_Matchmaking.phase);
            }
        }

        public void CancelLobbyReady(Action<int, GSData> callback)
        {
            M.Log("GS.Challenges", "CancelLobbyReady");
            m_Matchmaking.CancelLobbyReady(callback);
        }

        public void CancelDeployReady(Action<int, GSData> callback)
        {
            M.Log("GS.Challenges", "CancelDeployReady");
            m_Matchmaking.CancelDeployReady(callback);
        }

        public void SetDeployReady(GamePlayer player, Action<int, GSData> callback, Action<int, GSData> challStartCallback)
        {
            M.Log("GS.Challenges", "SetDeployReady");
            // Deploy readiness is accepted only after lobby readiness. The given player becomes
            // m_Player, which later decides turn ownership in ReceivedOutOfTime.
            if (m_Matchmaking.phase == GSMatchmaking.EMATCHMAKING.LobbyReady)
            {
                m_Player = player;
                m_Matchmaking.SetDeployReady(player, m_PlayerModifiers, callback, challStartCallback);
            }
            else
            {
                M.LogWarning("GS.Challenges", "SetDeployReady invalid state: " + m_Matchmaking.phase);
            }
        }

        public void UpdateChallenge(Action<int, object[]> callback)
        {
            // Without a current challenge nothing is sent, and the callback is never called.
            if (string.IsNullOrEmpty(currentChallengeId))
            {
                return;
            }

            LogEventRequest request = new LogEventRequest();
            // Sent as a durable GameUpdate event that carries the current challenge id as its cid
            // attribute; the response goes to the callback through RequestResponse.
            request.SetEventKey("GameUpdate");
            request.SetDurable(true);
            request.SetEventAttribute("cid", currentChallengeId);
            request.Send((response) =>
            {
                RequestResponse(
                    response,
                    callback,
                    null);
            });
        }

        public void DoActionRequest(string cid, string actionId, string json, Action<int, object[]> callback)
        {
            M.Log("GS.Challenges", "DoActionRequest " + cid + " " + actionId);
            m_Actions.DoActionRequest(cid, actionId, json, callback);
        }

        public void ReceivedActionRequest(GSMessage message)
        {
            m_Actions.ReceivedActionRequest(message);
        }

        public void SendAckRequest(string cid, string mid, int midx)
        {
            M.Log("GS.Challenges", "_SendAckRequest " + cid + " " + mid);
            m_Actions.SendAckRequest(cid, mid, midx);
        }

        public bool IsMatchmaking()
        {
            // Any phase other than None counts as matchmaking, so the lobby-ready and deploy-ready
            // phases count too.
            return m_Matchmaking.phase != GSMatchmaking.EMATCHMAKING.None;
        }

        public bool IsOnChallenge()
        {
            // An empty string would count as being on a challenge here, but only null counts as
            // not being on one.
            return currentChallengeId != null;
        }

        public void CreateFriendMatch(string id, EGameMode gameMode, string arenaId, GSMatchmaking.EOPPTYPE friendType, Action<int, GSData> cb)
        {
            M.Log("GS.Challeges", "CreateFriendMatch " + friendType.ToString());
            currentChallengeId = null;

            // The caller chooses the opponent type and id, and true is always passed, as in
            // HostGameCode.
            m_Matchmaking.HostGameCode(gameMode, arenaId, cb, friendType, true, id);
        }
    }
}
