// J2: a Classic match against the computer, from the main menu through the lobby, the deployment, the battle, the
// results and the rewards back to the main menu; and the rules it rests on (a cell fired at is refused, each
// difficulty reaches the computer).
using Battleship.Data;
using Battleship.FTUE;
using Battleship.View;
using UnityEngine;
using Xunit;

namespace Battleship.Tests
{
    [Collection("Engine")]
    public class ClassicMatchTests
    {
        /// Solo play, Classic, the second arena of the list (Maunsell Forts), its lobby.
        static readonly string[] s_ToLobby = { "press OnSoloPlayClicked", "wait 1", "press OnClassicModeSelected", "wait 1",
            "press SetSelectedIndex 1", "press OnArenaSelectedClicked", "wait 1" };

        [Fact]
        public void ClassicMatchOnEasyIsPlayedToAWinAndItsStatsAreKept()
        {
            Play play = Play.OnMainMenu().Run(s_ToLobby);
            Assert.Contains("ArenaNameLabel: Maunsell Forts", play.Screen);
            Assert.Contains("GamesPlayedLabel: 0", play.Screen);
            play.Run("press OnReadyClicked", "tap Easy", "press OnReadyClicked", "wait 2", "press PerformAutoRearrange");
            Assert.Contains("FleetDeploymentMenu", play.Menus);

            // One ship turned a full circle by four taps, dragged to free water and back, then ready.
            UIGridView deploy = _Grid("GridView");
            var (r, c) = _ShipCells(deploy)[0];
            var (r2, c2) = _FreeShift(deploy, r, c);
            play.Run($"cell GridView {r} {c}", $"cell GridView {r} {c}", $"cell GridView {r} {c}", $"cell GridView {r} {c}");
            play.Run($"drag GridView {r} {c} {r2} {c2}");
            Assert.Contains((r2, c2), _ShipCells(deploy));
            play.Run($"drag GridView {r2} {c2} {r} {c}", "press OnReadyClicked", "wait 1");
            Assert.Contains("FleetDeployed {Move: 2, Rearrange: 1, Rotate: 4}", play.Output.ToString());
            Assert.Contains("MaunsellFortsClassic", play.Output.ToString());

            // The battle: one miss (the computer answers on its turn), then every cell of the computer's ships.
            Game game = GameController.Instance.GetGame();
            GamePlayer me = game.GetLocalPlayer(), computer = game.GetOpponentForPlayer(me.playerId);
            var seen = new System.Text.StringBuilder();
            play.Settle(seen);
            play.Fire(computer.grid.cellList.First(x => x.ship == null), seen);
            Assert.True(game.currentTurn >= 2, "the computer played no turn");
            foreach (Cell cell in computer.grid.cellList.Where(x => x.ship != null))
                play.Fire(cell, seen);
            Assert.Contains("Miss", seen.ToString());
            Assert.Contains("Hit!", seen.ToString());
            Assert.Contains("Enemy turn", seen.ToString());
            Assert.Contains("Ship sunk!", seen.ToString());
            Assert.Contains("You win!", seen.ToString());
            Assert.Equal(me.playerId, game.winnerId);

            // Both players' stats on the results, faded in by the menu's clip after its sound: shots, hits, misses,
            // accuracy of the player, then the computer's.
            Assert.Contains("ResultsMenu", play.Menus);
            play.Run("wait 3");
            Assert.Contains("playing sound: SoundCommandersBannerSlidingDown", play.Output.ToString());
            Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<Battleship.UI.MenuSystem.ResultsMenu>().GetComponentsInChildren<TMPro.TextMeshProUGUI>().First(l => l.name == "TurnsLabel").color.a);
            string[] table = play.Screen.Split('\n').Where(l => l.Contains("TableEntryPrefab")).Select(l => l.Split(": ")[1].Trim()).ToArray();
            Assert.Equal(new[] { "Shots", "Hits", "Misses", "Accuracy", "Hit streak", "Score", "18", "17", "1", "94%" }, table.Take(10));
            int turns = game.currentTurn / 2;
            Assert.Equal((100 + (turns > 16 ? 20 : 100 - 5 * turns) + 94 + 100).ToString(), table[11]);
            Assert.Equal(computer.PlayerStats.Shots.ToString(), table[12]);
            play.Run("press OnContinueClicked", "wait 1");
            Assert.Contains("RewardsMenu", play.Menus);
            for (int i = 0; i < 30 && !play.Screen.Contains("MainMenuButton"); i++)
                play.Run("wait 1");
            play.Run("press OnMainMenuClicked", "wait 1");
            Assert.Equal("menus: MainMenu", play.Menus);

            // Kept in the profile: the next start's lobby shows the commander's game played and won.
            Play again = new Play(play.SaveFolder).Run("wait 6").Run(s_ToLobby);
            Assert.Contains("GamesPlayedLabel: 1", again.Screen);
            Assert.Contains("GamesWonLabel: 1", again.Screen);
        }

        [Fact]
        public void CellAlreadyFiredAtIsRefusedAndTheTurnStays()
        {
            Play play = _ToBattle("Normal");
            Game game = GameController.Instance.GetGame();
            GamePlayer me = game.GetLocalPlayer(), computer = game.GetOpponentForPlayer(me.playerId);
            Cell water = computer.grid.cellList.First(x => x.ship == null);
            play.Fire(water);
            int shots = me.PlayerStats.Shots, turn = game.currentTurn;

            play.Run($"cell OffenseGrid {water.id.row} {water.id.col}", "wait 4");
            Assert.Equal(shots, me.PlayerStats.Shots);
            Assert.Equal(turn, game.currentTurn);
            Assert.Equal(me.playerId, game.currentPlayerTurn);
            Assert.Equal(Cell.State.MISS, water.state);
        }

        [Fact]
        public void AHitThatOpensTheTurnIsAHitStreakOfOne()
        {
            Play play = _ToBattle("Easy");
            Game game = GameController.Instance.GetGame();
            GamePlayer me = game.GetLocalPlayer(), computer = game.GetOpponentForPlayer(me.playerId);
            play.Fire(computer.grid.cellList.First(x => x.ship != null)).Fire(computer.grid.cellList.First(x => x.ship == null));
            Assert.Equal(1, me.PlayerStats.LongestChain);
        }

        [Fact]
        public void HardFromTheLobbyReachesTheComputerWhichAnswersAMiss()
        {
            // The lobby's toggles are hidden by the Ready state before they are read.
            Play play = _ToBattle("Hard");
            Game game = GameController.Instance.GetGame();
            GamePlayer me = game.GetLocalPlayer(), computer = game.GetOpponentForPlayer(me.playerId);
            Assert.Equal(2, game.GameModifiers.AIDiff);
            Assert.Equal(Battleship.GameLogic.Player.AIPlayerLogic.EAIDifficulty.Hard, ((Battleship.GameLogic.Player.AIPlayerLogic)computer.Logic).aiDiff);

            int shotsTaken = me.grid.cellList.Count(x => !x.IsAttackable(false, true));
            play.Fire(computer.grid.cellList.First(x => x.ship == null));
            Assert.True(me.grid.cellList.Count(x => !x.IsAttackable(false, true)) > shotsTaken, "the computer fired no shot");
        }

        // ---- helpers: the player's view of the screen (grids, lessons, whose turn) ----

        /// A fresh start into the battle on that difficulty, on the player's turn with the opening lessons dismissed.
        static Play _ToBattle(string difficulty)
        {
            Play play = Play.OnMainMenu().Run(s_ToLobby).Run("press OnReadyClicked", "tap " + difficulty, "press OnReadyClicked",
                "wait 2", "press PerformAutoRearrange", "press OnReadyClicked", "wait 1");
            Assert.Contains("GameplayMenu", play.Menus);
            return play.Settle();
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
}
