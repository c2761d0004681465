using Battleship.Data;
using Battleship.FTUE;
using Battleship.Ranks;
using Battleship.UI.MenuSystem;
using Battleship.View;
using UnityEngine;
using Xunit;

namespace Battleship.Tests
{
    /// One first start that plays a Classic match against the computer (easy, Maunsell Forts) to a win: a ship turned
    /// and moved in the deployment, one miss, then every cell of the computer's ships; through ResultsMenu and
    /// RewardsMenu back to MainMenu. The tests read what it showed and start again from copies of its save folder.
    public class FinishedMatch
    {
        public static readonly string[] ToLobby = { "press OnSoloPlayClicked", "wait 1", "press OnClassicModeSelected", "wait 1",
            "press SetSelectedIndex 1", "press OnArenaSelectedClicked", "wait 1" };

        public readonly string SaveFolder;
        public readonly string MainMenuBefore;
        public readonly string Lobby;
        public readonly bool ShipMoved;
        public readonly bool ComputerPlayed;
        public readonly string Seen;
        public readonly bool Won;
        public readonly string Results;
        public readonly bool ResultsFadedIn;
        public readonly int ComputerShots;
        public readonly string Rewards;
        public readonly string MainMenuAfter;
        public readonly string Log;
        public readonly int Stars;
        public readonly int Turns;

        public FinishedMatch()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss", "wait 1");
            MainMenuBefore = play.Screen;
            Lobby = play.Run(ToLobby).Screen;
            play.Run("press OnReadyClicked", "tap Easy", "press OnReadyClicked", "wait 2", "press PerformAutoRearrange");

            // One ship turned a full circle by four taps, dragged to free water and back, then ready.
            UIGridView deploy = _Grid("GridView");
            var (r, c) = _ShipCells(deploy)[0];
            var (r2, c2) = _FreeShift(deploy, r, c);
            play.Run($"cell GridView {r} {c}", $"cell GridView {r} {c}", $"cell GridView {r} {c}", $"cell GridView {r} {c}");
            play.Run($"drag GridView {r} {c} {r2} {c2}");
            ShipMoved = _ShipCells(deploy).Contains((r2, c2));
            play.Run($"drag GridView {r2} {c2} {r} {c}", "press OnReadyClicked", "wait 1");

            // The battle: one miss (the computer answers on its turn), then every cell of the computer's ships.
            Game game = GameController.Instance.GetGame();
            GamePlayer me = game.GetLocalPlayer(), computer = game.GetOpponentForPlayer(me.playerId);
            var seen = new System.Text.StringBuilder();
            play.Settle(seen);
            play.Fire(computer.grid.cellList.First(x => x.ship == null), seen);
            ComputerPlayed = game.currentTurn >= 2;
            foreach (Cell cell in computer.grid.cellList.Where(x => x.ship != null))
                play.Fire(cell, seen);
            Seen = seen.ToString();
            Won = game.winnerId == me.playerId;
            Turns = game.currentTurn;
            ComputerShots = computer.PlayerStats.Shots;
            Results = play.Run("wait 5").Screen;
            ResultsFadedIn = UnityEngine.Object.FindObjectOfType<ResultsMenu>().GetComponentsInChildren<TMPro.TextMeshProUGUI>().First(l => l.name == "TurnsLabel").color.a == 1f;
            Rewards = play.ToRewards().Screen;
            play.Run("press OnMainMenuClicked", "wait 1");
            MainMenuAfter = play.Screen;
            Stars = AppController.Instance.User.stars;
            Log = play.Output.ToString();
            SaveFolder = play.SaveFolder;
        }

        static UIGridView _Grid(string name)
        {
            return EngineHost.AllObjects().Where(o => o.activeInHierarchy && o.name == name).Select(o => o.GetComponent<UIGridView>()).Last();
        }

        /// The deploy grid's cells under a ship, as the player sees them, those of the first ship found first.
        static List<(int, int)> _ShipCells(UIGridView grid, UIPlayerShipView ship = null)
        {
            var cells = new List<(int, int)>();
            for (int r = 0; r < 10; r++)
                for (int c = 0; c < 10; c++)
                {
                    RectTransform rt = grid.GetCellView(r, c).rectTransform;
                    var compartment = grid.GetShipCompartmentByPosition(rt.TransformPoint(rt.rect.center));
                    if (compartment != null && (ship == null || compartment.shipView == ship))
                        cells.Add((r, c));
                }
            return cells;
        }

        /// A cell to drag the ship at (r, c) to, so that the whole ship lies on free water of the grid.
        static (int, int) _FreeShift(UIGridView grid, int r, int c)
        {
            RectTransform at = grid.GetCellView(r, c).rectTransform;
            var ship = grid.GetShipCompartmentByPosition(at.TransformPoint(at.rect.center)).shipView;
            var own = _ShipCells(grid, ship);
            var others = _ShipCells(grid).Except(own).ToList();
            for (int dr = -9; dr <= 9; dr++)
                for (int dc = -9; dc <= 9; dc++)
                {
                    var moved = own.Select(x => (x.Item1 + dr, x.Item2 + dc)).ToList();
                    if ((dr != 0 || dc != 0) && moved.All(x => x.Item1 >= 0 && x.Item1 < 10 && x.Item2 >= 0 && x.Item2 < 10 && !others.Contains(x) && !own.Contains(x)))
                        return (r + dr, c + dc);
                }
            throw new InvalidOperationException("no free water for the ship");
        }
    }

    /// The Classic match played to a win, and what it leaves: missions and ranks, the profile, the saved profile.
    [Collection("Engine")]
    public class ProgressTests : IClassFixture<FinishedMatch>
    {
        readonly FinishedMatch m_Match;

        public ProgressTests(FinishedMatch match)
        {
            m_Match = match;
        }

        [Fact]
        public void ClassicMatchOnEasyIsPlayedToAWinAndItsStatsAreKept()
        {
            Assert.Contains("ArenaNameLabel: Maunsell Forts", m_Match.Lobby);
            Assert.Contains("GamesPlayedLabel: 0", m_Match.Lobby);
            Assert.DoesNotContain("ShareCodeButton", m_Match.Lobby);
            Assert.DoesNotContain("InviteFBFriendButton", m_Match.Lobby);
            Assert.True(m_Match.ShipMoved, "the dragged ship did not move");
            Assert.Contains("FleetDeployed {Move: 2, Rearrange: 1, Rotate: 4}", m_Match.Log);
            Assert.Contains("MaunsellFortsClassic", m_Match.Log);
            Assert.True(m_Match.ComputerPlayed, "the computer played no turn");
            foreach (string banner in new[] { "Miss", "Hit!", "Enemy turn", "Ship sunk!", "You win!" })
                Assert.Contains(banner, m_Match.Seen);
            Assert.True(m_Match.Won);

            // Both players' stats on the results, faded in by the menu's clip after its sound: shots, hits, misses,
            // accuracy of the player, then the computer's.
            Assert.StartsWith("menus: ResultsMenu", m_Match.Results);
            Assert.Contains("playing sound: SoundCommandersBannerSlidingDown", m_Match.Log);
            Assert.True(m_Match.ResultsFadedIn);
            string[] table = m_Match.Results.Split('\n').Where(l => l.Contains("TableEntryPrefab")).Select(l => l.Split(": ")[1].Trim()).ToArray();
            Assert.Equal(new[] { "Shots", "Hits", "Misses", "Accuracy", "Hit streak", "Score", "18", "17", "1", "94%" }, table.Take(10));
            int turns = m_Match.Turns / 2;
            Assert.Equal((100 + (turns > 16 ? 20 : 100 - 5 * turns) + 94 + 100).ToString(), table[11]);
            Assert.Equal(m_Match.ComputerShots.ToString(), table[12]);
            Assert.StartsWith("menus: MainMenu", m_Match.MainMenuAfter);

            // Kept in the profile: the next start's lobby shows the commander's game played and won.
            Play again = new Play(_Copy()).Run("wait 6").Run(FinishedMatch.ToLobby);
            Assert.Contains("GamesPlayedLabel: 1", again.Screen);
            Assert.Contains("GamesWonLabel: 1", again.Screen);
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
            // The animated badge switches to the new rank on its clip's events; the overlay goes as a whole.
            foreach (string sound in new[] { "SoundRankBadgeSwitching", "SoundRankNumberChanging", "SoundRankStarAddedToBadge" })
                Assert.Contains("playing sound: " + sound, m_Match.Log);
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
            Assert.Equal(new[] { "RankLabel: 2" }, m_Match.MainMenuAfter.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("RankLabel")));
            Assert.Equal(after, _Missions(m_Match.MainMenuAfter));

            // One star short of the first rank past the list: the second game in Maunsell Forts completes its mission,
            // ranks up to 76 and the bar starts on the 10 stars of rank 77.
            int listed = Enumerable.Range(1, 75).Sum(r => RankSystem.GetRankInfo(r).starsNeeded);
            Play play = new Play(_Copy(save => save["stars"] = listed + 9)).Run("wait 8", "press OnDismiss", "wait 1").Run(FinishedMatch.ToLobby)
                .Run("press OnReadyClicked", "tap Easy", "press OnReadyClicked", "wait 2", "press PerformAutoRearrange", "press OnReadyClicked", "wait 8").Settle();
            Game game = GameController.Instance.GetGame();
            foreach (Cell cell in game.GetOpponentForPlayer(game.GetLocalPlayer().playerId).grid.cellList.Where(c => c.ship != null))
                play.Fire(cell);
            string rewards = play.Run("wait 5").ToRewards().Screen;
            Assert.Contains("RankLabel: 76", rewards);
            Assert.Contains("ProgressLabel: 0/10", rewards);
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

            // A save from before the best score and the later stats were kept: those read as none.
            string older = _Copy(save =>
            {
                foreach (var commander in save["stats"]["UserStats"]["$values"].SelectMany(u => ((Newtonsoft.Json.Linq.JObject)u["m_Stats"]).Properties()))
                    if (!commander.Name.StartsWith("$"))
                        commander.Value["$values"] = new Newtonsoft.Json.Linq.JArray(commander.Value["$values"].Take(13));
            });
            lines = new Play(older).Run("wait 8", "press OnProfileClicked", "wait 1").Screen.Split('\n').Select(l => l.Trim()).ToArray();
            Assert.Equal("menus: ProfileMenu", lines[0]);
            Assert.Equal(new[] { "Value: 17 Hits", "Value: 0", "Value: 94%" }, new[] { "streak", "score", "accuracy" }.Select(l => _After(lines, l)));
            Assert.Equal("Value: 1", _After(lines, "Stat: Games played"));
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

            // The blueprints and blueprint points of a profile are loaded with it, and saved again.
            play = new Play(_Copy(save =>
            {
                save["blueprintPoints"] = 5;
                save["blueprints"] = Newtonsoft.Json.Linq.JArray.Parse("[{\"id\":\"ENG1\",\"rarity_\":\"C\"}]");
            })).Run("wait 8");
            Assert.Equal(5, AppController.Instance.User.blueprintPoints);
            Assert.Equal("ENG1", AppController.Instance.User.blueprints.Single().id);
            AppController.Instance.User.Save();
            Assert.Contains("\"blueprintPoints\":5", PlayerPrefs.GetString("user_save"));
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

        /// A copy of the match's save folder, so each test starts again from the same profile; edit changes its saved
        /// user (PlayerPrefs' user_save).
        string _Copy(Action<Newtonsoft.Json.Linq.JObject> edit = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "battleship-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(m_Match.SaveFolder))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            if (edit != null)
            {
                string prefsFile = Path.Combine(folder, "PlayerPrefs.json");
                var prefs = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(prefsFile));
                var save = Newtonsoft.Json.Linq.JObject.Parse((string)prefs["user_save"]);
                edit(save);
                prefs["user_save"] = save.ToString(Newtonsoft.Json.Formatting.None);
                File.WriteAllText(prefsFile, prefs.ToString());
            }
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
