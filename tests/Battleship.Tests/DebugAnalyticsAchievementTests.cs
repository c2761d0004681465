using Battleship.Data;
using FENLEREN.Achievements;
using FENLEREN.Debugging;
using UnityEngine;
using Xunit;
using EAch = BattleshipAchievements.EAchievements;
using EStat = BattleshipAchievements.EAchievementStats;

namespace Battleship.Tests
{
    /// J15: the [DebugFunction] methods called as a debug caller would, and the tracking file;
    /// J17: analytics with and without consent; J18: achievements.
    [Collection("Engine")]
    public class DebugAnalyticsAchievementTests
    {
        [Fact]
        public void SaveUserAndLoadUserBringTheSavedProfileBack()
        {
            Play play = Play.OnMainMenu();
            User user = AppController.Instance.User;
            user.equipedCommanderId = "NPL";
            AppController.SaveUser();
            Assert.Contains("\"equipedCommanderId\":\"NPL\"", PlayerPrefs.GetString("user_save"));

            user.equipedCommanderId = "ENG";
            AppController.LoadUser();
            Assert.Equal("NPL", AppController.Instance.User.equipedCommanderId);
            Assert.DoesNotContain("Exception", play.Output.ToString());
        }

        [Fact]
        public void GiveEnergyCheatWithoutAMatchGivesNothing()
        {
            Play play = Play.OnMainMenu();
            GameController.GiveEnergyCheat(3);
            Assert.Contains("Give Energy failed: no game found", play.Output.ToString());
        }

        [Fact]
        public void TrackingWritesItsEventsToTheSessionFile()
        {
            Play play = Play.OnMainMenu().Run("press OnSoloPlayClicked", "wait 1", "press OnClassicModeSelected", "wait 1",
                "press OnArenaSelectedClicked", "wait 1", "press OnReadyClicked", "wait 1", "press OnReadyClicked", "wait 2");

            string folder = Path.Combine(play.SaveFolder, DebugSystem.SessionId);
            string file = Assert.Single(Directory.GetFiles(folder, "TrackFile_*.txt"));
            string[] lines = File.ReadAllLines(file);
            Assert.EndsWith("] Application started", lines[0]);
            Assert.Contains("] Starting VsAI  game with arena MontevideoClassic, commander ENG, opp commander ", lines[^1]);
        }

        [Fact]
        public void WithConsentTheGamesEventsReachBothHandlers()
        {
            Play play = Play.OnMainMenu().Run("press OnConnectToFacebookClicked", "wait 1", "press OnShopClicked", "wait 1");
            string log = play.Output.ToString();
            Assert.Contains("[Analytics] Init with 2 handlers", log);
            foreach (string handler in new[] { "Amazon", "Facebook" })
            {
                Assert.Contains($"[Analytics.{handler}] AppLaunched {{}}", log);
                Assert.Contains($"[Analytics.{handler}] FacebookLogin {{}}", log);
                Assert.Contains($"[Analytics.{handler}] ShopEnter {{}}", log);
            }
        }

        [Fact]
        public void WithoutConsentAnalyticsIsDisabledAndNothingReachesTheHandlers()
        {
            Play play = new Play().Run("wait 6", "tap Key4", "tap Key0", "tap ConfirmButton", "wait 1",
                "tap ConfirmButton", "wait 1", "tap CancelButton", "wait 1", "tap ConfirmButton", "wait 8",
                "press OnShopClicked", "wait 1");
            Assert.Equal(0, PlayerPrefs.GetInt("user_consent"));
            string log = play.Output.ToString();
            Assert.Contains("[Analytics] Disabled", log);
            Assert.DoesNotContain("[Analytics.", log);
        }

        [Fact]
        public void AStatUnlocksTheAchievementsWhoseNumberItReaches()
        {
            Play.OnMainMenu();
            BattleshipAchievements achievements = BattleshipAchievements.Instance;

            achievements.IncrementProgress(EStat.STAT_GAMES_WON_HARD);
            Assert.True(_Achieved(EAch.ACH_WIN_GAMES_HARD_1));
            Assert.False(_Achieved(EAch.ACH_WIN_GAMES_HARD_10));
            achievements.IncrementProgress(EStat.STAT_GAMES_WON_HARD, 8);
            Assert.False(_Achieved(EAch.ACH_WIN_GAMES_HARD_10));
            achievements.IncrementProgress(EStat.STAT_GAMES_WON_HARD);
            Assert.True(_Achieved(EAch.ACH_WIN_GAMES_HARD_10));

            achievements.IncrementProgress(EStat.STAT_MEDALS_COLLECTED, 40);
            Assert.True(_Achieved(EAch.ACH_COLLECT_MEDALS_12));
            Assert.True(_Achieved(EAch.ACH_COLLECT_MEDALS_38));
            Assert.False(_Achieved(EAch.ACH_COLLECT_MEDALS_128));
            Assert.False(_Achieved(EAch.ACH_WIN_GAMES_100));
        }

        [Fact]
        public void TheAllAchievedOneFollowsTheLastOfTheOthers()
        {
            Play.OnMainMenu();
            BattleshipAchievements achievements = BattleshipAchievements.Instance;
            for (EAch a = 0; a < EAch.ACH_ACCURACY_50; a++)
                achievements.SetAchieved(a);
            achievements.SetAchieved(EAch.ACH_RANK_UP);
            Assert.False(_Achieved(EAch.ACH_ACHIEVE_ALL));
            Assert.True(_Achieved(EAch.ACH_RANK_UP));

            achievements.SetAchieved(EAch.ACH_ACCURACY_50);
            Assert.True(_Achieved(EAch.ACH_ACHIEVE_ALL));
        }

        static bool _Achieved(EAch achievement)
        {
            return AchievementSystem.Instance.GetAchievementById(achievement.ToString()).achieved;
        }
    }
}
