using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Missions;
using Battleship.UI.MenuSystem;
using Xunit;
using Xunit.Abstractions;

namespace Battleship.Tests
{
    [Collection("Engine")]
    public class ProgressTests
    {
        readonly ITestOutputHelper m_Out;
        public ProgressTests(ITestOutputHelper o) { m_Out = o; }

        [Fact]
        public void Scratch()
        {
            Play play = Play.OnMainMenu();
            var mods = new GameModifiers { ChainedShotsEnabled = true, GridSize = 10, GameMode = EGameMode.Classic, Variation = EVariation.VsAI, AIDiff = 0 };
            var game = new Game(GamePlayer.ELogicType.AI, mods, "MaunsellFortsClassic", "ENG", "VIK", null);
            game.ExecuteAction(new ActionEndGame("player1", "player1"), true, false);
            ResultsMenu.Show(new ResultsArgs(game, null));
            play.Run("wait 3");
            m_Out.WriteLine(play.Screen);
            play.Run("press OnContinueClicked", "wait 1");
            m_Out.WriteLine(play.Screen);
            play.Run("wait 15");
            m_Out.WriteLine(play.Screen);
            play.Run("press OnMainMenuClicked", "wait 2");
            m_Out.WriteLine(play.Screen);
            File.WriteAllText("/tmp/progress-scratch/out.txt", play.Output.ToString());
            File.Delete(Path.Combine(play.SaveFolder, "PlayerPrefs.json"));
            var second = new Play(play.SaveFolder).Run("wait 6", "tap Key2", "tap Key0", "tap ConfirmButton", "wait 1",
                "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 8");
            m_Out.WriteLine(second.Screen);
            second.Run("press OnProfileClicked", "wait 2");
            m_Out.WriteLine(second.Screen);
            File.WriteAllText("/tmp/progress-scratch/out2.txt", second.Output.ToString());
        }
    }
}
