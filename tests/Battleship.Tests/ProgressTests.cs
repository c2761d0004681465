using Battleship.Data;
using Battleship.FTUE;
using Battleship.Ranks;
using Battleship.UI.MenuSystem;
using UnityEngine;
using Xunit;

namespace Battleship.Tests
{
    /// One first start that plays a Classic match against the computer (easy, Maunsell Forts) to a win and goes
    /// through ResultsMenu and RewardsMenu back to MainMenu; the tests read what it showed and start again from
    /// copies of its save folder.
    public class FinishedMatch
    {
        public readonly string SaveFolder;
        public readonly string MainMenuBefore;
        public readonly string Results;
        public readonly string Rewards;
        public readonly string MainMenuAfter;
        public readonly string Log;
        public readonly int Stars;
        public readonly int Turns;

        public FinishedMatch()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss", "wait 1");
            MainMenuBefore = play.Screen;
            play.Run("press OnSoloPlayClicked", "wait 1", "press OnClassicModeSelected", "wait 1", "press SetSelectedIndex 1",
                "press OnArenaSelectedClicked", "wait 1", "press OnReadyClicked", "tap Easy", "press OnReadyClicked", "wait 2",
                "press PerformAutoRearrange", "press OnReadyClicked", "wait 1");
            play.Settle();
            Game game = GameController.Instance.GetGame();
            GamePlayer computer = game.GetOpponentForPlayer(game.GetLocalPlayer().playerId);
            play.Fire(computer.grid.cellList.First(x => x.ship == null));
            foreach (Cell cell in computer.grid.cellList.Where(x => x.ship != null))
                play.Fire(cell);
            Turns = game.currentTurn;
            Results = play.Run("wait 5").Screen;
            play.Run("press OnContinueClicked", "wait 1");
            for (int i = 0; i < 30 && !play.Screen.Contains("MainMenuButton"); i++)
                play.Run("wait 1");
            Rewards = play.Screen;
            play.Run("press OnMainMenuClicked", "wait 1");
            MainMenuAfter = play.Screen;
            Stars = AppController.Instance.User.stars;
            Log = play.Output.ToString();
            SaveFolder = play.SaveFolder;
        }
    }

    /// J7 missions and ranks, J8 profile, J14 saving the profile.
    [Collection("Engine")]
    public class ProgressTests : IClassFixture<FinishedMatch>
    {
        readonly FinishedMatch m_Match;

        public ProgressTests(FinishedMatch match)
        {
            m_Match = match;
        }

        [Fact]
        public void FinishedMatchCompletesTheFirstMissionGivesItsStarsRanksUpAndBringsANewMission()
        {
            string[] before = _Missions(m_Match.MainMenuBefore);
            Assert.Equal(new[] { "MissionObjectiveLabel: Play 1 game", "MissionRewardLabel: 2", "ProgressLabel: 0/1",
                "MissionObjectiveLabel: Hit a ship before any of yours is hit in 4 games", "MissionRewardLabel: 2", "ProgressLabel: 0/4",
                "MissionObjectiveLabel: Play 2 games in Maunsell Forts", "MissionRewardLabel: 1", "ProgressLabel: 0/2" }, before);
            Assert.Contains("RankLabel: 1", m_Match.MainMenuBefore);
            Assert.Contains("ProgressLabel: 0/2", m_Match.MainMenuBefore);

            // The rewards: the first mission is done and gives its 2 stars, which fill the rank bar of rank 1 (2 stars)
            // and rank up; a new mission takes its slot; the others stay and advance by the match (a game in Maunsell
            // Forts, on its Classic grid).
            Assert.StartsWith("menus: RewardsMenu", m_Match.Rewards);
            Assert.Contains("COMPLETED MISSION: PlayFirstGameMission", m_Match.Log);
            Assert.Equal(2, m_Match.Stars);
            Assert.Contains("[UI.RewardsMenu] Rank bar full", m_Match.Log);
            Assert.Contains("playing sound: SoundRankUpCelebration", m_Match.Log);
            Assert.Contains("RankLabel: 2", m_Match.Rewards);
            Assert.Contains("ProgressLabel: 0/3", m_Match.Rewards);
            string[] after = _Missions(m_Match.Rewards);
            Assert.Equal(9, after.Length);
            Assert.NotEqual("MissionObjectiveLabel: Play 1 game", after[0]);
            Assert.StartsWith("ProgressLabel: 0/", after[2]);
            Assert.Equal(before.Skip(3).Where(l => !l.StartsWith("ProgressLabel")), after.Skip(3).Where(l => !l.StartsWith("ProgressLabel")));
            Assert.Equal("ProgressLabel: 1/2", after[8]);
            Assert.Contains("MainMenuButton", m_Match.Rewards.Split('\n').Last(l => l.StartsWith("buttons:")));

            Assert.StartsWith("menus: MainMenu", m_Match.MainMenuAfter);
            Assert.Contains("RankLabel: 2", m_Match.MainMenuAfter);
            Assert.Equal(after, _Missions(m_Match.MainMenuAfter));
        }

        [Fact]
        public void ProfileShowsNameBadgeRecordsAndTheTablesOfTheMatchesPlayed()
        {
            Play play = new Play(_Copy()).Run("wait 8", "press OnProfileClicked", "wait 1");
            string[] lines = play.Screen.Split('\n').Select(l => l.Trim()).ToArray();
            Assert.Equal("menus: ProfileMenu", lines[0]);
            Assert.Contains("FacebookNameLabel: " + Battleship.GameSparks.GameSparksService.Instance.playerUserName, lines);
            Assert.Contains("RankLabel: 2", lines);

            // Records: 17 hits in a row, the score of the results, 17 of 18 shots, and the turns of the win.
            string score = m_Match.Results.Split('\n').Where(l => l.Contains("TableEntryPrefab")).Select(l => l.Split(": ")[1].Trim()).ElementAt(11);
            Assert.Equal(new[] { "Value: 17 Hits", "Value: " + score, "Value: 94%", "Value: " + m_Match.Turns / 2 + " Turns" },
                new[] { "streak", "score", "accuracy", "game" }.Select(l => _After(lines, l)));
            Assert.NotEqual("Value: 0 Turns", _After(lines, "game"));

            // The totals of the matches played, and the favourite commander.
            Assert.Equal(new[] { "Value: 1", "Value: 1", "Value: 2", "Value: 1", "Value: 17", "Value: 1", "Value: 5", "Value: Engineer" },
                new[] { "Stat: Games played", "Stat: Games won", "Stat: Medals", "Stat: Missions completed", "Stat: Hits",
                    "Stat: Misses", "Stat: Ships destroyed", "Stat: Favourite commander" }.Select(l => _After(lines, l)));

            // Classic against Commanders, row by row.
            int vs = Array.IndexOf(lines, "Stat: VS");
            Assert.Equal(new[] { "Classic: " + score, "Classic: 1", "Classic: 1", "Classic: 17", "Classic: 1", "Classic: 94", "Classic: 5" },
                lines.Skip(vs + 2).Where(l => l.StartsWith("Classic:")).ToArray());
            Assert.Equal(Enumerable.Repeat("Commanders: 0", 7), lines.Skip(vs + 2).Where(l => l.StartsWith("Commanders:")));
        }

        [Fact]
        public void SecondStartLoadsTheSavedProfileOnTheMainMenu()
        {
            Play play = new Play(_Copy()).Run("wait 8", "press OnDismiss", "wait 1");
            Assert.StartsWith("menus: MainMenu", play.Screen);
            Assert.Contains("RankLabel: 2", play.Screen);
            Assert.Contains("ProgressLabel: 0/3", play.Screen);
            Assert.Equal(_Missions(m_Match.MainMenuAfter), _Missions(play.Screen));
            User user = AppController.Instance.User;
            Assert.Equal(2, user.stars);
            Assert.Equal(1, user.GetStats(EGameMode.Classic).GetStat("ENG", UserStats.EUserStat.GamesWon));
            // Signed in again, the start keeps the loaded profile on the server too.
            Assert.Contains("saved user to GS.", play.Output.ToString());
        }

        [Fact]
        public void ANewInstallGetsTheProfileBackFromTheServerOnlyWithConsent()
        {
            // A start on this device keeps the profile on the server too; then the app is installed anew.
            string folder = _Copy();
            new Play(folder).Run("wait 8");
            File.Delete(Path.Combine(folder, "PlayerPrefs.json"));
            Play play = new Play(folder).Run("wait 6", "tap Key4", "tap Key0", "tap ConfirmButton", "wait 1",
                "tap ConfirmButton", "wait 1", "tap CancelButton", "wait 1", "tap ConfirmButton", "wait 8", "press OnDismiss", "wait 1");
            Assert.Equal(0, PlayerPrefs.GetInt("user_consent"));
            Assert.DoesNotContain("[GS.Misc] loading save", play.Output.ToString());
            Assert.Contains("RankLabel: 1", play.Screen);
            Assert.Contains("MissionObjectiveLabel: Play 1 game", play.Screen);

            File.Delete(Path.Combine(folder, "PlayerPrefs.json"));
            play = new Play(folder).Run("wait 6", "tap Key2", "tap Key0", "tap ConfirmButton", "wait 1",
                "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 8", "press OnDismiss", "wait 1");
            Assert.Contains("[GS.Misc] loading save", play.Output.ToString());
            Assert.Contains("RankLabel: 2", play.Screen);
            Assert.Equal(_Missions(m_Match.MainMenuAfter), _Missions(play.Screen));
            Assert.Equal(2, AppController.Instance.User.stars);
        }

        /// A rank begins where the stars of the ranks before it in Ranks/ranks add up (as the medals in
        /// Utils.GetRankProgressFromMedals); past the last listed rank every 10 stars give one more.
        [Fact]
        public void RanksBeginAtTheThresholdsOfTheRanksFile()
        {
            int[] stars = Resources.Load<TextAsset>("Ranks/ranks").text.Split('\n').Skip(1).Where(l => l.Trim().Length > 0)
                .Select(l => int.Parse(l.Split('\t')[2])).ToArray();
            Assert.Equal(75, RankSystem.maxRank);
            int total = stars.Sum();
            for (int s = 0; s < total + 25; s++)
            {
                int rank = RankSystem.GetRankFromStars(s);
                Assert.InRange(s, RankSystem.GetTotalStarsToRank(rank), RankSystem.GetTotalStarsToRank(rank + 1) - 1);
                if (s < total)
                    Assert.Equal(Utils.GetRankProgressFromMedals(s, out _, out _), rank);
            }
            Assert.Equal(new[] { 1, 1, 2, 2, 3 }, new[] { 0, 1, 2, 4, 5 }.Select(s => RankSystem.GetRankFromStars(s)));
            Assert.Equal(75, RankSystem.GetRankFromStars(total));
            Assert.Equal(76, RankSystem.GetRankFromStars(total + 10));
        }

        /// A copy of the match's save folder, so each test starts again from the same profile.
        string _Copy()
        {
            string folder = Path.Combine(Path.GetTempPath(), "battleship-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(m_Match.SaveFolder))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }

        /// The mission bars' lines of a screen: objective, reward and progress of each.
        static string[] _Missions(string screen)
        {
            string[] lines = screen.Split('\n').Select(l => l.Trim()).ToArray();
            int first = Array.FindIndex(lines, l => l.StartsWith("MissionObjectiveLabel"));
            return lines.Skip(first).Where(l => l.StartsWith("Mission") || l.StartsWith("ProgressLabel")).ToArray();
        }

        /// The line after the first one that reads the given text (a record's label ends in its last word).
        static string _After(string[] lines, string label)
        {
            return lines[Array.IndexOf(lines, label) + 1];
        }
    }
}
