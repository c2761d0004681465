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
            Scenes.Start(SaveFolder);
            m_Commands = new Commands(Output);
        }

        /// A first start that gives consent as an adult and waits on the main menu.
        public static Play OnMainMenu()
        {
            return new Play().Run("wait 6", "tap Key2", "tap Key0", "tap ConfirmButton", "wait 1",
                "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 8");
        }

        public Play Run(params string[] lines)
        {
            foreach (string line in lines)
                m_Commands.Run(line);
            return this;
        }

        public string Screen => m_Commands.Screen();

        /// The open menus and popups, as `screen` names them.
        public string Menus => Screen.Split('\n')[0];
    }
}
