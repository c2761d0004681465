/*
 * Animates a TextMeshPro label's local position, scale and alpha together, interpolating each
 * linearly from a start value to an end value over one 0 to 1 tween. The tween starts in OnStart,
 * or only when StartFlying is called if manualStart is set. OnEnd cancels a running tween,
 * destroys the label's GameObject when ownership was transferred, and drops the label.
 */
using Battleship.Feedback;
using TMPro;
using UnityEngine;

namespace Battleship
{
    public class FeedbackRewardAppear : IFeedback
    {
        private TextMeshProUGUI m_Label;
        private Vector2 m_PositionFrom;
        private Vector2 m_PositionTo;
        private Vector2 m_ScaleFrom;
        private Vector2 m_ScaleTo;
        private float m_AlphaFrom;
        private float m_AlphaTo;
        private float m_Time;
        private LTDescr m_Tween;
        private bool m_Finished;
        private bool m_TransferGameObjectOwnership;
        private bool m_ManualStart;


        public FeedbackRewardAppear(TextMeshProUGUI label, Vector2 positionFrom, Vector2 positionTo, Vector2 scaleFrom, Vector2 scaleTo, float alphaFrom, float alphaTo, float time, bool transferGameObjectOwnership = true, bool manualStart = false)
        {
            m_Label = label;
            m_PositionFrom = positionFrom;
            m_PositionTo = positionTo;
            m_ScaleFrom = scaleFrom;
            m_ScaleTo = scaleTo;
            m_AlphaFrom = alphaFrom;
            m_AlphaTo = alphaTo;
            m_Time = time;

            m_TransferGameObjectOwnership = transferGameObjectOwnership;
            m_Finished = false;
            m_ManualStart = manualStart;
        }


        /// <summary>
        /// Public so a caller can start the animation itself when manualStart is true. The label is
        /// activated after the tween is created, and the tween's updates then set its values.
        /// </summary>
        public void StartFlying()
        {
            m_Tween = LeanTween.value(0.0f, 1.0f, m_Time)
                .setOnUpdate(_UpdateAnim)
                .setOnComplete(_AnimComplete);

            m_Label.gameObject.SetActive(true);
        }
        public void OnStart()
        {
            if (!m_ManualStart)
            {
                StartFlying();
            }
        }

        private void _UpdateAnim(float t)
        {
            // Skips updates once OnEnd has cleared the label or the label object was destroyed.
            if (m_Label == null)
            {
                return;
            }

            Vector2 pos = m_PositionFrom + ((m_PositionTo - m_PositionFrom) * t);
            // Each value uses the same t. For example, scale from zero to one with alpha 0 to 1 at
            // t = 0.5 gives scale 0.5 and alpha 0.5.
            Vector2 scale = m_ScaleFrom + ((m_ScaleTo - m_ScaleFrom) * t);
            float alpha = m_AlphaFrom + ((m_AlphaTo - m_AlphaFrom) * t);

            m_Label.transform.localPosition = pos;
            m_Label.transform.localScale = scale;
            m_Label.alpha = alpha;
        }

        private void _AnimComplete()
        {
            m_Finished = true;
            m_Tween = null;
        }

        public void OnUpdate()
        {
        }
        public void OnEnd()
        {
            if (m_Tween != null)
            {
                LeanTween.cancel(m_Tween.id);
            }
            m_Tween = null;

            // Unity's null check avoids destroying a label that is already gone.
            if (m_TransferGameObjectOwnership && m_Label != null)
            {
                GameObject.Destroy(m_Label.gameObject);
            }
            // Clearing the label makes any later tween update return early.
            m_Label = null;
        }
        public bool IsFinished()
        {
            return m_Finished;
        }
    }
}
