/*
 * Wraps the Facebook Unity SDK: initialization, login and logout, the friends list, profile
 * pictures, and passing the Facebook token to GameSparks authentication. The PlayerPrefs flag
 * "use_facebook" records the player's opt-in; it gates IsLoggedIn and automatic login after init,
 * is set to 1 on the first GameSparks login and reset to 0 on cancel or logout. Login and
 * LoadFBFriends store their callbacks in fields that later SDK and GameSparks replies fire, so
 * only the latest call's callbacks are used. Downloaded pictures become sprites, and friends are
 * cached by id in m_Friends so later loads reuse them.
 */
using Battleship.GameSparks;
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;

using FENLEREN;
using FENLEREN.Core;
using FENLEREN.Utils;
using FENLEREN.Debugging;
using System;
using GameSparks.Api.Responses;
using Battleship.UI.MenuSystem;
using FENLEREN.Analytics;

namespace Battleship.Facebook
{
    public class BattleshipFacebook
    {
        /// <summary>
        /// Cache entry for one friend, stored in m_Friends under the same id.
        /// </summary>
        private struct FBFriendStruct {
            public string id;
            public string name;
            public Sprite avatar;
        }

        #region Fields & Properties
        /// <summary>
        /// Requested picture size, also the largest sprite rect cut from a downloaded texture.
        /// </summary>
        const int kFacebookPictureWidth = 200;
        const int kFacebookPictureHeight = 200;

        const string FB_ANDROID_LINK = "https://applink.example/battleship";
        const string FB_IOS_LINK = "https://applink.example/battleship";

        /// <summary>
        /// Opened by ClickApplink; the constructor sets it to the Android constant.
        /// </summary>
        string m_FacebookAppLinkURL;
        Sprite m_FBUserSprite;

        /// <summary>
        /// Set by each Login call and fired from _HandleResult or _OnFBLogin; either may be null.
        /// </summary>
        Action m_LoginSuccessCallback;
        Action m_LoginFailureCallback;

        /// <summary>
        /// Set by each LoadFBFriends call; a reply reports to whatever callbacks are stored when it
        /// arrives.
        /// </summary>
        Action m_NoFriendsCallback;
        Action<string, string, Sprite> m_AddFriendCallback;

        Dictionary<string, FBFriendStruct> m_Friends;

        public bool IsInitialized
        {
            get
            {
                return FB.IsInitialized;
            }
        }

        /// <summary>
        /// Needs both an SDK session and the opt-in flag, so a player who opted out reads as logged
        /// out even while the SDK keeps a session.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return FB.IsLoggedIn && PlayerPrefs.GetInt("use_facebook", 0) == 1;
            }
        }

        public string Token
        {
            get{ return FB.ClientToken;}
        }
        #endregion

        #region Delegates
        public delegate void FBPictureDelegate(Sprite s);
        public event FBPictureDelegate OnGetFBPicture;

        public delegate void FBLoginState(string name);
        public event FBLoginState OnFBLoginChanged;
        #endregion

        //opted for class rather than singleton, used to rapidly custom configure things later. time constraints etc.
        public BattleshipFacebook()
        {
            m_Friends = new Dictionary<string, FBFriendStruct>();
            m_FacebookAppLinkURL = FB_ANDROID_LINK;
        }

        void _OnHideUnity(bool isUnityShown)
        {
        }

        /// <summary>
        /// On resume, reactivates the app if the SDK is ready, otherwise starts Init.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
                else
                {
                    Init();
                }
            }
        }

        /// <summary>
        /// FB.Init callback. If the SDK is not logged in but the player opted in, it logs in again
        /// and then refills the friend cache with no callbacks; if it is logged in, it
        /// authenticates with GameSparks using Token, whose reply goes to _OnFBLogin.
        /// </summary>
        void _OnInitComplete()
        {
            FB.ActivateApp();

            string msg = string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
                             FB.IsLoggedIn,
                             FB.IsInitialized);
            M.Log("Facebook", msg);

            //if init compplete and user isnt logged into facebook but has facebook enabled.
            if (FB.IsInitialized)
            {
                if (!FB.IsLoggedIn)
                {
                    if (PlayerPrefs.GetInt("use_facebook", 0) == 1)
                    {
                        Login(() =>
                        {
                            LoadFBFriends(null, null);
                        },
                        null);
                    }
                }
                else //else if FB IS logged in re-authenticate with GameSaprks
                {
                    GameSparksService.Instance.gsAuth.AuthenticateFacebook(Token, _OnFBLogin);
                }
            }
        }

        /// <summary>
        /// With the default null callbacks, the cache is filled or reused without reporting
        /// anything.
        /// </summary>
        public void LoadFBFriends(Action<string, string, Sprite> addFriendCB = null, Action noFriendsCB = null)
        {
            m_AddFriendCallback = addFriendCB;
            m_NoFriendsCallback = noFriendsCB;

            FB.API("/me/friends", HttpMethod.GET, _OnFacebookFriendsGet);
        }

        void _OnFacebookFriendsGet(IGraphResult result)
        {
            M.Log("Facebook", "_OnFacebookFriendsGet");
            var dict = result.ResultDictionary;
            // An error aborts without calling either callback.
            if (dict.ContainsKey("error"))
            {
                M.LogError("Facebook", "Error on friends fetch: " + dict["error"]);
                return;
            }

            var data = dict["data"] as List<object>;
            BattleshipFacebook sys = AppController.Instance.facebook;
            // An empty list fires the no-friends callback; cached friends are reported at once,
            // new ones only after their picture downloads.
            if (data.Count > 0)
            {
                foreach(object o in data)
                {
                    var entry = o as Dictionary<string, object>;
                    var facebookId = entry["id"] as string;

                    // New ids enter the cache only when their picture arrives, through
                    // _AddFBFriend.
                    if (!m_Friends.ContainsKey(facebookId))
                    {
                        var nameFB = entry["name"] as string;
                        sys.GetFBPicture(facebookId, (s) =>
                        {
                            M.Log("Facebook", "Load from web friend: " + nameFB);
                            _AddFBFriend(facebookId, nameFB, s);
                        });
                    }
                    else
                    {
                        FBFriendStruct friend = m_Friends[facebookId];
                        M.Log("Facebook", "Load cached friend: " + friend.name);
                        _FriendAddedCallback(facebookId, friend.name, friend.avatar);
                    }
                }
            }
            else
            {
                if(m_NoFriendsCallback != null)
                {
                    m_NoFriendsCallback();
                }
            }
        }

        void _FriendAddedCallback(string id, string name, Sprite avatar)
        {
            if (m_AddFriendCallback != null)
            {
                m_AddFriendCallback(id, name, avatar);
            }
        }

        void _AddFBFriend(string id, string name, Sprite avatar)
        {
            FBFriendStruct friend = new FBFriendStruct();
            friend.id = id;
            friend.name = name;
            friend.avatar = avatar;
            m_Friends.Add(id, friend);
            _FriendAddedCallback(id, name, avatar);
        }

        public void ClickApplink()
        {
            Application.OpenURL(m_FacebookAppLinkURL);
        }

        //get the user picture
        public void LoadUserPicture()
        {
            string profileId = AccessToken.CurrentAccessToken.UserId;
            if (!string.IsNullOrEmpty(profileId))
            {
                GetFBPicture(profileId, _OnGetUserPicture);
            }
        }

        /// <summary>
        /// An error fires the failure callback; a token starts the picture download and GameSparks
        /// authentication, whose reply in _OnFBLogin fires the success callback. Cancellation is
        /// checked separately, clearing the opt-in flag and firing the failure callback.
        /// </summary>
        void _HandleResult(ILoginResult result)
        {
            M.Log("Facebook", "_HandleResult");
            M.Log("Facebook", "Login response received");

            if (!string.IsNullOrEmpty(result.Error))
            {
                M.LogErrorF("Facebook", "FB login error: {0}", result.Error);

                if (m_LoginFailureCallback != null)
                {
                    m_LoginFailureCallback();
                }
            }
            else if (result.AccessToken != null)
            {
                string fbUserId = (result.ResultDictionary)["user_id"] as string;

                GetFBPicture(fbUserId, _OnGetUserPicture);

                GameSparksService.Instance.gsAuth.AuthenticateFacebook(result.AccessToken.TokenString, _OnFBLogin);
            }

            if (result.Cancelled)
            {
                PlayerPrefs.SetInt("use_facebook", 0);
                if (m_LoginFailureCallback != null)
                {
                    m_LoginFailureCallback();
                }
            }

        }

        /// <summary>
        /// Shares the picture with the event manager, the User, the main menu and OnGetFBPicture
        /// subscribers; a non-Sprite argument becomes null.
        /// </summary>
        void _OnGetUserPicture(object obj)
        {
            m_FBUserSprite = obj as Sprite;

            EventManager.Instance.SendEvent("OnGetFBUserPicture", m_FBUserSprite);
            AppController.Instance.User.SetFBPicture(m_FBUserSprite);
            MenuManager.Instance.GetMenu<MainMenu>().SetFBSprite(m_FBUserSprite);
            if (OnGetFBPicture != null)
            {
                OnGetFBPicture(m_FBUserSprite);
            }
        }

        //set display name and update commander avatar with picture
        void _OnFBLogin(int arg1, object[] arg2)
        {
            // The first element of the reply array must be the AuthenticationResponse; its
            // DisplayName is used below.
            AuthenticationResponse response = arg2[0] as AuthenticationResponse;
            M.Log("Facebook", "_OnFBLogin");

            // Flag 0 means this is the first Facebook login, so the flag is set and the user is
            // reloaded from GameSparks.
            bool firstTime = PlayerPrefs.GetInt("use_facebook", 0) == 0;
            if (firstTime) //reload the user on first signup
            {
                PlayerPrefs.SetInt("use_facebook", 1);
                GSMisc.LoadUserGS();
            }

            // The picture download may not have finished yet, so subscribers can get null here and
            // the real sprite later from _OnGetUserPicture.
            if (m_FBUserSprite != null)
            {
                AppController.Instance.User.SetFBPicture(m_FBUserSprite);
            }
            if (OnGetFBPicture != null)
            {
                OnGetFBPicture(m_FBUserSprite);
            }

            // The display name is set before the success callback and the login-changed event run.
            GameSparksService.Instance.gsAuth.SetDisplayName(response.DisplayName);

            if(m_LoginSuccessCallback != null)
            {
                m_LoginSuccessCallback();
            }

            if(OnFBLoginChanged != null)
            {
                OnFBLoginChanged(response.DisplayName);
            }
        }

        #region Functions
        /// <summary>
        /// Calls FB.Init only once; later calls just reactivate the app.
        /// </summary>
        public void Init()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(_OnInitComplete, _OnHideUnity);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        /// <summary>
        /// Disconnects Facebook from GameSparks and restores the local display name from
        /// PlayerPrefs "user_name", defaulting to "P1", before notifying listeners.
        /// </summary>
        public void Logout()
        {
            M.Log("Facebook", "Logout");
            FB.LogOut();
            GameSparksService.Instance.gsAuth.SocialDisconnect("FB");

            PlayerPrefs.SetInt("use_facebook", 0);

            string displayName = PlayerPrefs.GetString("user_name", "P1");
            GameSparksService.Instance.gsAuth.SetDisplayName(displayName);

            if (OnFBLoginChanged != null)
            {
                OnFBLoginChanged(displayName);
            }
        }

        /// <summary>
        /// Replaces any earlier callbacks, asks only for the user_friends permission, and logs the
        /// analytics event when the request starts, not when it succeeds.
        /// </summary>
        public void Login(Action onSuccess = null, Action onFailure = null)
        {
            M.Log("Facebook", "Login");

            m_LoginSuccessCallback = onSuccess;
            m_LoginFailureCallback = onFailure;

            var perms = new List<string> { "user_friends" };
            FB.LogInWithReadPermissions(perms, _HandleResult);

            AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("FacebookLogin"));
        }

        //Get the picture of a user using thier facebook id
        public void GetFBPicture(string facebookId, Action<Sprite> callback = null)
        {
            M.Log("Facebook", "GetFBPicture " + facebookId);
            // A null or empty id does nothing, and the callback is never called.
            if (!string.IsNullOrEmpty(facebookId))
            {
                string url = _GetPictureUrl(facebookId);
                Web.LoadTexture(url, (texture) =>
                {
                    Sprite s = null;
                    s = _GetPictureSprite(texture);

                    if (callback != null)
                    {
                        callback(s);
                    }
                });
            }
        }

        /// <summary>
        /// Graph API picture request for a square image sized by the two constants.
        /// </summary>
        string _GetPictureUrl(string facebookId)
        {
            return "http://graph.facebook.com/" + facebookId + "/picture?type=square&width=" + kFacebookPictureWidth + "&height=" + kFacebookPictureHeight;
        }

        Sprite _GetPictureSprite(Texture texture)
        {
            //turn the texture into a sprite!
            Texture2D texFB = (Texture2D)texture;
            // The rect is clamped to 200x200 from the bottom-left corner, with pivot (0,0).
            // Example: a 320x320 texture gives a 200x200 sprite; a 150x150 one uses all of it. The
            // cast requires a Texture2D.
            float texFBW = texFB.width < kFacebookPictureWidth ? texFB.width : kFacebookPictureWidth;
            float texFBH = texFB.height < kFacebookPictureHeight ? texFB.height : kFacebookPictureHeight;
            Sprite thisSprite = Sprite.Create(texFB, new Rect(0, 0, texFBW, texFBH), new Vector2());
            return thisSprite;
        }
        #endregion
    }
}
