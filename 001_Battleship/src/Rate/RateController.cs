/*
 * Decides when to ask the player for a store rating and runs the chain of rating popups. All of
 * its state lives in PlayerPrefs, so it survives restarts. CheckGamesWon counts won games until a
 * threshold, then stores -1 in the won-games key and raises the persistent show-popup flag. From
 * then on CheckLaunchTrigger counts launches and raises the flag again after enough of them.
 * Callers read the flag through ShouldTriggerPopup and open ShowEnjoyingAppPopup, which branches
 * to the rate popup or the feedback popup. Rating or giving feedback sets the disable flag, after
 * which both checks return early.
 */
using UnityEngine;
using FENLEREN;
using FENLEREN.Debugging;
using FENLEREN.Analytics;
using Battleship.UI;
using Battleship.UI.MenuSystem;

namespace Battleship.Rate
{
    public class RateController : Singleton<RateController>
    {
        private const string STORE_URL = "https://play.google.com/store/apps/details?id=com.example.navalgame";
        private const string GAMES_WON_KEY = "rate_won_games";
        private const string LAUNCH_COUNTER_KEY = "rate_launch_counter";
        private const string SHOW_RATE_POPUP_KEY = "rate_show_popup";
        private const string DISABLE_KEY = "disable_rating";
        private const int RATE_TRIGGER_COUNT = 3;
        private const int GAMES_WON_TRIGGER_COUNT = 2;

        /// <summary>
        /// Mirrors DISABLE_KEY for the current session: Awake loads it, and _SetDisabled writes the
        /// key and this field together.
        /// </summary>
        private bool m_Disabled = false;

        private void Awake()
        {
            m_Disabled = PlayerPrefs.GetInt(DISABLE_KEY) == 1;
        }

        public bool ShouldTriggerPopup()
        {
            // The flag stays set across sessions until a rate, close or feedback callback clears
            // it.
            return !m_Disabled && PlayerPrefs.GetInt(SHOW_RATE_POPUP_KEY) == 1;
        }

        public void CheckLaunchTrigger()
        {
            var gamesWon = PlayerPrefs.GetInt(GAMES_WON_KEY);
            // PlayerPrefs.GetInt returns 0 for a missing key, so launches are not counted until
            // CheckGamesWon has written -1 after its own trigger.
            if (m_Disabled || gamesWon != -1)
            {
                return;
            }

            var currentNum = PlayerPrefs.GetInt(LAUNCH_COUNTER_KEY);
            // Trace: with the counter at 0, three calls store 1, 2 and 3; the fourth call reads 3,
            // raises the popup flag and resets the counter to 0.
            if (currentNum >= RATE_TRIGGER_COUNT)
            {
                M.Log(nameof(RateController), "Launch limit reached, triggering rate this app popup.");
                _SetVisible(true);
                // Resetting means the next prompt needs another full run of launches.
                _ResetLaunchCounter();
            }
            else
            {
                PlayerPrefs.SetInt(LAUNCH_COUNTER_KEY, currentNum + 1);
            }
        }

        public void CheckGamesWon()
        {
            if (m_Disabled)
            {
                return;
            }

            // -1 means the won-games trigger has already fired, so no more wins are counted.
            var gamesWon = PlayerPrefs.GetInt(GAMES_WON_KEY);
            if (gamesWon == -1)
            {
                return;
            }

            // Trace: a stored 0 becomes 1 and is saved. On the next win, 1 becomes 2, which equals
            // GAMES_WON_TRIGGER_COUNT, so the popup is raised.
            ++gamesWon;
            if (gamesWon == GAMES_WON_TRIGGER_COUNT)
            {
                M.Log(nameof(RateController), "Played first game, triggering rate this app popup.");
                // Writing -1 stops this method from counting and turns on the launch-based trigger
                // in CheckLaunchTrigger.
                PlayerPrefs.SetInt(GAMES_WON_KEY, -1);
                _SetVisible(true);
                _ResetLaunchCounter();
            }
            else
            {
                PlayerPrefs.SetInt(GAMES_WON_KEY, gamesWon);
            }
        }

        #region Events

        /// <summary>
        /// Writes PlayerPrefs and the field together, so the running session and the next Awake
        /// agree.
        /// </summary>
        private void _SetDisabled(bool disable)
        {
            PlayerPrefs.SetInt(DISABLE_KEY, disable ? 1 : 0);
            m_Disabled = disable;
        }

        private void _ResetLaunchCounter()
        {
            PlayerPrefs.SetInt(LAUNCH_COUNTER_KEY, 0);
        }

        private void _SetVisible(bool visible)
        {
            PlayerPrefs.SetInt(SHOW_RATE_POPUP_KEY, visible ? 1 : 0);
        }

        private void GotoStore()
        {
            Application.OpenURL(STORE_URL);
        }

        public void ShowEnjoyingAppPopup()
        {
            var popup = Popup<EnjoyingAppPopup>.Show(
                new PopupArgs(string.Empty, Utils.GetTranslation("Rate App/Text/EnjoyingApp")))
            as EnjoyingAppPopup;

            // The answer is logged to analytics before moving to the next popup in the chain.
            popup.onYesCallback = () =>
            {
                Singleton<AnalyticsSystem>.Instance.LogEvent(
                    new AnalyticsEvent("RateAPPEnjoying")
                        .AddParameter("Response", "Yes"));

                ShowRatePopup();
            };

            popup.onNoCallback = () =>
            {
                Singleton<AnalyticsSystem>.Instance.LogEvent(
                    new AnalyticsEvent("RateAPPEnjoying")
                        .AddParameter("Response", "No"));

                ShowFeedbackPopup();
            };
        }

        public void ShowRatePopup()
        {
            var popup = Popup<RateAppPopup>.Show(
                new PopupArgs(string.Empty, Utils.GetTranslation("Rate App/Text/RateUs")))
            as RateAppPopup;
            popup.OnRatePressedCallback = () =>
            {
                Singleton<AnalyticsSystem>.Instance.LogEvent(
                    new AnalyticsEvent("RateAPPRate")
                        .AddParameter("Action", "Rate"));
                // Rating disables all future prompts and clears the pending flag before opening
                // the store page and hiding the popup.
                _SetDisabled(true);
                _SetVisible(false);
                GotoStore();
                Popup<RateAppPopup>.Hide();
            };
            popup.OnPopupDismissed = () =>
            {
                Singleton<AnalyticsSystem>.Instance.LogEvent(
                    new AnalyticsEvent("RateAPPRate")
                        .AddParameter("Action", "Close"));
                // Dismissing without rating only clears the flag and restarts the launch count, so
                // CheckLaunchTrigger can ask again later.
                _SetVisible(false);
                _ResetLaunchCounter();
            };
        }

        public void ShowFeedbackPopup()
        {
            var popup = Popup<FeedbackPopup>.Show(new PopupArgs(
                Utils.GetTranslation("Rate App/Text/GiveFeedback"),
                Utils.GetTranslation("Rate App/Text/GiveFeedback2")))
            as FeedbackPopup;
            popup.OnFeedbackButtonPressed = (key) =>
            {
                Singleton<AnalyticsSystem>.Instance.LogEvent(
                    new AnalyticsEvent("RateAPPFeedback")
                    .AddParameter("Feedback", key));
                // Any feedback answer permanently disables prompting, the same way rating does.
                _SetDisabled(true);
                _SetVisible(false);
                _ResetLaunchCounter();
            };
        }
        #endregion
    }
}
