/*
 * Stores a designer-edited list of arena styles, each a name, a preview sprite and a colour, as a
 * ScriptableObject asset, and looks one up by name.
 */
using System;
using UnityEngine;

namespace Battleship.Style
{
    public class ArenaStyle : ScriptableObject
    {
        [Serializable]
        public class Arena
        {
            public string Name;
            public Sprite Preview;
            public Color32 Color;
        }

        public Arena[] ArenaElements;

        /// <summary>
        /// Scans in order and returns the first arena whose Name equals name (C# string == is
        /// ordinal and case-sensitive). Returns null with a warning when the array is unassigned,
        /// and null with no warning when nothing matches.
        /// </summary>
        public Arena GetArenaStyleByName(string name)
        {
            if (ArenaElements == null)
            {
                FENLEREN.Debugging.M.LogWarning(nameof(ArenaStyle), $"Arena style array is null!");
                return null;
            }

            foreach (var arena in ArenaElements)
            {
                if (arena.Name == name)
                {
                    return arena;
                }
            }
            return null;
        }
    }
}
