/*
 * Stores a designer-edited list of fleet styles, each a name, a commander sprite, a background
 * sprite and a colour, as a ScriptableObject asset, and looks one up by name.
 */
using UnityEngine;
using System;

namespace Battleship.Style
{
    public class FleetStyle : ScriptableObject
    {
        [Serializable]
        public class Fleet
        {
            public string Name;
            public Sprite Commander;
            public Sprite Background;
            public Color32 Color;
        }

        public Fleet[] FleetElements;

        /// <summary>
        /// Returns the first fleet whose Name equals name exactly (ordinal, case-sensitive).
        /// Returns null with a logged warning when the array is unassigned, and null silently when
        /// no entry matches.
        /// </summary>
        public Fleet GetFleetStyleByName(string name)
        {
            if (FleetElements == null)
            {
                FENLEREN.Debugging.M.LogWarning(nameof(FleetStyle), $"Fleet style array is null!");
                return null;
            }
            foreach(var fleet in FleetElements)
            {
                if (fleet.Name == name)
                {
                    return fleet;
                }
            }
            return null;
        }
    }
}
