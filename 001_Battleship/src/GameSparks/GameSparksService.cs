/*
 * Connects the game to the GameSparks backend: sign-in, player identity, and the messages
 * exchanged during a challenge. Init creates a GSAuth and a GSChallenges that share a 5000 ms
 * request timeout, and routes every incoming GameSparks message through one handler. That handler
 * updates the server time, filters action messages by index, and dispatches on extCode to the
 * challenges handler. GSAuth listens for the SDK's availability and authentication events, signs
 * in by device once connected, and keeps user and display names in PlayerPrefs. GSChallengeActions
 * sends action and ready events, resends a failed one, and after a success sends the next request
 * waiting in its queue.
 */
namespace Battleship.GameSparks
{
	using System;
	using System.Collections.Generic;
	using global::GameSparks.Api;
	using global::GameSparks.Api.Messages;
	using FENLEREN;
	using FENLEREN.Debugging;
	using UnityEngine;
	using UnityEngine.Networking;

	/// <summary>
	/// Singleton entry point; Init must run before the player properties or SetGamePlayer are used,
	/// since they read gsAuth and gsChallengesHandler, which Init creates.
	/// </summary>
	public class GameSparksService : Singleton<GameSparksService>
	{
		/// <summary>
		/// Passed to every request built by GSAuth and GSChallenges as the maximum response time.
		/// </summary>
		private const int GS_REQUEST_TIMEOUT_MILLIS = 5000;

		/// <summary>
		/// Starts as the local UTC clock in Init and is replaced by the server's clock whenever a
		/// message carries serverTime.
		/// </summary>
		public DateTime serverTimeUTC { get; private set; }

		public GSChallenges gsChallengesHandler { get; private set; }
		public GSAuth gsAuth { get; private set; }

		public string playerId { get { return gsAuth.playerId; } }
		public string playerDisplayName { get { return gsAuth.playerDisplayName; } }
		public string playerUserName { get { return gsAuth.playerUserName; } }

		/// <summary>
		/// Index of the last accepted ActionRequest message; -1 means none yet, so after
		/// ClearMessages the next accepted index must be 0.
		/// </summary>
		private int m_Messages = -1;

		public void Init()
		{
			M.Log("GS.Service", "Init");

			ClearMessages();

			serverTimeUTC = DateTime.UtcNow;

			// Plain assignment, so this handler replaces any earlier one for all GameSparks
			// messages.
			GSMessageHandler._AllMessages = _HandleGameSparksMessageReceived;

			gsAuth = new GSAuth(GS_REQUEST_TIMEOUT_MILLIS);
			gsChallengesHandler =
			new GSChallenges(GS_REQUEST_TIMEOUT_MILLIS);

			// Consent changes switch the GameSparks credentials to the ones GDPRController holds.
			GDPRController.Instance.UpdateUserConsentEvent += _UpdateUserConsentEvent;
		}

		private void _UpdateUserConsentEvent(bool consent)
		{
			// When consent is withdrawn, the Facebook link is dropped first; SocialDisconnect also
			// clears the use_facebook preference, so later device sign-ins do not reconnect
			// Facebook.
			if (!consent)
			{
				gsAuth.SocialDisconnect();
			}

			// reAuth is true, so if the secret really changes, the SDK is reset and the device
			// signs in again under the new credentials.
			gsAuth.UpdateUserCredentials(GDPRController.Instance.credentialsName, GDPRController.Instance.credentialsSecret, true);
		}

		private void _HandleGameSparksMessageReceived(GSMessage message)
		{
			string className = (string)message.JSONData["@class"];
			string extCode = message.BaseData.GetString("extCode");

			M.Log("GS.Service", "_HandleGameSparksMessageReceived " + className + " " + extCode);
			
			// Update servertime
			long? serverTime = message.BaseData.GetLong("serverTime");

			if (serverTime != null)
			{
				// serverTime is milliseconds since the Unix epoch; a value of 1000 gives one
				// second past midnight on that day, in UTC.
				serverTimeUTC =
					new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
					.AddMilliseconds((long)serverTime);
			}

			if (!string.IsNullOrEmpty(extCode))
			{
				switch (extCode)
				{
					case "ActionRequest":

						string chall = message.BaseData.GetGSData("data").GetString("challengeId");
						string mid = message.BaseData.GetGSData("data").GetString("messageId");
						// messageIdx is the server's running sequence number for this client; it
						// is the only value checked against m_Messages.
						int midx = message.BaseData.GetGSData("data").GetInt("messageIdx").Value;

						M.Log("GS.Service", "_HGSMR ActionRequest \nchall: " + chall + " id: " + mid + " idx: " + midx);

						M.Log("GS.Service", "message received: " + midx);
						// Duplicates are acknowledged but not applied, so the server stops resending
						// them; gaps are neither acknowledged nor applied, so the server resends them.
						// With 3 accepted, 3 is a duplicate, 5 is out of order and only 4 is taken.
						if (_MessageIsOutOfOrder(midx))
						{
							return;
						}
						// Checked after the out-of-order test, so any index at or below m_Messages
						// lands here.
						if (_MessageIsDuplicated(midx))
						{
							gsChallengesHandler.SendAckRequest(chall, mid, midx);
							return;
						}
						M.Log("GS.Service", "Add Message: " + midx);
						// Recorded before the message is applied, so a resend that arrives during
						// handling is treated as a duplicate.
						m_Messages = midx;

						gsChallengesHandler.ReceivedActionRequest(message);
						// The acknowledgement is sent only after the action has been handed on.
						gsChallengesHandler.SendAckRequest(chall, mid, midx);

						break;

					case "ExitLobby":

						gsChallengesHandler.ReceivedExitLobby(message);

						break;

					case "ResetTimer":

						gsChallengesHandler.ReceivedResetTimer(message);

						break;

					case "OutOfTime":

						gsChallengesHandler.ReceivedOutOfTime(message);

						break;

					case "ChangeCommander":

						gsChallengesHandler.ReceivedChangeOppCommander(message);

						break;

					case "OppLobbyReady":

						gsChallengesHandler.ReceivedOppLobbyReady(message);

						break;

					case "OppDeployReady":

						gsChallengesHandler.ReceivedOppDeployReady(message);

						break;

					case "OppJoinedGameCode":

						gsChallengesHandler.ReceivedOppJoinedGameCode(message);

						break;

					case "ReceivedOppLeftGameCode":

						gsChallengesHandler.ReceivedOppLeftGameCode(message);

						break;

					case "ReceivedInvite":

						gsChallengesHandler.ReceivedInvite(message);

						break;

					case "ReceivedCancelInvite":

						gsChallengesHandler.ReceivedCancelInvite(message);

						break;

					default:

						// An unknown extCode is only logged; server time has already been updated
						// above.
						M.LogErrorF("GS.Service", "{0} is not a valid extCode!", extCode);

						break;
				}
			}
		}

		bool _MessageIsOutOfOrder(int midx)
		{
			if (midx > m_Messages + 1)
			{
				M.LogWarning("GS.Service", "out of order message: " + midx + " should be: " + (m_Messages + 1));
				return true;
			}
			return false;
		}

		bool _MessageIsDuplicated(int midx)
		{
			if (m_Messages >= midx)
			{
				M.LogWarning("GS.Service", "duplicated message: " + midx);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Resets the sequence so the next challenge's messages are accepted again from index 0.
		/// </summary>
		public void ClearMessages()
		{
			m_Messages = -1;
		}

		/// <summary>
		/// Fills the player with the signed-in identity before handing it to the challenges
		/// handler.
		/// </summary>
		public void SetGamePlayer(Data.GamePlayer p)
		{
			p.playerId = playerId;
			p.playerdisplayName = playerDisplayName;
			gsChallengesHandler.SetGamePlayer(p);
		}
	}
	/// <summary>
	/// Sign-in state: it hooks the SDK events in its constructor and keeps the player's id and
	/// names, with the names cached in PlayerPrefs under display_name and user_name.
	/// </summary>
	public class GSAuth
	{
		private int m_RequestTimout;
		private bool m_Authenticated;

		public string playerId { get; private set; }
		public string playerUserName { get; private set; }
		public string playerDisplayName { get; private set; }

		public GSAuth(int timeout)
		{
			// Deletes the stored GameSparks auth token, so each run signs in again instead of
			// reusing a saved session.
			PlayerPrefs.DeleteKey("gamesparks.authtoken");
			m_RequestTimout = timeout;

			global::GameSparks.Core.GS.GameSparksAvailable += _GameSparksAvailableCallback;
			global::GameSparks.Core.GS.GameSparksAuthenticated += _GameSparksAuthenticatedCallback;

			playerDisplayName = PlayerPrefs.GetString("display_name", "P1");
			playerUserName = PlayerPrefs.GetString("user_name", "UserP1");
		}

		/// <summary>
		/// Maps the response to a code (0 without errors, 1 with them). With a responseBody, that
		/// body gets [callback, response, args...] and decides whether to call the callback;
		/// otherwise the callback gets [response, args...] directly.
		/// </summary>
		void RequestResponse(global::GameSparks.Core.GSTypedResponse response, Action<int, object[]> callback, Action<int, object[]> responseBody, params object[] args)
		{
			int code = 1;

			if (response.HasErrors)
			{
				M.LogWarning("GS.Auth", response.JSONString);
			}
			else
			{
				code = 0;
				M.Log("GS.Auth", response.JSONString);
			}

			if (responseBody != null)
			{
				List<object> argsn = new List<object>();
				argsn.Add(callback);
				argsn.Add(response);
				argsn.AddRange(args);

				responseBody(code,argsn.ToArray());
			}
			else if (callback != null)
			{
				List<object> argsn = new List<object>();
				argsn.Add(response);
				argsn.AddRange(args);

				callback(code,argsn.ToArray());
			}
		}

		public void AuthenticateDevice(Action<int, object[]> callback)
		{
			M.Log("GS.Auth", "AuthenticateDevice");

			global::GameSparks.Core.GSRequestData ret = new global::GameSparks.Core.GSRequestData();
			// Returns without calling the callback when the SDK is not connected;
			// _GameSparksAvailableCallback starts sign-in again once it is.
			if (!global::GameSparks.Core.GS.Available)
			{
				M.Log("GS.Auth", "GS not available, cannot authenticate device.");
				return ;
			}

			// The consent flag travels in the request's script data.
			ret.AddBoolean("gdpr_consent", GDPRController.Instance.userConsent);

			new global::GameSparks.Api.Requests.DeviceAuthenticationRequest()
			.SetMaxResponseTimeInMillis(m_RequestTimout)
			.SetScriptData(ret)
			.Send((global::GameSparks.Api.Responses.AuthenticationResponse response) =>
			{
				RequestResponse(response, callback, _AuthenticateResponseBody);
			});
		}

		private void _AuthenticateResponseBody(int arg1, object[] arg2)
		{
			M.Log("GS.Auth", "_AuthenticateResponseBody");

			global::GameSparks.Api.Responses.AuthenticationResponse response = arg2[1] as global::GameSparks.Api.Responses.AuthenticationResponse;
			// A userName in the script data overrides the cached user name and is saved for the
			// next run.
			if (response.ScriptData != null)
			{
				string t = response.ScriptData.GetString("userName");
				if (t != null) { playerUserName = t; PlayerPrefs.SetString("user_name", t); }
			}

			Action<int, object[]> gotAuthCallback = null;
			if (arg2[0] != null)
			{
				gotAuthCallback = arg2[0] as Action<int, object[]>;
			}

			if (gotAuthCallback != null)
			{

				object[] argsn = null;
				if (arg2 != null)
				{
					// Shifts out the callback, so the caller sees [response, ...] just as when no
					// responseBody is used; it is called with the request's result code.
					argsn = new object[arg2.Length - 1];
					for (int i = 1; i < arg2.Length; i++)
					{
						argsn[i - 1] = arg2[i];
					}
				}
				gotAuthCallback(arg1,argsn);
			}

			// The display name is reloaded from PlayerPrefs after the callback, which may have
			// saved a new one through SetDisplayName.
			playerDisplayName = PlayerPrefs.GetString("display_name", "P1");
		}

		public void UpdateUserCredentials(string name, string secret, bool reAuth)
		{
			M.Log("GS.Auth", "User Credentials: " + name);
			// Only a new secret triggers the switch; the same secret under a different name
			// changes nothing.
			if (secret != GameSparksSettings.ApiSecret)
			{
				M.Log("GS.Auth", "User Credentials updated from: " + GameSparksSettings.Credential + " to " + name);
				GameSparksSettings.Credential = name;
				GameSparksSettings.ApiSecret = secret;
				GameSparksUnity gsu = FENLEREN.Singleton<GameSparksService>.Instance.GetComponent<GameSparksUnity>();
				// Resets the GameSparksUnity component on the service's game object so the new
				// credential and secret take effect.
				gsu.Reset();
				if (reAuth)
				{
					AuthenticateDevice(_AuthCallback);
				}
			}
		}
		
		public void AuthenticateFacebook(string token, System.Action<int, object[]> callback)
		{
			M.Log("GS.Auth", "AuthenticateFacebook");

			new global::GameSparks.Api.Requests.FacebookConnectRequest()
			.SetAccessToken(token)
			.SetDoNotLinkToCurrentPlayer(false)
			.SetSwitchIfPossible(true)
			.SetSyncDisplayName(true)
			.SetMaxResponseTimeInMillis(m_RequestTimout)
			.Send((global::GameSparks.Api.Responses.AuthenticationResponse response) =>
			{
				M.Log("GS.Auth", response.JSONString);
				RequestResponse(response, callback, null);
			});
		}

		public void AuthenticateSteam(string authTicket, System.Action<int, object[]> callback)
		{
			M.Log("GS.Auth", "AuthenticateSteam");

			new global::GameSparks.Api.Requests.SteamConnectRequest()
			.SetSessionTicket(authTicket)
			.SetDoNotLinkToCurrentPlayer(false)
			.SetSwitchIfPossible(true)
			.SetSyncDisplayName(true)
			.SetMaxResponseTimeInMillis(m_RequestTimout)
			.Send((global::GameSparks.Api.Responses.AuthenticationResponse response) =>
			{
				M.Log("GS.Auth", response.JSONString);
				RequestResponse(response, callback, null);
			});
		}

		/// <summary>
		/// Raised by the SDK after any successful sign-in; an empty userId keeps the previous
		/// playerId.
		/// </summary>
		private void _GameSparksAuthenticatedCallback(string userId)
		{
			if (!string.IsNullOrEmpty(userId))
			{
				playerId = userId;
			}

			M.Log("GS.Auth", "_GameSparksAuthenticatedCallback " + userId);

			m_Authenticated = true;

			// first_login_gs defaults to 1, so the first sign-in on this device loads the user's
			// data from the server; every later one saves the local data instead.
			bool firstLogin = PlayerPrefs.GetInt("first_login_gs", 1) == 1;
			if (firstLogin)
			{
				PlayerPrefs.SetInt("first_login_gs", 0);
				GSMisc.LoadUserGS();
			}
			else
			{
				GSMisc.SaveUserGS();
			}
		}

		/// <summary>
		/// obj is true when the SDK connects and false when the connection is lost.
		/// </summary>
		private void _GameSparksAvailableCallback(bool obj)
		{
			if (obj)
			{
				// reAuth is false here because the device sign-in just below covers sign-in on
				// this path.
				UpdateUserCredentials(GDPRController.Instance.credentialsName, GDPRController.Instance.credentialsSecret, false);

				M.Log("GS.Auth", "Connected to GameSparks");
				// m_Authenticated becomes true only in _GameSparksAuthenticatedCallback, so each
				// reconnection retries device sign-in until one succeeds.
				if (!m_Authenticated)
				{
					AuthenticateDevice(_AuthCallback);
				}

				GameController.Instance.GSAvailable();
			}
			else
			{
				M.Log("GS.Auth", "Lost connection to GameSparks");

				GameController.Instance.GSUnavailable();
			}
		}

		/// <summary>
		/// Callback given to AuthenticateDevice; _AuthenticateResponseBody has already shifted the
		/// arguments, so arg2[0] is the response.
		/// </summary>
		void _AuthCallback(int arg1, object[] arg2)
		{
			M.Log("GS.Auth", "_AuthCallback");

			if (arg1 != 0)
			{
				return;
			}

			global::GameSparks.Api.Responses.AuthenticationResponse response = arg2[0] as global::GameSparks.Api.Responses.AuthenticationResponse;

			SetDisplayName(response.BaseData.GetString("displayName"));

			// Facebook is used only when the player opted in earlier (use_facebook is 1) and the
			// Facebook SDK is initialized; a logged-out player is sent to the Facebook login
			// instead.
			if (PlayerPrefs.GetInt("use_facebook", 0) == 1)
			{
				var fb = AppController.Instance.facebook;
				if (fb.IsInitialized)
				{
					if (fb.IsLoggedIn)
					{
						AuthenticateFacebook(fb.Token, _OnFBLogin);
					}
					else
					{
						AppController.Instance.facebook.Login();
					}
				}
			}
		}

		/// <summary>
		/// Runs whatever the result code, loading the picture and friends list after the connect
		/// request returns.
		/// </summary>
		private void _OnFBLogin(int arg1, object[] arg2)
		{
			var fb = AppController.Instance.facebook;

			fb.LoadUserPicture();
			fb.LoadFBFriends();
		}
		
		private void _SteamAuthCallback(int arg1, object[] arg2)
		{
			M.Log("GS.Auth", "_SteamAuthCallback");

			global::GameSparks.Api.Responses.AuthenticationResponse response = arg2[0] as global::GameSparks.Api.Responses.AuthenticationResponse;

			SetDisplayName(response.BaseData.GetString("displayName"));

			// A pending invitation code is accepted once and then cleared, so a later sign-in does
			// not accept it again.
			if (AppController.Instance.AcceptedInvitationCode != string.Empty)
			{
				M.LogWarning("Steam", "Accepting pending invitation " + AppController.Instance.AcceptedInvitationCode);
				FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.AcceptChallenge(AppController.Instance.AcceptedInvitationCode);
				AppController.Instance.AcceptedInvitationCode = string.Empty;
			}
		}

		/// <summary>
		/// Saves the name for the next run and reloads the main menu so it shows the new name.
		/// </summary>
		public void SetDisplayName(string name)
		{
			playerDisplayName = name;
			PlayerPrefs.SetString("display_name", playerDisplayName);
			Battleship.UI.MenuSystem.MenuManager.Instance.ReloadMainMenu();
		}

		public void ChangeDisplayName(string newDisplayName, Action<int, object[] > callback = null)
		{
			M.Log("GS.Auth", "ChangeDisplayName");

			new global::GameSparks.Api.Requests.ChangeUserDetailsRequest()
			   .SetDisplayName(newDisplayName)
			   .SetMaxResponseTimeInMillis(m_RequestTimout)
			   .Send((global::GameSparks.Api.Responses.ChangeUserDetailsResponse response) =>
			   {
				   RequestResponse(response,callback, null);
			   });
		}

		public void SocialDisconnect(string systemId = "FB", Action<int, object[]> callback = null)
		{
			// Only the FB system clears the use_facebook preference; other system ids just send
			// the disconnect.
			if (systemId == "FB")
			{
				PlayerPrefs.SetInt("use_facebook", 0);
			}

			new global::GameSparks.Api.Requests.SocialDisconnectRequest()
				.SetSystemId(systemId)
				.SetMaxResponseTimeInMillis(m_RequestTimout)
				.Send((global::GameSparks.Api.Responses.SocialDisconnectResponse response) =>
				{
					RequestResponse(response,callback, _SocialDisconnectResponseBody);
				});
		}

		private void _SocialDisconnectResponseBody(int arg1, object[] arg2)
		{
			// With a responseBody, RequestResponse puts the callback first, so the response is at
			// index 1.
			global::GameSparks.Api.Responses.SocialDisconnectResponse response = arg2[1] as global::GameSparks.Api.Responses.SocialDisconnectResponse;
			if (response.ScriptData != null)
			{
				SetDisplayName(response.ScriptData.GetString("displayName"));
			}
		}
	}
	/// <summary>
	/// Per-challenge messaging; it reads the current challenge id and the request timeout from the
	/// GSChallenges it was built with.
	/// </summary>
	public class GSChallengeActions
	{
		private GSChallenges m_Challenges;

		public string currentChallengeId { get { return m_Challenges.currentChallengeId; } }

		private Action<GSMessage> m_OnActionRequestCallback;

		/// <summary>
		/// Pairs of pending action requests and their callbacks; a pair already in the queue is not
		/// added again.
		/// </summary>
		private Queue<KeyValuePair<global::GameSparks.Api.Requests.LogEventRequest, Action<int,object[]> >> m_RequestsPool;

		public GSChallengeActions(GSChallenges c)
		{
			m_Challenges = c;
			m_RequestsPool = new Queue<KeyValuePair<global::GameSparks.Api.Requests.LogEventRequest,Action<int, object[]>>>();
		}

		public void SetOnActionRequestCallback(Action<GSMessage> callback)
		{
			m_OnActionRequestCallback = callback;
		}

		public void SendAckRequest(string cid, string mid, int midx)
		{
			M.Log("GS.GSChallengeActions", "_SendAckRequest " + cid + " " + mid);

			new global::GameSparks.Api.Requests.LogEventRequest()
			.SetEventKey("AckRequest")
			.SetEventAttribute("cid", cid)
			.SetEventAttribute("mid", mid)
			.SetEventAttribute("midx", midx)
			.Send((global::GameSparks.Api.Responses.LogEventResponse resp) => {
				// No callback or body is given, so the result is only logged.
				m_Challenges.RequestResponse(resp, null, null);
			});
		}

		public void ReceivedActionRequest(GSMessage message)
		{
			string playerId = message.BaseData.GetGSData("data").GetString("playerId");
			string challengeId = message.BaseData.GetGSData("data").GetString("challengeId");

			// Actions from other challenges, and echoes of this player's own actions, are dropped
			// without calling the callback.
			if (currentChallengeId == challengeId)
			{
				if (playerId != GameSparksService.Instance.playerId)
				{
					if (m_OnActionRequestCallback != null)
					{
						m_OnActionRequestCallback(message);
					}
				}
				else
				{
					M.Log("GS.GSChallengeActions", "message sent by this player");
				}
			}
		}

		public void DoActionRequest(string cid, string actionId, string json, Action<int,object[]> callback)
		{
			M.Log("GS.GSChallengeActions", "DoActionRequest " + cid + " " + actionId);

			// The message id joins the current UTC ticks, the local player and the action id, so
			// two sends of the same action get different ids.
			string mid = DateTime.UtcNow.Ticks + "_" + Singleton<GameController>.Instance.GetLocalPlayer() + "_" + actionId;
			global::GameSparks.Api.Requests.LogEventRequest req = new global::GameSparks.Api.Requests.LogEventRequest()
			.SetEventKey("ActionRequest")
			.SetDurable(true)
			.SetEventAttribute("challengeId", cid)
			.SetEventAttribute("messageId", mid)
			.SetEventAttribute("json", new global::GameSparks.Core.GSRequestData(json))
			.SetEventAttribute("actionId", actionId)
			.SetMaxResponseTimeInMillis(m_Challenges.requestTimout);

			_DoActionRequest(req, callback);
		}

		void _DoActionRequest(global::GameSparks.Api.Requests.LogEventRequest req, Action<int, object[]> callback)
		{
			// A request is sent at once only while the queue is empty; otherwise it waits until a
			// success in _DoActionCallback takes it from the queue.
			if (m_RequestsPool.Count == 0)
			{
				req
				.Send((global::GameSparks.Api.Responses.LogEventResponse response) =>
				{
					// The request itself is passed as the extra argument, so a failure can resend
					// the same request object.
					m_Challenges.RequestResponse(response, callback, _DoActionCallback, req);
				});
			}
			else
			{
				KeyValuePair<global::GameSparks.Api.Requests.LogEventRequest, Action<int, object[]>> pair = new KeyValuePair<global::GameSparks.Api.Requests.LogEventRequest, Action<int, object[]>>(req, callback);
				if (!m_RequestsPool.Contains(pair))
				{
					M.Log("GS.GSChallengeActions", "enqueuing request " + req.JSONString);
					m_RequestsPool.Enqueue(pair);
				}
			}
		}

		private void _DoActionCallback(int retCode, object[] args)
		{
			global::GameSparks.Core.GSTypedResponse response = args[0] as global::GameSparks.Core.GSTypedResponse;
			Action<int, object[]> callback = args[1] as Action<int, object[]>;

			M.Log("GS.GSChallengeActions", "_DoActionCallback " + retCode + " " + response.JSONString);

			if (retCode == 0)
			{
				if (callback != null)
				{
					callback(0, new object[] { response });
				}

				// After a success, the oldest queued request goes back through _DoActionRequest.
				if (m_RequestsPool.Count > 0)
				{
					var q = m_RequestsPool.Dequeue();
					M.Log("GS.GSChallengeActions", "executing pooled request " + q.Key.JSONString);
					_DoActionRequest(q.Key, q.Value);
				}
			}
			else
			{
				// On failure the request passed to RequestResponse is sent again, with no limit on
				// the number of tries.
				global::GameSparks.Api.Requests.LogEventRequest req = args[2] as global::GameSparks.Api.Requests.LogEventRequest;
				M.Log("GS.GSChallengeActions", "Retry DoActionRequest " + req.JSONString);
				req
				.Send((global::GameSparks.Api.Responses.LogEventResponse resp) =>
				{
					m_Challenges.RequestResponse(resp, callback, _DoActionCallback, req);
				});
			}
		}

		public void SetPlayerReadyRequest(Data.Game game)
		{
			// The local player is sent as JSON built by Unity's JsonUtility from its serializable
			// fields.
			string json = UnityEngine.JsonUtility.ToJson(game.GetLocalPlayer());
			_SetPlayerReadyRequest(currentChallengeId, json);
		}

		void _SetPlayerReadyRequest(string cid, string gamePlayer)
		{
			M.Log("GSChallengeActions", "SetPlayerReadyRequest " + cid);

			// Remove cache for SetPlayerReadyRequest
			global::GameSparks.Api.Requests.LogEventRequest r = new global::GameSparks.Api.Requests.LogEventRequest();
			// Queued action requests are dropped before the ready event is sent.
			m_RequestsPool.Clear();
			r
			.SetEventKey("SetPlayerReadyRequest")
			.SetEventAttribute("challengeId", cid)
			.SetEventAttribute("json", gamePlayer)
			.SetDurable(true)
			.SetMaxResponseTimeInMillis(m_Challenges.requestTimout)
			.Send((global::GameSparks.Api.Responses.LogEventResponse response) =>
			{
				m_Challenges.RequestResponse(response, _SetPlayerReadyCallback, null);
			});
		}

		private void _SetPlayerReadyCallback(int retCode, object[] obj)
		{
			// On failure the ready request is rebuilt from the game GameController holds now, so
			// the retry carries the player's latest state.
			if (retCode != 0)
			{
				SetPlayerReadyRequest(FENLEREN.Singleton<GameController>.Instance.GetGame());
			}
		}
	}
}
