// Stands in for the GameSparks server, as one on which this player is the only one online.
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameSparks.Core
{
    /// <summary>
    /// Answers each request with the fields the game reads: no second player is ever online.
    /// </summary>
    internal static class GSLocalServer
    {
        /// <summary>
        /// Turn time the server gives a match, in milliseconds.
        /// </summary>
        private const int k_TurnTimeMillis = 30000;

        private static string s_PlayerId;
        private static string s_DisplayName;
        private static string s_HostedCode;
        private static bool s_Searching;
        private static System.Random s_Random = new System.Random(0);

        internal static void _Reset()
        {
            s_PlayerId = null;
            s_DisplayName = null;
            s_HostedCode = null;
            s_Searching = false;
        }

        internal static GSData Handle(GSData request)
        {
            string requestClass = request.GetString("@class");
            string responseClass = requestClass.Replace("Request", "Response");
            switch (requestClass)
            {
                case ".DeviceAuthenticationRequest":
                    return _DeviceAuthentication(request.GetString("deviceId"));
                case ".FacebookConnectRequest":
                case ".SteamConnectRequest":
                    // No social sign-in service is reached, so no token is ever valid.
                    return _Error(".AuthenticationResponse", "accessToken", "NOTAUTHENTICATED");
            }
            if (s_PlayerId == null)
            {
                return _Error(responseClass, "authentication", "NOTAUTHORIZED");
            }
            switch (requestClass)
            {
                case ".ChangeUserDetailsRequest":
                    s_DisplayName = request.GetString("displayName") ?? s_DisplayName;
                    return _Answer(responseClass, null);
                case ".SocialDisconnectRequest":
                    return _Answer(responseClass, new JObject { ["displayName"] = s_DisplayName });
                case ".AcceptChallengeRequest":
                    // Only another player could have issued the challenge, and there is none.
                    return _Error(responseClass, "challengeInstanceId", "INVALID");
                case ".GooglePlayBuyGoodsRequest":
                    // The server holds no store key, so no signature verifies.
                    return _Error(".BuyVirtualGoodResponse", "verificationError", "1");
                case ".AccountDetailsRequest":
                    // Goods are only credited for a verified purchase, and none verifies.
                    GSData details = _Answer(responseClass, null);
                    details.m_Data["userId"] = s_PlayerId;
                    details.m_Data["displayName"] = s_DisplayName;
                    details.m_Data["virtualGoods"] = new JObject();
                    return details;
                case ".ConsumeVirtualGoodRequest":
                    return _Error(responseClass, "quantity", "INSUFFICIENT_QUANTITY");
                case ".LogEventRequest":
                    return _Answer(responseClass, _LogEvent(request));
            }
            return _Answer(responseClass, null);
        }

        private static GSData _DeviceAuthentication(string deviceId)
        {
            string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(deviceId ?? string.Empty)));
            string tag = hash.Substring(0, 6);
            s_PlayerId = hash.Substring(0, 24).ToLowerInvariant();
            // Codes, bots and arenas are drawn the same way each run of this device.
            s_Random = new System.Random(Convert.ToInt32(hash.Substring(0, 7), 16));
            s_DisplayName = s_DisplayName ?? "Player" + tag;
            GSData response = _Answer(".AuthenticationResponse", new JObject { ["userName"] = "User" + tag });
            response.m_Data["userId"] = s_PlayerId;
            response.m_Data["displayName"] = s_DisplayName;
            response.m_Data["newPlayer"] = !File.Exists(_SavePath());
            return response;
        }

        private static JObject _LogEvent(GSData request)
        {
            switch (request.GetString("eventKey"))
            {
                case "MatchmakingAction":
                    return new JObject { ["json"] = _Matchmaking(request.GetString("action"), request.GetGSData("json") ?? new GSData()) };
                case "GameUpdate":
                    JObject status = new JObject { [s_PlayerId] = new JObject { ["status"] = "online" } };
                    return new JObject { ["status"] = status };
                case "SaveData":
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(_SavePath(), request.GetString("save") ?? "{}");
                    return new JObject();
                case "LoadData":
                    string save = File.Exists(_SavePath()) ? File.ReadAllText(_SavePath()) : "{}";
                    return new JObject { ["save"] = save };
            }
            // ActionRequest, AckRequest, SetPlayerReadyRequest and the rest are acknowledged.
            return new JObject();
        }

        private static JObject _Matchmaking(string action, GSData json)
        {
            JObject answer = new JObject { ["action"] = action, ["result"] = 0 };
            switch (action)
            {
                case "find_opp":
                    // The first call starts a search; the next finds nobody (result 1), and the answer gives
                    // what the game's own fake online match reads: an opponent's name, an arena, a turn time.
                    if (!s_Searching)
                    {
                        s_Searching = true;
                        break;
                    }
                    s_Searching = false;
                    List<string> arenas = json._GetStringList("arenas");
                    answer["result"] = 1;
                    answer["fakeOpp"] = "Guest" + s_Random.Next(1000, 10000);
                    answer["arena"] = arenas.Count > 0 ? arenas[s_Random.Next(arenas.Count)] : string.Empty;
                    answer["timer"] = k_TurnTimeMillis;
                    break;
                case "host_game_code":
                    s_HostedCode = s_HostedCode ?? s_Random.Next(1000, 10000).ToString();
                    answer["result"] = 2;
                    answer["code"] = s_HostedCode;
                    break;
                case "join_game_code":
                    // No other player hosts a lobby, so every code is unknown: no result is given,
                    // which the client reads as a refusal.
                    answer.Remove("result");
                    answer["code"] = json.GetString("code");
                    answer["error"] = "UNKNOWN_CODE";
                    break;
                case "lobby_ready":
                    // No opponent is ever in the lobby to be ready too (result 0: still waiting).
                    break;
                case "deploy_ready":
                    // There is no opponent to deploy against.
                    answer["result"] = 2;
                    answer["ready"] = false;
                    answer["timer"] = k_TurnTimeMillis;
                    break;
                case "deploy_cancel_ready":
                    answer["ready"] = false;
                    break;
                case "cancel_matchmaking":
                case "exit_lobby":
                    s_Searching = false;
                    answer["result"] = action == "cancel_matchmaking" ? 1 : 0;
                    break;
            }
            return answer;
        }

        private static string _SavePath()
        {
            return Path.Combine(Application.persistentDataPath, "gamesparks_" + s_PlayerId + ".json");
        }

        private static GSData _Answer(string responseClass, JObject scriptData)
        {
            JObject data = new JObject { ["@class"] = responseClass };
            if (scriptData != null)
            {
                data["scriptData"] = scriptData;
            }
            return new GSData(data);
        }

        private static GSData _Error(string responseClass, string key, string value)
        {
            GSData response = _Answer(responseClass, null);
            response.m_Data["error"] = new JObject { [key] = value };
            return response;
        }
    }
}
