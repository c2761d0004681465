/*
 * Fetches a Steam user's full-size avatar through the Steam Web API and returns it as a Sprite,
 * from a singleton that survives scene loads. Init stores the web API key. GetUserAvatarFromWeb
 * then requests the player summary, takes the avatar URL from the JSON parsed into the nested
 * response classes, downloads that image and wraps it in a centred sprite. Without a key, the
 * callback receives null at once.
 */
using System;
using FENLEREN.Debugging;
using FENLEREN.Utils;
using UnityEngine;

namespace FENLEREN.Steam
{
    public class SteamController : Singleton<SteamController>
    {
        /// <summary>
        /// Field names mirror the keys of the player summary JSON, since JsonUtility matches fields
        /// by name; the three classes nest as response object, players array and player.
        /// </summary>
        [Serializable]
        public class PlayerSummary
        {
            public string steamid;
            public int communityvisibilitystate;
            public int profilestate;
            public string personaname;
            public ulong lastlogoff;
            public string profileurl;
            public string avatar;
            public string avatarmedium;
            public string avatarfull;
            public int personastate;
            public string realname;
            public string primaryclanid;
            public ulong timecreated;
            public int personastateflags;
            public string loccountrycode;
        }
        
        [Serializable]
        public class PlayerSummaries
        {
            public PlayerSummary[] players;
        }

        [Serializable]
        public class GetPlayerSummariesResponse
        {
            public PlayerSummaries response;
        }

        private bool m_SteamWorksInitialized = false;
        
        private ulong m_GameId = 0;

        public event Action OnInitialized;

        public const int k_AppIdOfGamePassDLC = 896780;

        private string m_UserWebAPIKey = string.Empty;
        
        /// <summary>
        /// Keeps this object across scene loads, so the key set in Init stays available.
        /// </summary>
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// An omitted or empty key turns avatar lookups off, and only a warning is logged.
        /// </summary>
        public void Init(string webApiKey = "")
        {
            m_UserWebAPIKey = webApiKey;

            if (m_UserWebAPIKey == string.Empty)
            {
                M.LogWarning("Steam", "No web API key supplied. We will not be able to fetch Steam players' avatars through web");
            }
        }
        
        public void GetUserAvatarFromWeb(string steamId, Action<Sprite> callback)
        {
            if (m_UserWebAPIKey != string.Empty)
            {
                string playerSummaryUrl = string.Format("http://api.steampowered.com/ISteamUser/GetPlayerSummaries/v0002/?key={0}&steamids={1}",
                    m_UserWebAPIKey, steamId);

                // Two nested asynchronous requests: first the summary JSON, then the image at the
                // URL found in it.
                Web.Get(playerSummaryUrl, delegate(string result)
                {
                    // The URL is empty when the summary does not hold exactly one player, and it
                    // is still passed to LoadTexture.
                    string avatarUrl = _GetAvatarUrlFromPlayerSummary(result);

                    Web.LoadTexture(avatarUrl, (Texture texture) =>
                    {
                        // Sprite.Create needs a Texture2D; the rect covers the whole image and the
                        // pivot is its centre.
                        Texture2D t = (Texture2D)texture;
                        
                        var sprite = Sprite.Create(t, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
                        
                        callback.Invoke(sprite);
                    });
                });
            }
            else
            {
                M.LogWarning("Steam", "Unable to get user avatar: no Steam user API key set!");
                callback.Invoke(null);
            }
        }

        private string _GetAvatarUrlFromPlayerSummary(string json)
        {
            var playerSummary = JsonUtility.FromJson<GetPlayerSummariesResponse>(json);

            // Accepts only a response with exactly one player, which matches the single steamId in
            // the request; anything else returns an empty URL.
            if (playerSummary != null && 
                playerSummary.response != null && 
                playerSummary.response.players.Length == 1)
            {
                return playerSummary.response.players[0].avatarfull;
            }

            return string.Empty;
        }
    }
}
