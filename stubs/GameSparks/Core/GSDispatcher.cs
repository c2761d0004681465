// Stands in for GameSparks' hidden updater: delivers the stand-in server's answers each frame.
using UnityEngine;

namespace GameSparks.Core
{
    internal class GSDispatcher : MonoBehaviour
    {
        private void Update()
        {
            GS._Update();
        }
    }
}
