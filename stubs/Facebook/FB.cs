// Stands in for Facebook's Facebook.Unity.FB: initialised, never logged in; a login is refused.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static string ClientToken
        {
            // Always empty here, while the Facebook SDK returns the app's configured client token.
            get { return string.Empty; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // No Facebook account is reachable: the login dialog is dismissed unanswered.
            Result result = new Result(null, true);
            result.ResultDictionary["cancelled"] = true;
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
        }

        /// <summary>
        /// Unlike the SDK, no Graph request is sent, and the callback at once gets an error result.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result("Not logged in: " + query, false);
            result.ResultDictionary["error"] = result.Error;
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
