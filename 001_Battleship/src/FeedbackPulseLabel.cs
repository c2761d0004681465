/*
 * Pulses a TextMeshPro label. It scales the label up to a given factor, swaps its text at the peak
 * and raises OnSwitchText, then scales back to one and finishes. Each half takes the given time,
 * so a pulse lasts twice that. OnEnd cancels whichever half is running.
 */
using Battleship.Feedback;
using TMPro;
using UnityEngine;

namespace Battleship
{
    public class FeedbackPulseLabel : IFeedback
    {
        public delegate void Callback();
        /// <summary>
        /// Raised at the peak of the pulse, right after the new text is set.
        /// </summary>
        public event Callback OnSwitchText;

        private TextMeshProUGUI m_Label;
        private string m_NewText;
        private LTDescr m_Tween;
        private float m_Time;
        private float m_Scale;
        private bool m_Finished;

        public FeedbackPulseLabel(TextMeshProUGUI label, string newText, float time, float scale)
        {
            m_Label = label;
            m_NewText = newText;
            m_Time = time;
            m_Scale = scale;
        }

        public void OnStart()
        {
            m_Finished = false;
            m_Tween = LeanTween.scale(m_Label.rectTransform, Vector2.one * m_Scale, m_Time)
                .setOnComplete(_ScaleUpComplete);
        }

        private void _ScaleUpComplete()
        {
            // Cleared before the second tween is created and stored here, so m_Tween always refers
            // to the running half.
            m_Tween = null;
            m_Label.text = m_NewText;
            if (OnSwitchText != null)
            {
                OnSwitchText();
            }
            // Second half: back to scale one over the same time.
            m_Tween = LeanTween.scale(m_Label.rectTransform, Vector2.one, m_Time)
                .setOnComplete(_ScaleDownComplete);
        }

        private void _ScaleDownComplete()
        {
            m_Tween = null;
            m_Finished = true;
        }


        public void OnEnd()
        {
            if (m_Tween != null)
            {
                LeanTween.cancel(m_Tween.id);
            }
            m_Tween = null;
        }

        public void OnUpdate()
        {
        }

        public bool IsFinished()
        {
            return m_Finished;
        }
    }
}
