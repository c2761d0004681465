using System;
using UnityEngine;

namespace Battleship.UI.VFX
{
    /// <summary>
    /// Inspector entry of ObjectPoolManager: the key of a pool and the prefab it instantiates.
    /// </summary>
    [Serializable]
    public class ObjectPoolPair
    {
        public string id;
        public GameObject prefab;
    }
}
