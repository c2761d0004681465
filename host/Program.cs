// The start: plays the engine player's part. It registers the game's two scenes (Scenes.cs), loads scene 0,
// and reads the player's input as typed lines (Commands.cs) until `quit`, the game's own quit, or the end of the input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveFolder = args.Length > 0 ? args[0]
                : Environment.GetEnvironmentVariable("BATTLESHIP_SAVE") ?? Path.Combine(Environment.CurrentDirectory, "save");
            Scenes.Start(saveFolder);
            var commands = new Commands(Console.Out);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!commands.Run(line))
                    break;
            }
            return 0;
        }
    }
}
