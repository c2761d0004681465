/*
 * Drives the game through the Play harness and checks its effects: the user profile saved to and
 * loaded from PlayerPrefs, the energy cheat, the session tracking file, analytics when consent is
 * refused, and achievement unlocks. Each test starts a Play, either on the main menu or from first
 * launch, and feeds it scripted "press", "tap" and "wait" commands. It then inspects PlayerPrefs,
 * the log output, screen labels, open menus and the achievement system. The tests share engine
 * singletons such as AppController.Instance, and xUnit does not run tests of one collection in
 * parallel.
 */
using Battleship.Data;
using FENLEREN.Achievements;
using FENLEREN.Debugging;
using UnityEngine;
using Xunit;
using EAch = BattleshipAchievements.EAchievements;
using EStat = BattleshipAchievements.EAchievementStats;

namespace Battleship.Tests
{
    /// The [DebugFunction] methods called as a debug caller would, and the tracking file; analytics without consent
    /// (with consent: the pause, settings and rating tests); achievements.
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

            // The in-memory value is changed after saving, so reading "NPL" back proves LoadUser
            // restores it from "user_save".
            user.equipedCommanderId = "ENG";
            AppController.LoadUser();
            Assert.Equal("NPL", AppController.Instance.User.equipedCommanderId);
            Assert.DoesNotContain("Exception", play.Output.ToString());
        }

        [Fact]
        public void GiveEnergyCheatGivesTheLocalPlayerEnergyInARunningMatchOnly()
        {
            Play play = Play.OnMainMenu();
            // On the main menu no game exists yet, so the cheat only logs a failure and gives
            // nothing.
            GameController.GiveEnergyCheat(3);
            Assert.Contains("Give Energy failed: no game found", play.Output.ToString());

            play.Run("press OnDismiss").ToBattle().Settle();
            GamePlayer local = GameController.Instance.GetGame().GetLocalPlayer();
            int before = local.Energy;
            GameController.GiveEnergyCheat(3);
            // The wait lets the label catch up: if energy was 2, both the player and "EnergyLabel:
            // 5" should show 5.
            play.Run("wait 1");
            Assert.Equal(before + 3, local.Energy);
            Assert.Contains("EnergyLabel: " + (before + 3), play.Screen);
        }

        [Fact]
        public void TrackingWritesItsEventsToTheSessionFile()
        {
            Play play = Play.OnMainMenu().ToDeployment();

            // Tracking files sit in a folder named after the session id, and Assert.Single
            // requires exactly one of them.
            string folder = Path.Combine(play.SaveFolder, DebugSystem.SessionId);
            string file = Assert.Single(Directory.GetFiles(folder, "TrackFile_*.txt"));
            string[] lines = File.ReadAllLines(file);
            Assert.EndsWith("] Application started", lines[0]);
            // The last line is the deployment start; the double space after "VsAI" matches the
            // text as it is logged.
            Assert.Contains("] Starting VsAI  game with arena MontevideoClassic, commander ENG, opp commander ", lines[^1]);
        }

        [Fact]
        public void WithoutConsentAnalyticsIsDisabledAndNothingReachesTheHandlers()
        {
            // A fresh Play starts from first launch. The script taps through the opening screens,
            // with one CancelButton among the ConfirmButtons, and the test expects user_consent to
            // end up at 0.
            Play play = new Play().Run("wait 6", "tap Key4", "tap Key0", "tap ConfirmButton", "wait 1",
                "tap ConfirmButton", "wait 1", "tap CancelButton", "wait 1", "tap ConfirmButton", "wait 8");
            play.ToBattle();
            Assert.Equal(0, PlayerPrefs.GetInt("user_consent"));
            string log = play.Output.ToString();
            Assert.Contains("[Analytics] Disabled", log);
            Assert.Contains("[GameController] EnterGame", log);
            // "[Analytics." matches only lines with a dotted handler prefix, so the "[Analytics]
            // Disabled" line above does not trip it.
            Assert.DoesNotContain("[Analytics.", log);
        }

        [Fact]
        public void AWonHardMatchUnlocksItsAchievementsThroughTheResultsAndRewards()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss").WinMatch("Hard");
            Assert.Equal("menus: ResultsMenu", play.Menus);
            foreach (EAch a in new[] { EAch.ACH_STREAK_4, EAch.ACH_WIN_GAMES_HARD_1, EAch.ACH_ACCURACY_50, EAch.ACH_SCORE_300 })
                Assert.True(_Achieved(a), a.ToString());
            foreach (EAch a in new[] { EAch.ACH_WIN_GAMES_HARD_10, EAch.ACH_WIN_GAMES_100, EAch.ACH_RANK_UP, EAch.ACH_ACHIEVE_ALL })
                Assert.False(_Achieved(a), a.ToString());
            Assert.Contains("[Achievements] STAT_SHIPS_DESTROYED progress 5", play.Output.ToString());

            // ACH_RANK_UP stays locked on the results screen and unlocks only once the rewards
            // screen shows rank 2.
            play.Run("press OnContinueClicked", "wait 5");
            Assert.Equal("menus: RewardsMenu", play.Menus);
            Assert.Contains("RankLabel: 2", play.Screen);
            Assert.True(_Achieved(EAch.ACH_RANK_UP));
            Assert.Contains("[Achievements] STAT_MEDALS_COLLECTED progress 2", play.Output.ToString());
        }

        [Fact]
        public void AStatUnlocksTheAchievementsWhoseNumberItReaches()
        {
            Play play = Play.OnMainMenu();
            BattleshipAchievements.Instance.IncrementProgress(EStat.STAT_GAMES_WON_HARD);
            Assert.True(_Achieved(EAch.ACH_WIN_GAMES_HARD_1));
            Assert.False(_Achieved(EAch.ACH_WIN_GAMES_HARD_10));
            // 1 + 8 = 9 hard wins, still one short of the 10 this achievement needs.
            BattleshipAchievements.Instance.IncrementProgress(EStat.STAT_GAMES_WON_HARD, 8);
            Assert.False(_Achieved(EAch.ACH_WIN_GAMES_HARD_10));

            // The next start goes on from the saved progress and keeps what was achieved.
            new Play(play.SaveFolder).Run("wait 6");
            BattleshipAchievements achievements = BattleshipAchievements.Instance;
            Assert.True(_Achieved(EAch.ACH_WIN_GAMES_HARD_1));
            Assert.False(_Achieved(EAch.ACH_WIN_GAMES_HARD_10));
            // After the restart the saved 9 plus this 1 reaches 10.
            achievements.IncrementProgress(EStat.STAT_GAMES_WON_HARD);
            Assert.True(_Achieved(EAch.ACH_WIN_GAMES_HARD_10));

            // A total of 40 passes the 12 and 38 medal thresholds but stays under 128.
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
            // The loop depends on the enum's numeric order and sets every value below
            // ACH_ACCURACY_50. ACH_RANK_UP is set separately, and the test treats ACH_ACCURACY_50
            // as the one still missing.
            for (EAch a = 0; a < EAch.ACH_ACCURACY_50; a++)
                achievements.SetAchieved(a);
            achievements.SetAchieved(EAch.ACH_RANK_UP);
            Assert.False(_Achieved(EAch.ACH_ACHIEVE_ALL));

            achievements.SetAchieved(EAch.ACH_ACCURACY_50);
            Assert.True(_Achieved(EAch.ACH_ACHIEVE_ALL));
        }

        static bool _Achieved(EAch achievement)
        {
            // Looks the achievement up by its enum name and reads its achieved flag.
            return AchievementSystem.Instance.GetAchievementById(achievement.ToString()).achieved;
        }
    }
}
