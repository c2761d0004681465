// The rules a Classic match against the computer rests on: a cell fired at is refused, a lone hit is a streak, each
// difficulty reaches the computer (the whole match: ProgressTests).
using Battleship.Data;
using Xunit;

namespace Battleship.Tests
{
    /// <summary>
    /// Shares the Engine collection, so xUnit runs these tests one at a time with the others in it,
    /// never in parallel with them.
    /// </summary>
    [Collection("Engine")]
    public class ClassicMatchTests
    {
        [Fact]
        public void CellAlreadyFiredAtIsRefusedAndTheTurnStays()
        {
            Play play = Play.OnMainMenu().ToBattle("Normal").Settle();
            Game game = GameController.Instance.GetGame();
            GamePlayer me = game.GetLocalPlayer(), computer = game.GetOpponentForPlayer(me.playerId);
            Cell water = computer.grid.cellList.First(x => x.ship == null);
            play.Fire(water);
            // Taken after the first shot, so the asserts below check that the repeated tap leaves
            // the shot count, the turn number and the player to move as they were.
            int shots = me.PlayerStats.Shots, turn = game.currentTurn;

            // The same cell tapped again through the grid; the 4-second wait gives an accepted
            // shot time to show in the stats or in a change of turn.
            play.Run($"cell OffenseGrid {water.id.row} {water.id.col}", "wait 4");
            Assert.Equal(shots, me.PlayerStats.Shots);
            Assert.Equal(turn, game.currentTurn);
            Assert.Equal(me.playerId, game.currentPlayerTurn);
            Assert.Equal(Cell.State.MISS, water.state);
        }

        [Fact]
        public void AHitThatOpensTheTurnIsAHitStreakOfOne()
        {
            Play play = Play.OnMainMenu().ToBattle("Easy").Settle();
            Game game = GameController.Instance.GetGame();
            GamePlayer me = game.GetLocalPlayer(), computer = game.GetOpponentForPlayer(me.playerId);
            // A hit, then a miss that ends the streak: one hit in a row, so the longest chain
            // recorded is 1, not 0.
            play.Fire(computer.grid.cellList.First(x => x.ship != null)).Fire(computer.grid.cellList.First(x => x.ship == null));
            Assert.Equal(1, me.PlayerStats.LongestChain);
        }

        [Fact]
        public void HardFromTheLobbyReachesTheComputerWhichAnswersAMiss()
        {
            // The lobby's toggles are hidden by the Ready state before they are read.
            Play play = Play.OnMainMenu().ToBattle("Hard").Settle();
            Game game = GameController.Instance.GetGame();
            GamePlayer me = game.GetLocalPlayer(), computer = game.GetOpponentForPlayer(me.playerId);
            // The Hard choice is stored as 2 in the game's modifiers and must also reach the
            // computer's logic as its Hard difficulty.
            Assert.Equal(2, game.GameModifiers.AIDiff);
            Assert.Equal(Battleship.GameLogic.Player.AIPlayerLogic.EAIDifficulty.Hard, ((Battleship.GameLogic.Player.AIPlayerLogic)computer.Logic).aiDiff);

            // Counts the cells of the player's own grid that can no longer be attacked; after the
            // player's miss the computer's reply must raise this count.
            int shotsTaken = me.grid.cellList.Count(x => !x.IsAttackable(false, true));
            play.Fire(computer.grid.cellList.First(x => x.ship == null));
            Assert.True(me.grid.cellList.Count(x => !x.IsAttackable(false, true)) > shotsTaken, "the computer fired no shot");
        }
    }
}
