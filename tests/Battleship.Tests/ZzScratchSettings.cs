using Xunit;
using Xunit.Abstractions;

namespace Battleship.Tests
{
    [Collection("Engine")]
    public class ZzScratchSettings
    {
        readonly ITestOutputHelper m_Out;
        public ZzScratchSettings(ITestOutputHelper o) { m_Out = o; }

        [Fact]
        public void Scratch()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            Play play = Play.OnMainMenu().Run("press OnDismiss");
            for (int m = 0; m < 2; m++)
            {
                play.Run("press OnSoloPlayClicked", "wait 1", "press OnClassicModeSelected", "wait 1", "press OnArenaSelectedClicked", "wait 1",
                    "press OnReadyClicked", "wait 1", "press OnReadyClicked", "wait 2", "press PerformAutoRearrange", "wait 1", "press OnReadyClicked", "wait 8");
                var game = GameController.Instance.GetGame();
                var grid = game.GetOpponentForPlayer(game.GetLocalPlayer().playerId).grid;
                foreach (var cell in grid.cellList.Where(c => c.ship != null).ToArray())
                {
                    play.Run("press OnDismiss", "press OnDismiss", "cell OffenseGrid " + cell.id.row + " " + cell.id.col, "wait 3");
                    m_Out.WriteLine(cell.id.row + "," + cell.id.col + " " + cell.state + " " + play.Screen.Split('\n').FirstOrDefault(l => l.Contains("TurnLabel")));
                }
                m_Out.WriteLine(play.Screen.Split('\n')[0]);
                play.Run("wait 5");
                m_Out.WriteLine(play.Screen.Split('\n')[0]);
                play.Run("press OnContinueClicked", "wait 10");
                m_Out.WriteLine(play.Screen.Split('\n')[0]);
                play.Run("press OnMainMenuClicked", "wait 3");
                m_Out.WriteLine(play.Screen);
            }
            m_Out.WriteLine(sw.ElapsedMilliseconds + " ms");
            m_Out.WriteLine(string.Join("\n", play.Output.ToString().Split('\n').Where(l => l.Contains("Rate") || l.Contains("Exception") || l.Contains("FTUE"))));
        }
    }
}
