// Starts the game through the host's scene list, with its own save folder, and plays typed lines as a player
// does. The engine is one per process, so every test class joins the "Engine" collection and runs alone.
using Host;
using UnityEngine;
using Xunit;

namespace Battleship.Tests
{
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    public class Play
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly string SaveFolder;
        readonly Commands m_Commands;

        /// A start with a new save folder, or with the folder of an earlier start.
        public Play(string saveFolder = null)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "battleship-test-" + Guid.NewGuid().ToString("N"));
            Console.SetOut(Output);
            // The game's shared random (fleets, layouts, coin toss) and the engine's seeded, so a test plays the same match each run.
            Battleship.GameController.s_Random = new System.Random(0);
            UnityEngine.Random.InitState(0);
            Scenes.Start(SaveFolder);
            m_Commands = new Commands(Output);
        }

        /// A first start that gives consent as an adult and waits on the main menu; the product a test bought (before
        /// the store starts) is owned.
        public static Play OnMainMenu(string purchase = null)
        {
            Play play = new Play();
            if (purchase != null)
                UnityEngine.Purchasing.UnityPurchasing.TestMarkPurchased(purchase);
            return play.Run("wait 6", "tap Key2", "tap Key0", "tap ConfirmButton", "wait 1",
                "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 8");
        }

        /// From the main menu: solo play, Classic, the first arena's lobby, the difficulty's toggle tapped (else
        /// Normal), on to the deployment.
        public Play ToDeployment(string difficulty = null)
        {
            return Run("press OnSoloPlayClicked", "wait 1", "press OnClassicModeSelected", "wait 1", "press OnArenaSelectedClicked", "wait 1",
                "press OnReadyClicked", "wait 1", difficulty == null ? "" : "tap " + difficulty, "press OnReadyClicked", "wait 2");
        }

        /// The deployment's rearrange and ready: into the battle, its first lessons still open.
        public Play ToBattle(string difficulty = null)
        {
            return ToDeployment(difficulty).Run("press PerformAutoRearrange", "wait 1", "press OnReadyClicked", "wait 8");
        }

        /// A battle won by firing at every cell of the computer's ships, to the results.
        public Play WinMatch(string difficulty = null)
        {
            ToBattle(difficulty).Settle();
            Battleship.Data.Game game = Battleship.GameController.Instance.GetGame();
            foreach (Battleship.Data.Cell cell in game.GetOpponentForPlayer(game.GetLocalPlayer().playerId).grid.cellList.Where(c => c.ship != null))
                Fire(cell);
            return Run("wait 5");
        }

        public Play Run(params string[] lines)
        {
            foreach (string line in lines)
                m_Commands.Run(line);
            return this;
        }

        /// Taps the cell of the opponent's grid until the shot is taken, then waits for the player's next turn or
        /// the results.
        public Play Fire(Battleship.Data.Cell cell, System.Text.StringBuilder seen = null)
        {
            for (int tries = 0; tries < 5 && cell.IsAttackable(false, true); tries++)
            {
                Run($"cell OffenseGrid {cell.id.row} {cell.id.col}");
                for (int i = 0; i < 4 && cell.IsAttackable(false, true); i++)
                    Run("wait 0.5");
            }
            Assert.False(cell.IsAttackable(false, true), "the shot at " + cell.id + " was not taken\n" + Screen);
            return Settle(seen);
        }

        /// Waits, dismissing the lessons shown, until the player can fire again or the results show.
        public Play Settle(System.Text.StringBuilder seen = null)
        {
            for (int i = 0; i < 120; i++)
            {
                Run("wait 0.5");
                string screen = Screen;
                seen?.Append(screen);
                if (screen.Contains("ResultsMenu"))
                    break;
                Battleship.Data.Game game = Battleship.GameController.Instance.GetGame();
                if (Battleship.FTUE.FTUEController.Instance.GetCurrentLesson() != null)
                    Run("press OnDismiss");
                else if (game != null && game.currentPlayerTurn == game.GetLocalPlayer().playerId && Battleship.FeedbackController.Instance.IsFinished())
                    break;
            }
            return this;
        }

        /// From ResultsMenu to the rewards, until they show their main menu button.
        public Play ToRewards()
        {
            Run("press OnContinueClicked", "wait 1");
            for (int i = 0; i < 30 && !Screen.Contains("MainMenuButton"); i++)
                Run("wait 1");
            return this;
        }

        /// From ResultsMenu through the rewards back to MainMenu.
        public Play ToMainMenu()
        {
            return ToRewards().Run("press OnMainMenuClicked", "wait 1");
        }

        public string Screen => m_Commands.Screen();

        /// The open menus and popups, as `screen` names them.
        public string Menus => Screen.Split('\n')[0];
    }
}
