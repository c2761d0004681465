// Stands in for GameSparks' global GameSparksUnity component: Reset reconnects with the settings.
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
    public void Reset()
    {
        GameSparks.Core.GS._Reconnect();
    }
}
