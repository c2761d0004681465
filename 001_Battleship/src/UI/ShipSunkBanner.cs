/*
 * A banner whose label gets a per-instance font material with the outline colour set to m_Color,
 * and a translated "sunk" text set by Init.
 */
using UnityEngine;
using UnityEngine.UI;

using Battleship;

namespace Battleship.UI
{
    public class ShipSunkBanner : Banner
    {
        [SerializeField]
        private Image[] m_Lines = null;

        [SerializeField]
        private Color m_Color;

        public Image[] Lines
        {
            get
            {
                return m_Lines;
            }
        }

        public void Init()
        {
            // Copying the material keeps the outline colour change off other labels that share the
            // original font material.
            var gradMat = new Material(m_Label.fontMaterial);
            gradMat.SetColor("_OutlineColor", m_Color);

            m_Label.fontMaterial = gradMat;
            m_Label.text = Utils.GetTranslation(string.Format("Battle/Text/Sunk"));
        }
    }
}
