/*
 * A UI button that shows an ability icon, switching between an enabled and a disabled sprite, and
 * can show a "Highlight" child over it. Init must run first: it stores the sprites, finds the
 * "AbilityIcon" and "Highlight" children and turns off the Button's built-in transition. The
 * Enabled and Highlight setters redraw only when the value differs from the last one drawn. While
 * the button is enabled and not highlighted, a press shrinks it to 95% scale and a release
 * restores it; otherwise the pointer events go to the base Button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.View
{
    public class AbilityButton :Button, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
    {
        /// <summary>
        /// These hold the last values _UpdateState was run for, so setting Enabled or Highlight to
        /// the same value again skips the redraw.
        /// </summary>
        bool prevInteractable;
        bool prevHighlight;

        private Image m_AbilityIcon;
        private Transform m_HighlightTransform;

        private Sprite m_EnabledSprite;
        private Sprite m_DisabledSprite;

        private bool m_Enabled;
        private bool m_Highlight;
        public bool Enabled {
            get{return m_Enabled;}
            set {
                m_Enabled = value;
                // interactable is assigned on every set, even when the visual state stays the
                // same.
                interactable = value;

                if (prevInteractable != m_Enabled)
                {
                    _UpdateState();
                    prevInteractable = m_Enabled;
                }
            }
        }
        public bool Highlight {
            get{return m_Highlight;}
            set {
                m_Highlight = value;

                if (prevHighlight != m_Highlight)
                {
                    _UpdateState();
                    prevHighlight = m_Highlight;
                }
            }
        }

        private Vector3 m_CurrentButtonScale;
        private Vector3 m_OriginButtonScale;
        private Vector3 m_TargetButtonScale;
        private Vector3 m_NormalButtonScale = Vector3.one;
        private Vector3 m_PressedButtonScale = Vector3.one * 0.95f;


        private bool m_Animate;
        private Vector3 deltaV = Vector3.zero;
        private float m_CurrentProgress;


        public void Init(Sprite enabled, Sprite disabled, bool startState = false)
        {
            m_EnabledSprite = enabled;
            m_DisabledSprite = disabled;

            m_Enabled = startState;
            prevInteractable = m_Enabled;

            // This matches prevHighlight to the current m_Highlight, so a later Highlight set
            // redraws only if its value differs.
            prevHighlight = m_Highlight;

            // Both children must exist, because transform.Find returns null otherwise and the
            // following GetComponent or SetActive call throws.
            m_AbilityIcon = transform.Find("AbilityIcon").GetComponent<Image>();
            m_HighlightTransform = transform.Find("Highlight");
            m_AbilityIcon.sprite = startState ? m_EnabledSprite : m_DisabledSprite;
            m_HighlightTransform.gameObject.SetActive(false);

            // With the Button transition off, the only visual feedback is the sprite swap and the
            // scale change in the pointer handlers.
            transition = Transition.None;

            _UpdateState();
        }

        /// <summary>
        /// This is called from Init and from the setters, and it needs the icon and highlight
        /// references that Init finds.
        /// </summary>
        private void _UpdateState()
        {
            m_AbilityIcon.sprite = m_Enabled ? m_EnabledSprite : m_DisabledSprite;
            m_HighlightTransform.gameObject.SetActive(m_Highlight);
        }

        public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            FENLEREN.Debugging.M.Log("UI.AbilityButton", "OnPointerDown");
            // Only an enabled, non-highlighted button gets the press scale, and in that case the
            // base handler is skipped.
            if (m_Enabled && !m_Highlight)
            {
                transform.localScale = m_PressedButtonScale;
            }
            else
            {
                base.OnPointerDown(eventData);
            }
        }

        public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            FENLEREN.Debugging.M.Log("UI.AbilityButton", "OnPointerUp");
            if (m_Enabled && !m_Highlight)
            {
                transform.localScale = m_NormalButtonScale;
            }
            else
            {
                base.OnPointerUp(eventData);
            }
        }

        /// <summary>
        /// Projects value onto the line from a to b and returns its fraction along that line. For
        /// example, a=(0,0,0), b=(2,0,0) and value=(1,5,0) give 2/4 = 0.5. When a equals b the
        /// result is 0/0, which is NaN.
        /// </summary>
        public static float InverseLerp(Vector3 a, Vector3 b, Vector3 value)
        {
            Vector3 AB = b - a;
            Vector3 AV = value - a;
            return Vector3.Dot(AV, AB) / Vector3.Dot(AB, AB);
        }

        void Update()
        {
            if (m_Animate)
            {
                // Progress grows by Time.deltaTime each frame, so a transition from the origin
                // scale to the target scale takes about one second.
                if (m_CurrentProgress >= 1f)
                {
                    _TransitionFinished();
                }

                float deltaT = Time.deltaTime;

                transform.localScale = Vector3.Lerp(m_OriginButtonScale, m_TargetButtonScale, m_CurrentProgress);

                m_CurrentProgress += deltaT;
            }
        }

        private void _TransitionFinished()
        {
            // Snaps to exactly one of the two known scales, and picks the normal scale only if the
            // target was the normal scale.
            transform.localScale = (m_TargetButtonScale == m_NormalButtonScale) ? m_NormalButtonScale : m_PressedButtonScale;
            // Vector2.zero converts implicitly to a zero Vector3.
            m_TargetButtonScale = Vector2.zero;
            deltaV = Vector3.zero;
            m_CurrentProgress = 0;
            m_Animate = false;
        }
    }

}
