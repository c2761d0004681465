// Stands in for Unity's UnityEngine.Application: a phone build whose data folder the host picks.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }

        public static NetworkReachability internetReachability
        {
            get { return EngineHost.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static string productName { get { return "Battleship"; } }
        public static string identifier { get { return "com.fenleren.battleship"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// This only prints the address, unlike Unity, which opens it with the device's handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }
}
