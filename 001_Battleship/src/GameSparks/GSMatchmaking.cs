/*
 * Runs the online matchmaking flow as a sequence of "MatchmakingAction" log events sent to
 * GameSparks. Each response goes through GSChallenges.RequestResponse into _MatchmakingCallback,
 * which dispatches on the action echoed back by the server. Public entry points set the phase,
 * store the caller's callback and sync two request counters. Responses and retries that arrive
 * after a newer request or a cancel are dropped. While the server reports "waiting", the stored
 * request is re-sent every 3 seconds. Opponent messages about commander and ready state are
 * forwarded to the menus, and a non-null challenge id blocks every request from being sent.
 */
using System.Collections;
using System;
using System.Collections.Generic;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks.RT;

using UnityEngine;

using FENLEREN.Debugging;
using FENLEREN.Utils;

using Battleship;
using Battleship.Data;
using Battleship.UI;
using Battleship.UI.MenuSystem;

using TMPro;

namespace Battleship.GameSparks
{
    // ------------------------------------------------------------------------------------------------------------------------------------
    //
    public class GSMatchmaking 
    {
        private const string            LOG_TAG = "GS.Matchmaking";

        /// <summary>
        /// Supplies response parsing and the IsMatchmaking and IsOnChallenge state checks.
        /// </summary>
        private GSChallenges            m_Challenges;
        // matchmaking
        private GSRequestData           m_MatchmakingData;              // needed to retry
        /// <summary>
        /// Staleness guard: starting a request sets both counters to the same value, and
        /// CancelMatchmaking bumps only m_RequestSent. Example: after a search both are 4; a cancel
        /// makes sent 5 and received 4, so any later response or retry is ignored until the next
        /// entry point resyncs them.
        /// </summary>
        private int                     m_RequestSent = 0;
        private int                     m_RequestReceived = 0;         // only process latest request.
       // [retry]
        private string                  m_Request;
        private GSData                  m_OppGSData;
        /// <summary>
        /// Receives (code, data): 0 on success, 1 on cancellation, or the raw server result for
        /// joins. It is cleared after a cancellation and when a challenge starts.
        /// </summary>
        private Action<int, GSData>     m_Callback = null;
        /// <summary>
        /// Invoked at most once, by ChallengeStarted.
        /// </summary>
        private Action<int, GSData>     m_ChallStartCallback = null;
        /// <summary>
        /// When set, _SendMatchMakingRequest sends nothing. The search entry points clear it so
        /// their own request can go out.
        /// </summary>
        private string                  m_ChallengeId;

        public EMATCHMAKING             phase { get; private set; }
        public string                   currentChallengeId { get; private set; }
        /// <summary>
        /// Updated by ChangeOppCommander messages and reset to null when a new search begins.
        /// </summary>
        public string                   oppCommander { get; private set; }

        public GSMatchmaking(GSChallenges c)
        {
            m_Challenges = c;            
        }

        /// <summary>
        /// Starts an open search over every available arena with reset false. The "find_opp" reply
        /// is handled by _FindOppResponse.
        /// </summary>
        public void DoMatchmaking(EGameMode gameMode, PlayerModifiers p, Action<int, GSData> callback)
        {
            M.Log(LOG_TAG, "DoMatchMaking");
            oppCommander = null;
            phase = EMATCHMAKING.FindOpp;
            m_Callback = callback;
            ++m_RequestSent;
            // Syncing the counters marks this as the current request whose responses are
            // processed.
            m_RequestReceived = m_RequestSent;

            m_ChallengeId = null;   //  clear any residual

            // matchmaking
            GamePlayer player1 = new GamePlayer {
                playerId = global::FENLEREN.Singleton<GameSparksService>.Instance.playerId,
                playerdisplayName = global::FENLEREN.Singleton<GameSparksService>.Instance.playerDisplayName,
            };
            // The player is serialized with JsonUtility and nested under the "json" key of the
            // request.
            var json = new GSRequestData(JsonUtility.ToJson(player1));
            var request = new GSRequestData();
            request.Add("json", json);
            request.Add("reset", false);
            request.Add("arenas", Utils.GetAvailableArenas());
            request.Add("gameMode", gameMode);
            _SendMatchMakingRequest("find_opp", request);

            global::FENLEREN.Singleton<CoroutineExecutor>.Instance.StartCoroutine(_FakeMMTimer());
        }

    IEnumerator _FakeMMTimer ()
        {
            yield return new WaitForSeconds(17f);
        }

        // code matchmaking
        public void ReGenerateHostCode()
        {
            // Re-hosts with the game mode and arena saved by the last HostGameCode call, as a CODE
            // game with reset true. It reports to HeadToHeadMenu.EnableShareCodeButton.
            M.Log(LOG_TAG, "ReGenerateHostCode");

            var callback = new Action<int, GSData>(MenuManager.Instance.GetMenu<HeadToHeadMenu>().EnableShareCodeButton);

            HostGameCode(m_GameMode, m_ArenaId, callback, EOPPTYPE.CODE, true);
        }


        /// <summary>
        /// Returns true on the first call only and false on every call after that.
        /// </summary>
        private bool _FirstSessionGame ()
        {
            if (m_FirstSessionGame)
            {
                m_FirstSessionGame = false;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hosts a game other players join by code or invite. The mode and arena are saved for
        /// ReGenerateHostCode, and the reply is handled by _HostGameCodeResponse.
        /// </summary>
        public void HostGameCode (EGameMode gameMode, string arenaId, Action<int, GSData> callback, EOPPTYPE oppType, bool reset, string code = "none")
        {
            M.Log(LOG_TAG, "HostGameCode");
            oppCommander = null;
            phase = EMATCHMAKING.FindOpp;
            m_Callback = callback;
            ++m_RequestSent;
            m_RequestReceived = m_RequestSent;

            m_ChallengeId = null;   //  clear any residual

            m_GameMode = gameMode;
            m_ArenaId = arenaId;

            // matchmaking
            GamePlayer player1 = new GamePlayer {
                playerId = global::FENLEREN.Singleton<GameSparksService>.Instance.playerId,
                playerdisplayName = global::FENLEREN.Singleton<GameSparksService>.Instance.playerDisplayName,
            };
            var json = new GSRequestData(JsonUtility.ToJson(player1));

            var request = new GSRequestData();
            request.Add("json", json);
            request.Add("reset", reset);

            string[] arenaIds;
            // A given arena restricts the search to that arena alone; null or empty falls back to
            // all available arenas.
            if (!string.IsNullOrEmpty(arenaId))
                arenaIds = new string[] { arenaId };
            else
                arenaIds = Utils.GetAvailableArenas();

            request.Add("arenas", arenaIds);
            request.Add("gameMode", gameMode);

            // Adds the invite code under a key chosen by opponent type; for example, FB adds
            // "fbInvite". CODE adds no invite key.
            switch (oppType)
            {
                case EOPPTYPE.FB:
                    request.Add("fbInvite", code);
                    break;
                case EOPPTYPE.GS:
                    request.Add("gsInvite", code);
                    break;
                case EOPPTYPE.STEAM:
                    request.Add("steamInvite", code);
                    break;
                default:
                    break;
            }

            _SendMatchMakingRequest("host_game_code", request);
        }


        /// <summary>
        /// Remembered from the last HostGameCode call so a code can be regenerated with the same
        /// settings.
        /// </summary>
        private EGameMode m_GameMode;
        private string m_ArenaId = null;

        /// <summary>
        /// Picks which invite key HostGameCode adds to the request.
        /// </summary>
        public enum EOPPTYPE
        {
            CODE,
            FB,
            GS,
            STEAM,
        }
        /// <summary>
        /// Consumed by _FirstSessionGame.
        /// </summary>
        private bool            m_FirstSessionGame = true;

    /// <summary>
    /// Phases move FindOpp, then LobbyReady, then DeployReady. Cancel, exit and challenge start
    /// return to None, and the cancel-ready calls step back one phase.
    /// </summary>
    public enum EMATCHMAKING
    {
        None = 0,
        FindOpp,
        LobbyReady,
        DeployReady,

        Count,
    };

        /// <summary>
        /// Joins a hosted game by its code with an empty arena list. The server's raw result is
        /// passed to the callback by _JoinGameCodeResponse.
        /// </summary>
        public void JoinGameCode(string gameCode, PlayerModifiers p, Action<int, GSData> callback)
        {
            M.Log(LOG_TAG, "JoinGameCode " + gameCode);
            oppCommander = null;
            phase = EMATCHMAKING.FindOpp;
            m_Callback = callback;
            ++m_RequestSent;
            m_RequestReceived = m_RequestSent;

            m_ChallengeId = null;   //  clear any residual

            // matchmaking
            GamePlayer player1 = new GamePlayer {
                playerId = global::FENLEREN.Singleton<GameSparksService>.Instance.playerId,
                playerdisplayName = global::FENLEREN.Singleton<GameSparksService>.Instance.playerDisplayName,
            };
            var json = new GSRequestData(JsonUtility.ToJson(player1));
            var request = new GSRequestData();
            request.Add("json", json);
            request.Add("reset", false);
            request.Add("arenas", new string[0]);
            request.Add("code", gameCode);
            _SendMatchMakingRequest("join_game_code", request);
        }

        /// <summary>
        /// Sends reset true. The dispatcher has no case for "left_game_code", so its reply reaches
        /// no handler.
        /// </summary>
        public void LeftGameCode(string gameCode, Action<int, GSData> callback)
        {
            M.Log(LOG_TAG, "LeftGameCode");
            oppCommander = null;
            phase = EMATCHMAKING.FindOpp;
            m_Callback = callback;
            ++m_RequestSent;
            m_RequestReceived = m_RequestSent;

            m_ChallengeId = null;   //  clear any residual

            // matchmaking
            GamePlayer player1 = new GamePlayer {
                playerId = global::FENLEREN.Singleton<GameSparksService>.Instance.playerId,
                playerdisplayName = global::FENLEREN.Singleton<GameSparksService>.Instance.playerDisplayName,
            };
            var json = new GSRequestData(JsonUtility.ToJson(player1));
            var request = new GSRequestData();
            request.Add("json", json);
            request.Add("reset", true);
            request.Add("arenas", new string[0]);
            request.Add("code", gameCode);
            _SendMatchMakingRequest("left_game_code", request);
        }

        /// <summary>
        /// Neither the callback nor the counters are touched, and the dispatcher has no
        /// "exit_lobby" case.
        /// </summary>
        public void ExitLobby(Action<int, GSData> callback)
        {
            M.Log(LOG_TAG, "ExitLobby");
            phase = EMATCHMAKING.None;
            _SendMatchMakingRequest("exit_lobby", new GSRequestData());
        }

        /// <summary>
        /// Acts only while matchmaking: it cancels, then shows a popup whose close returns to the
        /// main menu.
        /// </summary>
        public void ReceivedExitLobby(GSMessage message)
        {
            M.Log(LOG_TAG, "ExitLobby message received");
            if (m_Challenges.IsMatchmaking())
            {
                CancelMatchmaking();
                InfoPopup.ShowPopup(string.Empty, Utils.GetTranslation("PopUp/Text/OpponentLeftTheGame", false), _ForceLobbyExit);
            }
        }

        /// <summary>
        /// Closes the opponent-left popup and returns to the main menu.
        /// </summary>
        void _ForceLobbyExit ()
        {
            Popup<InfoPopup>.Hide(MenuAnimator.EAnimation.NoOverride);

            MenuManager.Instance.ResetToMainMenu();
        }

        /// <summary>
        /// The "lobby_ready" reply is retried every 3 seconds until the server reports both players
        /// ready.
        /// </summary>
        public void SetLobbyReady(PlayerModifiers p, Action<int, GSData> callback)
        {
            M.Log(LOG_TAG, "SetLobbyReady");
            phase               = EMATCHMAKING.LobbyReady;
            m_Callback          = callback;
            ++m_RequestSent;
            m_RequestReceived   = m_RequestSent;
            _SendMatchMakingRequest("lobby_ready", new GSRequestData());
        }

        /// <summary>
        /// Fire-and-forget: it does not change the phase, the callback or the counters.
        /// </summary>
        public void ChangeCommander(string commanderId, string oppId)
        {
            M.Log(LOG_TAG, "Change commander: " + commanderId);
            _SendMatchMakingRequest("change_commander", new GSRequestData().AddString("commander", commanderId).AddString("oppId", oppId));
        }

        /// <summary>
        /// Steps the phase back to FindOpp and stops coroutines through CoroutineExecutor before
        /// sending.
        /// </summary>
        public void CancelLobbyReady (Action<int, GSData> callback)
        {
            M.Log(LOG_TAG, "CancelLobbyReady");
            phase               = EMATCHMAKING.FindOpp;
            m_Callback          = callback;
            ++m_RequestSent;
            m_RequestReceived   = m_RequestSent;
            CoroutineExecutor.Instance.GlobalStopAllCoroutines();
            _SendMatchMakingRequest("lobby_cancel_ready", new GSRequestData());
        }

        /// <summary>
        /// Steps the phase back to LobbyReady and stops coroutines through CoroutineExecutor before
        /// sending.
        /// </summary>
        public void CancelDeployReady(Action<int, GSData> callback)
        {
            M.Log(LOG_TAG, "CancelDeployReady");
            phase = EMATCHMAKING.LobbyReady;
            m_Callback = callback;
            ++m_RequestSent;
            m_RequestReceived = m_RequestSent;
            CoroutineExecutor.Instance.GlobalStopAllCoroutines();
            _SendMatchMakingRequest("deploy_cancel_ready", new GSRequestData());
        }

        /// <summary>
        /// Marks the local fleet as deployed. Only the player JSON and the modifiers of a default
        /// ChallengeConfig are sent; the config's other fields stay local.
        /// </summary>
        public void SetDeployReady(GamePlayer player, PlayerModifiers p, Action<int, GSData> callback, Action<int, GSData> challStartCallback)
        {
            M.Log(LOG_TAG, "SetDeployReady");
            phase               = EMATCHMAKING.DeployReady;
            m_Callback          = callback;
            m_ChallStartCallback= challStartCallback;
            ++m_RequestSent;
            m_RequestReceived   = m_RequestSent;

            // matchmaking end point
            GSChallenges.ChallengeConfig c = new GSChallenges.ChallengeConfig() {
                shortCode = "StandardChallenge",
                accessType = "PUBLIC",
                gridSize = 10,
                opponentIds = null,
                endTime = DateTime.Now + TimeSpan.FromDays(1),
                expiryTime = DateTime.Now + TimeSpan.FromDays(1),
            };

            GSRequestData data = new GSRequestData();
            // The caller's player object is changed in place to carry the signed-in id and display
            // name.
            player.playerId = global::FENLEREN.Singleton<GameSparksService>.Instance.playerId;
            player.playerdisplayName = global::FENLEREN.Singleton<GameSparksService>.Instance.playerDisplayName;
            data.Add("player1", JsonUtility.ToJson(player));
            data.Add("modifiers", JsonUtility.ToJson(c.modifiers));
            _SendMatchMakingRequest("deploy_ready", data);
        }

        /// <summary>
        /// Clearing m_Callback means later matchmaking replies reach no caller, and the
        /// challenge-start callback fires once.
        /// </summary>
        public void ChallengeStarted(GSData gameData)
        {
            M.Log(LOG_TAG, "ChallengeStarted");
            m_Callback = null;
            phase = EMATCHMAKING.None;
            if (m_ChallStartCallback != null)
            {
                m_ChallStartCallback(0, gameData);
                m_ChallStartCallback = null;
            }
        }

        /// <summary>
        /// Only m_RequestSent is bumped, so even this request's own reply fails the counter check
        /// in _MatchmakingCallback and is ignored. Pending retries are also skipped.
        /// </summary>
        public void CancelMatchmaking()
        {
            M.Log(LOG_TAG, "CancelMatchmaking");
            phase = EMATCHMAKING.None;
            ++m_RequestSent;
            var cancelRequestData = new GSRequestData();
            GamePlayer player1 = new GamePlayer{
                playerId = global::FENLEREN.Singleton<GameSparksService>.Instance.playerId
            };
            string json = JsonUtility.ToJson(player1);
            cancelRequestData.Add("player1", json);
            CoroutineExecutor.Instance.GlobalStopAllCoroutines();
            _SendMatchMakingRequest("cancel_matchmaking", cancelRequestData);
        }

        public void SetChallenge(string challId)
        {
            m_ChallengeId       = challId;
        }

        /// <summary>
        /// Drops the data kept for retries and reports code 1 to the caller once, then clears the
        /// callback.
        /// </summary>
        void _CancelledMatchMaking(GSData json)
        {
            m_MatchmakingData   = null;

            if (m_Callback != null)
            {
                m_Callback(1, json);
                m_Callback = null;
            }
        }

        /// <summary>
        /// Stores the action and data so _RetryMatchMaking can resend them. The event waits up to
        /// 10 seconds for a reply and is sent as durable.
        /// </summary>
        void _SendMatchMakingRequest(string action, GSRequestData json)
        {
            // matchmaking aborted if this is a challenge game
            if (m_ChallengeId != null)
            {
                M.Log(LOG_TAG, "_SendMatchMakingRequest " + m_ChallengeId);
                return;
            }
            else
            {
                M.Log(LOG_TAG, "_SendMatchMakingRequest challenge is null");

            }

            m_MatchmakingData = json;
            m_Request = action;
            new LogEventRequest()
                .SetMaxResponseTimeInMillis(10000)
                .SetEventKey("MatchmakingAction")
                .SetDurable(true)
                .SetEventAttribute("action", action)
                .SetEventAttribute("json", json)
                .SetEventAttribute("challengeShortCode", "StandardChallenge")    // 2 players challenge
                .SetEventAttribute("minPlayers", 2)
                .Send((response) =>
                {
                    M.Log(LOG_TAG, "_SendMatchMakingRequest " + response.JSONString);
                    m_Challenges.RequestResponse(response, _MatchmakingCallback, null);
                });
        }

        /// <summary>
        /// Resends only if no newer request or cancel happened since. It sets reset to false first,
        /// so a HostGameCode sent with reset true is retried without the reset.
        /// </summary>
        void _RetryMatchMaking()
        {
            if (m_RequestSent == m_RequestReceived)
            {
                M.Log(LOG_TAG, "_RetryMatchMaking");
                m_MatchmakingData.AddBoolean("reset", false);
                _SendMatchMakingRequest(m_Request, m_MatchmakingData);
            }
            else
            {
                M.Log(LOG_TAG, "ignored _RetryMatchMaking");
            }
        }

        /// <summary>
        /// Stale replies are dropped first. A server result of -1 stops processing, and everything
        /// else is routed by the echoed action name.
        /// </summary>
        void _MatchmakingCallback(int retCode, object[] r)
        {
            M.Log(LOG_TAG, "_MatchmakingCallback " + m_RequestSent + "#" + m_RequestReceived);
            if (m_RequestSent != m_RequestReceived)
            {
                return;
            }
            if (retCode == 0)
            {
                var logEventResponse = r[0] as LogEventResponse;

                M.Log(LOG_TAG, logEventResponse.JSONString);

                var json = logEventResponse.ScriptData.GetGSData("json");
                int? scriptOutcome = json.GetInt("result");
                if (scriptOutcome.HasValue && (scriptOutcome.Value == -1))
                {
                    return;
                }

                var action = json.GetString("action");
                switch (action)
                {
                    case "host_game_code":
                        _HostGameCodeResponse(json);
                        break;
                    case "join_game_code":
                        _JoinGameCodeResponse(json);
                        break;
                    case "find_opp":
                        _FindOppResponse(json);
                        break;
                    case "lobby_ready":
                        _LobbyReadyResponse(json);
                        break;
                    case "lobby_cancel_ready":
                        _LobbyCancelReadyResponse(json);
                        break;
                    case "deploy_ready":
                        _DeployReadyResponse(json);
                        break;
                    case "deploy_cancel_ready":
                        _DeployCancelReadyResponse(json);
                        break;
                    case "cancel_matchmaking":
                        _CancelResponse(json);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A transport or request error is treated as a cancellation, reporting code 1 with
                // empty data.
                _CancelResponse(new GSData());
                M.LogErrorF(LOG_TAG, "_CreateChallengeCallback error code: {0}", retCode);
            }
        }

        void _JoinGameCodeResponse(GSData json)
        {
            // A missing result becomes -1, which is passed to the caller as is.
            int result = json.GetInt("result").HasValue ? json.GetInt("result").Value : -1;
            M.Log(LOG_TAG, "_JoinGameCodeResponse " + result);
            M.Log(LOG_TAG, "_JoinGameCodeResponse " + json.JSON);

            if (m_Callback != null)
            {
                // The callback is kept, so any later join reply reaches the same caller.
                m_Callback(result, json);
            }
        }

        void _HostGameCodeResponse(GSData json)
        {
            int result = json.GetInt("result").HasValue ? json.GetInt("result").Value : -1;
            M.Log(LOG_TAG, "_HostGameCodeResponse " + result);
            M.Log(LOG_TAG, "_HostGameCodeResponse " + json.JSON);
            // Result 1 is a cancellation and 2 is success; any other result is ignored.
            switch (result)
            {
            case 1:
                M.Log(LOG_TAG, "cancel match response");
                _CancelledMatchMaking(json);
                break;
            case 2:
                if (m_Callback != null)
                {
                    m_Callback(0, json);
                }
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// The payload is nested under data.data. oppCommander is stored even for the local
        /// player's own message, but only the other player's change updates the menu.
        /// </summary>
        public void ChangeOppCommander (GSMessage json)
        {
            GSData data = json.BaseData.GetGSData("data").GetGSData("data");
            string commander = data.GetString("commander");
            string playerId = data.GetString("playerId");

            oppCommander = commander;

            if (playerId != global::FENLEREN.Singleton<GameSparksService>.Instance.playerId)
            {
                MenuManager.Instance.GetMenu<HeadToHeadMenu>().ChangeOppCommander (commander);
            }
        }

        /// <summary>
        /// Forwards the other player's lobby ready flag to HeadToHeadMenu; echoes of the local
        /// player are ignored.
        /// </summary>
        public void SetOppLobbyReady(GSMessage json)
        {
            M.Log(LOG_TAG, "SetOppLobbyReady");
            GSData data = json.BaseData.GetGSData("data").GetGSData("data");
            string playerId = data.GetString("playerId");
            bool ready = data.GetBoolean("ready").Value;

            if (playerId != global::FENLEREN.Singleton<GameSparksService>.Instance.playerId)
            {
                MenuManager.Instance.GetMenu<HeadToHeadMenu>().SetOppLobbyReady(ready);
            }
        }

        /// <summary>
        /// Forwards the other player's deploy ready flag to FleetDeploymentMenu; echoes of the
        /// local player are ignored.
        /// </summary>
        public void SetOppDeployReady(GSMessage json)
        {
            M.Log(LOG_TAG, "SetOppDeployReady");
            GSData data = json.BaseData.GetGSData("data").GetGSData("data");
            string playerId = data.GetString("playerId");
            bool ready = data.GetBoolean("ready").Value;

            if (playerId != global::FENLEREN.Singleton<GameSparksService>.Instance.playerId)
            {
                MenuManager.Instance.GetMenu<FleetDeploymentMenu>().SetOppDeployReady(ready);
            }
        }

        void _CancelResponse(GSData json)
        {
            M.Log(LOG_TAG, "cancel match response");
            _CancelledMatchMaking(json);
        }

        void _FindOppResponse(GSData json)
        {
            global::FENLEREN.Singleton<CoroutineExecutor>.Instance.StopCoroutine(_FakeMMTimer());

            int resultId            = json.GetInt("result").HasValue ? json.GetInt("result").Value : -1;
            M.Log(LOG_TAG, "find opponent response " + resultId);
            // Result 0 means still searching and retries in 3 seconds. 1 cancels and starts a
            // match against a fake opponent. 2 means an opponent was found.
            switch (resultId)
            {
                case 0:
                    CoroutineExecutor.Instance.DelayedExecute(_RetryMatchMaking, 3f);
                    break;
                case 1:
                    M.Log(LOG_TAG, "cancel match response");
                    _CancelledMatchMaking(json);
                    phase = EMATCHMAKING.None;
                    // Runs after the caller has already received code 1.
                    _FakeMPMatch(json);
                    break;
                case 2:
                    if (m_Callback != null)
                    {
                        m_Callback(0, json);
                    }
                    break;
                default:
                    break;
            }
        }

        void _FakeMPMatch(GSData json)
        {
            string fakeOpp  = json.GetString("fakeOpp");
            string arena    = json.GetString("arena");
            // The server timer is in milliseconds; for example, 5000 becomes 5 seconds.
            float timer     = json.GetInt("timer").Value / 1000.0f;

            M.Log(LOG_TAG, "fake opp: " + fakeOpp + " arena: " + arena + " timer: " + timer);

            MenuManager.Instance.GetMenu<GameModesMenu>().EnterFakeMPMatch(fakeOpp, arena, timer);
        }

        void _LobbyReadyResponse(GSData json)
        {
            int resultId            = json.GetInt("result").HasValue ? json.GetInt("result").Value : -1;
            M.Log(LOG_TAG, "Set lobby ready response " + resultId);
            // Any result other than 1 is retried after 3 seconds.
            if (resultId == 1)  // both players are in lobby ready state, can load the game
            {
                if (m_Callback != null)
                {
                    m_Callback(0, json);
                }
            }
            else
            {
                CoroutineExecutor.Instance.DelayedExecute(_RetryMatchMaking, 3f);
            }
        }

        /// <summary>
        /// Reports success to the caller without checking the result.
        /// </summary>
        void _LobbyCancelReadyResponse(GSData json)
        {
            if (m_Callback != null)
            {
                m_Callback(0, json);
            }
        }

        /// <summary>
        /// Reports success to the caller without checking the result.
        /// </summary>
        void _DeployCancelReadyResponse(GSData json)
        {
            if (m_Callback != null)
            {
                m_Callback(0, json);
            }
        }

        /// <summary>
        /// While matchmaking, the match timer is set from the reply. Result 0 retries, 2 means the
        /// opponent left, and 1 needs nothing more. Outside both matchmaking and a challenge, the
        /// search is cancelled.
        /// </summary>
        void _DeployReadyResponse(GSData json)
        {
            if (m_Challenges.IsMatchmaking())
            {
                int resultId = json.GetInt("result").HasValue ? json.GetInt("result").Value : -1;
                M.Log(LOG_TAG, "Set deploy ready response " + resultId);

                global::FENLEREN.Singleton<GameController>.Instance.GetGame().matchTimer.SetTimerValue(json.GetInt("timer").Value / 1000.0f);

                if (resultId == 0)
                {
                    CoroutineExecutor.Instance.DelayedExecute(_RetryMatchMaking, 3f);
                }
                else if (resultId == 2)
                {
                    InfoPopup.ShowPopup(string.Empty, Utils.GetTranslation("PopUp/Text/OpponentLeftTheGame", false), _ForceLobbyExit);
                    CancelMatchmaking();
                }
            }
            else if (!m_Challenges.IsOnChallenge())
            {
                CancelMatchmaking();
            }
        }
        // ------------------------------------------------------------
    }
}
