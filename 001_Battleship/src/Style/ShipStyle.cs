/*
 * Chooses ship drawing parameters from the board's cell size. The asset holds a default Style and
 * an ordered list of overrides, each with its own rules. GetStyle returns a fresh copy of the
 * first override whose rules match, or of the default, with size-like fields multiplied by a scale
 * factor.
 */
using UnityEngine;
using System;

namespace Battleship.Style
{
    public class ShipStyle : ScriptableObject
    {
        [Serializable]
        public class Style
        {
            [Serializable]
            public class Rule
            {
                public enum Type
                {
                    CELL_SIZE_SMALLER_THEN,
                }

                public Type m_RuleType;
                public float m_Value;

                /// <summary>
                /// Returns true when cellSize is at most m_Value, whatever m_RuleType holds.
                /// Example: with m_Value 32, a cellSize of 32 gives true and 40 gives false.
                /// </summary>
                public bool Check(float cellSize)
                {
                    if (cellSize <= m_Value)
                    {
                        return true;
                    }
                    return false;
                }
            }

            public Rule[] rules;

            public bool showImage = true;

            public Color32 fillColour = Color.blue;

            public Color32 outlineColour = Color.white;

            public float outlineThickness = 1.0f;

            public float outlineOffset;

            public float outlineDottedRatio = 1.0f;

            public float outlineDottedNum;

            public Color32 cellOutlineColour = Color.white;

            public float cellOutlineThickness;

            public Color32 crosshairColour = Color.white;

            public float crosshairLength;

            public float crosshairThickness;

            public bool crosshairClip;

            public Style()
            {}
            /// <summary>
            /// Multiplies outline thickness, outline offset, cell outline thickness and both
            /// crosshair sizes by scale. Colours, the dotted ratio and count, and the flags are
            /// copied unchanged. The rules array is shared by reference. Example: outlineThickness
            /// 1.5 with scale 2 gives 3.
            /// </summary>
            public Style(Style other, float scale)
            {
                rules = other.rules;
                showImage = other.showImage;
                fillColour = other.fillColour;
                outlineColour = other.outlineColour;
                outlineThickness = other.outlineThickness * scale;
                outlineOffset = other.outlineOffset * scale;
                outlineDottedRatio = other.outlineDottedRatio;
                outlineDottedNum = other.outlineDottedNum;
                cellOutlineColour = other.cellOutlineColour;
                cellOutlineThickness = other.cellOutlineThickness * scale;
                crosshairColour = other.crosshairColour;
                crosshairLength = other.crosshairLength * scale;
                crosshairThickness = other.crosshairThickness * scale;
                crosshairClip = other.crosshairClip;
            }

            /// <summary>
            /// A style matches when any one of its rules matches. An empty rules array returns
            /// false, so an override without rules is never chosen.
            /// </summary>
            public bool Check(float cellSize)
            {
                for (int i = 0; i < rules.Length; ++i)
                {
                    if (rules[i].Check(cellSize))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public Style defaultStyle;

        public Style[] overrides = new Style[0];

        /// <summary>
        /// Builds a new instance on every call, so callers can change the result without touching
        /// the asset. Override order matters, because the loop stops at the first match.
        /// </summary>
        public Style GetStyle(float cellSize, float scale)
        {
            var style = new Style(defaultStyle, scale);
            for (int i = 0; i < overrides.Length; ++i)
            {
                if (overrides[i].Check(cellSize))
                {
                    style = new Style(overrides[i], scale);
                    break;
                }
            }
            return style;
        }
    }
}
