/*
 * A carousel of arena descriptors that shows each arena's preview, taken from an ArenaStyle asset,
 * and a translated description keyed by the arena id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.Style;
using TMPro;

namespace Battleship.UI
{
    [Serializable]
    public class ArenaCarousel : Carousel<ArenaDesc>
    {
        [SerializeField]
        private Image m_ArenaPreview;

        [SerializeField]
        private TextMeshProUGUI m_ArenaDescription;

        public ArenaStyle m_ArenaStyle;

        public override void DrawCurrentElement(bool animate)
        {
            var curr = m_CurrentElement;

            // The style is found by arena id. A preview sprite is preferred, and a colour tint is
            // used when there is none. When no style matches, the preview image is left as it was.
            var arenaStyle = m_ArenaStyle.GetArenaStyleByName(curr.id);
            if (arenaStyle != null)
            {
                if (arenaStyle.Preview != null)
                {
                    m_ArenaPreview.sprite = arenaStyle.Preview;
                }
                else
                {
                    m_ArenaPreview.color = arenaStyle.Color;
                }
            }
            m_ArenaDescription.text = Utils.GetTranslation($"General/Arena/{curr.id}");
        }
    }
}
