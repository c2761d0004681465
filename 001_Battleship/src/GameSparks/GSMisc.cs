/*
 * Saves and loads the user's progress on GameSparks through "SaveData" and "LoadData" log events.
 * Saving needs an authenticated session, and loading needs GDPR consent. A loaded save is applied
 * to the current user, stored locally, and the main menu is reloaded.
 */
using UnityEngine;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using FENLEREN.Debugging;
using FENLEREN.Utils;
using Newtonsoft.Json;
using Facebook.Unity;
using Battleship.Data;
using Battleship.UI;
using Battleship.UI.MenuSystem;

using GameSparks.Core;
using GameSparks.RT;

using FENLEREN;

namespace Battleship.GameSparks
{
    public static class GSMisc
    {
        private const string LOG_TAG = "GS.Misc";

        public static void SaveUserGS (string userJson)
        {
            // Without authentication nothing is sent and only a log line is written; a successful
            // reply is only logged.
            if (global::GameSparks.Core.GS.Authenticated)
            {
                new LogEventRequest().SetEventKey("SaveData").SetEventAttribute("save", userJson).Send((response) => {
                    M.Log(LOG_TAG, "saved user to GS.");
                });
            }
            else
            {
                M.Log(LOG_TAG, "SaveUserGS NOT AUTH");
            }
        }
        public static void SaveUserGS()
        {
            // Sends the current user's serialized save.
            var json = AppController.Instance.User.GetSave();
            SaveUserGS(json);
        }

        public static User LoadUserGS()
        {
            // Without consent no request is made and null is returned.
            if (!GDPRController.Instance.userConsent)
                return null;
            User user = null;
            // The loaded user is applied inside the reply handler. The method returns whatever
            // user holds when Send returns.
            new LogEventRequest().SetEventKey("LoadData").Send((response) =>
            {
                if (response != null && response.ScriptData != null)
                {
                    string save = response.ScriptData.GetString("save");
                    // An empty save or "{}" counts as having no save.
                    if (!string.IsNullOrEmpty(save) && save != "{}")
                    {
                        M.Log(LOG_TAG, "loading save, json:\n" + save);

                        // TypeNameHandling.Auto lets type names stored in the JSON pick derived
                        // types.
                        user = JsonConvert.DeserializeObject<User>(save, new JsonSerializerSettings {
                            TypeNameHandling = TypeNameHandling.Auto
                        });
                        M.Log(LOG_TAG, "loading save: " + user.Print());

                        // Merges the loaded data into the current user, saves it locally and
                        // rebuilds the main menu.
                        AppController.Instance.User.UpdateUser(user);
                        user.Save();
                        MenuManager.Instance.ReloadMainMenu();
                    }
                    else
                    {
                        M.Log(LOG_TAG, "no save to load.");
                    }
                }
            });

            return user;
        }
    }
}
