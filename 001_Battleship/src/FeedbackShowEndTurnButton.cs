/*
 * Shows the end-turn button with a bounce scale-in lasting 0.25 s, or hides it at once, and
 * finishes when that is done. OnEnd then calls the optional callback.
 */
using Battleship.UI.MenuSystem;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Battleship.Feedback;

namespace Battleship
{
    public class FeedbackShowEndTurnButton : IFeedback
    {
        private Button m_EndTurnButton;
        private bool m_Show;
        private Action m_OnFinish;

        /// <summary>
        /// Set at once when hiding, or in the tween's completion callback when showing.
        /// </summary>
        private bool m_Finished;

        public FeedbackShowEndTurnButton(Button endTurnButton, bool show, Action onFinish)
        {
            m_EndTurnButton = endTurnButton;
            m_Show = show;
            m_OnFinish = onFinish;
        }

        public bool IsFinished()
        {
            return m_Finished;
        }

        public void OnEnd()
        {
            // The callback runs whether the button was shown or hidden.
            if (m_OnFinish != null)
                m_OnFinish();
        }

        public void OnStart()
        {
            if (!m_Show)
            {
                m_EndTurnButton.gameObject.SetActive(false);
                m_Finished = true;
                return;
            }

            AnimationCurve curve = Utils.GetAnimationCurveBounce();

            // Scale is zeroed before activation, so the button never appears at full size before
            // the bounce starts.
            m_EndTurnButton.transform.localScale = Vector3.zero;
            m_EndTurnButton.gameObject.SetActive(true);
            LeanTween.value(m_EndTurnButton.gameObject, 0f, 1f, 0.25f)
                    .setOnUpdate((float dt) =>
                    {
                        m_EndTurnButton.transform.localScale = Vector3.one * curve.Evaluate(dt);
                    })
                    .setOnComplete(() =>
                    {
                        m_Finished = true;
                    });
        }

        public void OnUpdate()
        {
        }
    }
}
