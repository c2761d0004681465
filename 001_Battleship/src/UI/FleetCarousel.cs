/*
 * A carousel of fleet descriptors that shows the current fleet's id and commander portrait, with a
 * fade-and-slide change when animating.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;
using Battleship.Data.Descriptor;
using TMPro;
using Battleship.UI.Elements;
using Battleship.Style;

namespace Battleship.UI {
    public class FleetCarousel : Carousel<FleetDesc> {
        public FleetStyle fleetStyle;

        [SerializeField]
        private Image m_Commander;
        [SerializeField]
        private TextMeshProUGUI m_CommanderLabel;
        [SerializeField]
        private TextMeshProUGUI m_FleetLabel;
        [SerializeField]
        private Transform m_FleetPreview;

        private Color m_StartColor, m_EndColor;
        private Vector2 m_StartPos, m_EndPos;

        protected override void Awake() {
            base.Awake();

            m_StartColor = Color.white;
            m_EndColor = Color.white;
            m_EndColor.a = 0;
            // The portrait's position at Awake is the resting point that every transition slides
            // back to.
            m_EndPos = m_Commander.transform.localPosition;
        }

        public override void DrawCurrentElement(bool animate) {
            var fleetName = m_CurrentElement.id;

            m_FleetLabel.text = fleetName;

            if(!animate) {
                m_Commander.sprite = fleetStyle.GetFleetStyleByName(fleetName).Commander;
            } else {
                var currentSprite = m_Commander.sprite;
                var newSprite = fleetStyle.GetFleetStyleByName(fleetName).Commander;
                // m_CurrentElement, m_CurrentIndex and m_PreviousIndex come from the Carousel
                // base; a higher current index counts as moving to the next element.
                AnimateTransition(currentSprite, newSprite, m_CurrentIndex > m_PreviousIndex);
            }
        }

        public void AnimateTransition(Sprite oldElement, Sprite newElement, bool isNext) {
            // The new portrait starts 150 units right of rest when moving to the next element, and
            // 150 units left otherwise.
            m_StartPos = m_EndPos + (isNext ? Vector2.right : Vector2.left) * 150;

            // Fades the old sprite out over 0.15 seconds, then swaps the sprite, jumps to the
            // start point, and fades in while sliding back over another 0.15 seconds.
            LeanTween.value(m_Commander.gameObject, (val) => {
                m_Commander.color = Color.Lerp(m_StartColor, m_EndColor, val);
            }, 0f, 1f, .15f).setOnComplete(() => {
                m_Commander.sprite = newElement;
                m_Commander.transform.localPosition = m_StartPos;

                LeanTween.value(m_Commander.gameObject, (val) => {
                    m_Commander.color = Color.Lerp(m_EndColor, m_StartColor, val);
                    m_Commander.transform.localPosition = Vector2.Lerp(m_StartPos, m_EndPos, val);
                }, 0f, 1f, .15f);
            });
        }
    }
}
