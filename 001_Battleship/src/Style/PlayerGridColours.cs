/*
 * A ScriptableObject holding the colours for a player grid's outlines and cell pattern, and the
 * outline and fill colours for ships in a valid and an invalid state.
 */
using UnityEngine;

namespace Battleship.Style
{
    public class PlayerGridColours : ScriptableObject
    {
        public Color32 m_GridOutlineColour;

        public Color32 m_GridCellOutlineColour;

        public Color32 m_CellPatternColour;

        public Color32 m_ShipOutlineColour;

        public Color32 m_ShipFillColour;

        public Color32 m_InvalidShipOutlineColour;

        public Color32 m_InvalidShipFillColour;
    }
}
