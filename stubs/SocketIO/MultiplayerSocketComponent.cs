// Stands in for the studio's SocketIO.MultiplayerSocketComponent: no server is reached.
using System;
using UnityEngine;

namespace SocketIO
{
    public class MultiplayerSocketComponent : MonoBehaviour
    {
        private Action<string> m_OnReceive;

        public void SetReceiveCallback(Action<string> callback)
        {
            m_OnReceive = callback;
        }
    }
}
