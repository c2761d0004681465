// Stands in for GameSparks' GameSparks.Core.GS: the connection state (lost while the phone's network is off) and its
// events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        private static Action<bool> s_OnAvailable;
        private static Action<string> s_OnAuthenticated;
        private static GSDispatcher s_Dispatcher;
        private static List<Action> s_Pending = new List<Action>();
        private static bool s_Connecting;

        public static bool Available { get; private set; }

        public static bool Authenticated { get; private set; }

        public static event Action<bool> GameSparksAvailable
        {
            add { _EnsureDispatcher(); s_OnAvailable += value; }
            remove { s_OnAvailable -= value; }
        }

        public static event Action<string> GameSparksAuthenticated
        {
            add { _EnsureDispatcher(); s_OnAuthenticated += value; }
            remove { s_OnAuthenticated -= value; }
        }

        /// <summary>
        /// The stand-in server answers at once; the answer reaches the caller on the next frame.
        /// </summary>
        internal static void _Send(GSData request, Action<GSData> onResponse)
        {
            _EnsureDispatcher();
            GSData response = GSLocalServer.Handle(request);
            s_Pending.Add(() =>
            {
                string userId = response.GetString("userId");
                if (response.GetString("@class") == ".AuthenticationResponse" && userId != null)
                {
                    Authenticated = true;
                    if (s_OnAuthenticated != null)
                    {
                        s_OnAuthenticated(userId);
                    }
                }
                onResponse(response);
            });
        }

        /// <summary>
        /// Connects again with the current settings; the availability event follows on the next
        /// frame, after the answers already on their way.
        /// </summary>
        internal static void _Reconnect()
        {
            _EnsureDispatcher();
            s_Connecting = true;
        }

        internal static void _Update()
        {
            List<Action> pending = s_Pending;
            s_Pending = new List<Action>();
            foreach (Action a in pending)
            {
                a();
            }
            // The server is reached through the phone's network: with it off, the connection is lost (and made
            // again once it is back on).
            bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
            if (s_Connecting && reachable)
            {
                s_Connecting = false;
                Available = true;
                if (s_OnAvailable != null)
                {
                    s_OnAvailable(true);
                }
            }
            else if (Available && !reachable)
            {
                s_Connecting = true;
                Available = false;
                if (s_OnAvailable != null)
                {
                    s_OnAvailable(false);
                }
            }
        }

        private static void _EnsureDispatcher()
        {
            if (s_Dispatcher != null)
            {
                return;
            }
            if (!ReferenceEquals(s_Dispatcher, null))
            {
                // The previous dispatcher was destroyed with its engine run: this is a new start.
                s_OnAvailable = null;
                s_OnAuthenticated = null;
                s_Pending.Clear();
                Available = false;
                Authenticated = false;
                GSLocalServer._Reset();
            }
            GameObject go = new GameObject("GameSparksDispatcher");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Dispatcher = go.AddComponent<GSDispatcher>();
            s_Connecting = true;
        }
    }
}
