/*
 * Boots the app as a singleton. Awake keeps the screen on, turns off Unity logging, and then in
 * order creates the Facebook wrapper, starts Steam, analytics (gated on stored consent),
 * GameSparks, missions, the local user, IAP and the rating trigger. Start then logs a launch
 * event, hooks purchase analytics and fixes quality and frame rate. The User it holds is the
 * player data other systems reach through AppController.Instance, and analytics is rebuilt
 * whenever the consent controller reports a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace Battleship
{
    using Battleship.Crates;
    using Battleship.Data;
    using Battleship.Facebook;
    using Battleship.Missions;
    using Battleship.Rate;
    using Battleship.UI.MenuSystem;
    using GameSparks;
    using FENLEREN;
    using FENLEREN.Achievements;
    using FENLEREN.Analytics;
    using FENLEREN.Debugging;
    using FENLEREN.IAP;
    using FENLEREN.Purchasing;
    using FENLEREN.Steam;
    using FENLEREN.Utils;
    using SocketIO;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class AppController : Singleton<AppController>
    {
        [SerializeField]
        private LogSocketComponent m_LogSocketComponent;

        [SerializeField]
        private Battleship.GameSparks.GameSparksService m_GSService;

        public string AcceptedInvitationCode = string.Empty;

        [NonSerialized]
        public User User = new User();

        public BattleshipFacebook facebook
        {
            get
            {
                return m_Facebook;
            }
        }

        private string m_Args = string.Empty;
        public string DeepLink = string.Empty;

        private BattleshipFacebook m_Facebook;

        void Awake()
        {
            // Stops the device screen from dimming or sleeping while the app runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Running first means Unity's logger is already disabled for every later step of
            // Awake.
            _InitSockets();

            _InitFacebook();

            // Steam init
            SteamController.Instance.Init("STEAM_APP_ID_PLACEHOLDER");

            _InitAnalytics();
            // Subscribing after the first analytics init lets a later consent change tear
            // analytics down and rebuild it through _OnUserConsentChanged.
            GDPRController.Instance.UpdateUserConsentEvent += _OnUserConsentChanged;

            // Initialize Gamesparks (sign in, etc)
            m_GSService.Init();

            // initialize mission system
            MissionSystem.Instance.Init(3);

            // Load local player data
            User.Init();

            // initialize IAP
            _InitIAPs();

            // load deep link args
            _CheckArgs();

            //Rating system logic if user selects "never show" button
            RateController.Instance.CheckLaunchTrigger();
        }

        private void _CheckArgs()
        {

        }
        private void _OnInvitationAccepted(string code)
        {
            Battleship.GameSparks.GameSparksService.Instance.gsChallengesHandler.AcceptChallenge(code);
        }

#region analytics

        private void _InitAnalytics()
        {
            // Analytics starts only when the stored "user_consent" flag is 1; a missing key reads
            // as 0, so a user who never answered gets analytics disabled.
            if (UnityEngine.PlayerPrefs.GetInt("user_consent", 0) == 1)
            {
                // Maps each analytics handler to its option set; the Facebook handler takes no
                // options, so its value is null.
                var analyticsHandlers = new System.Collections.Generic.Dictionary<IAnalyticsHandler, System.Collections.Generic.Dictionary<string, string>>();
                Dictionary<string, string> amazonOptions = new Dictionary<string, string>();
                amazonOptions.Add("identity_pool_id", "AMAZON_IDENTITY_POOL_ID_PLACEHOLDER");
                amazonOptions.Add("app_id", "AMAZON_APP_ID_PLACEHOLDER");
                amazonOptions.Add("cognito_region", "us-west-2");
                amazonOptions.Add("analytics_region", "us-east-1");
                analyticsHandlers.Add(AmazonAnalyticsHandler.Instance, amazonOptions);
                analyticsHandlers.Add(FacebookAnalyticsHandler.Instance, null);
                AnalyticsSystem.Instance.Init(analyticsHandlers);
            }
            else
            {
                AnalyticsSystem.Instance.Disable();
            }
        }

        /// <summary>
        /// A consent given or withdrawn in the settings' review switches analytics to match.
        /// </summary>
        private void _OnUserConsentChanged(bool consent)
        {
            // Disabling first means a withdrawn consent leaves analytics off, while a given
            // consent re-inits from a disabled state; the bool itself is not read, because
            // _InitAnalytics decides from the "user_consent" pref.
            AnalyticsSystem.Instance.Disable();
            _InitAnalytics();
        }

        private void _InitFacebook()
        {
            m_Facebook = new BattleshipFacebook();
            m_Facebook.Init();
        }
#endregion
        // Use this for initialization
        void Start()
        {
            AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AppLaunched"));

            // Only purchases not flagged as a startup check are logged, tagged with the product id
            // and the rank derived from the user's stars.
            IAPController.Instance.OnPurchaseSucceeded += (product, isStartupCheck) =>
            {
                if (!isStartupCheck)
                {
                    AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("PurchaseCompleted")
                        .AddParameter("ContentType", product.GetProductID())
                        .AddParameter("Rank", Battleship.Ranks.RankSystem.GetRankFromStars(User.stars, 0)));
                }
            };

            // Lowest quality level and a 60 fps target with vSync off, because Unity ignores
            // targetFrameRate while vSync is on.
            QualitySettings.SetQualityLevel(0);
            Application.targetFrameRate = 60;
            QualitySettings.vSyncCount = 0;

        }

#region user


        /// <summary>
        /// Debug-menu hooks that save or reload the local user through the singleton instance.
        /// </summary>
        [DebugFunctionAttribute("Save User data")]
        public static void SaveUser()
        {
            AppController.Instance.User.Save();
        }

        [DebugFunctionAttribute("Load User data")]
        public static void LoadUser()
        {
            AppController.Instance.User.Init();
        }

#endregion

#region server sockets loging

        private void _InitSockets()
        {
            var logHandlers = new List<FENLEREN.Debugging.ILogHandler>();
            Debug.unityLogger.logEnabled = false;
        }
#endregion

#region IAP
        private void _InitIAPs()
        {
            IPurchaseHandler purchaseHandler = new UnityPurchaseHandler();
            IConsumableHandler consumableHandler = new LocalConsumableHandler();
            consumableHandler = new GamesparksConsumableHandler();
            IAPController.Instance.Init(purchaseHandler, consumableHandler, new IReceiptValidator[] { new LocalReceiptValidator(), new GamesparksReceiptValidator() });
        }

        /// <summary>
        /// Coroutine that shows a Yes/No prompt for a simulated purchase and stays alive, polling
        /// every 0.1 s, until either button has reported the choice through callback.
        /// </summary>
        private IEnumerator _ShowPurchaseConfirmationPopup(Action<bool> callback)
        {
            var p = Popup<Prompt>.Show(new PopupArgs("Fake Purchase", "Test Purchase?"), MenuAnimator.EAnimation.NoOverride) as Prompt;
            var pCanvas = p.GetComponent<Canvas>();
            if (pCanvas != null)
            {
                // A sorting order of 20 draws the prompt canvas above canvases with lower orders.
                pCanvas.sortingOrder = 20;
            }

            bool hasResult = false;
            p.onYesCallback = () =>
            {
                callback(true);
                hasResult = true;
            };
            p.onNoCallback = () =>
            {
                callback(false);
                hasResult = true;
            };
            while (!hasResult)
            {
                yield return new WaitForSeconds(0.1f);
            }

        }


        #endregion
    }
}
