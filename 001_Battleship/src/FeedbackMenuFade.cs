/*
 * Fades a menu's CanvasGroup alpha from a start value to an end value over a duration. It uses a
 * LeanTween value tied to the menu's GameObject and reports finished in the tween's completion
 * callback. OnEnd and OnUpdate do nothing, so the fade keeps running on its own if the feedback is
 * ended early.
 */
using Battleship.Feedback;
using Battleship.UI.MenuSystem;
using UnityEngine;

namespace Battleship
{
    public class FeedbackMenuFade : IFeedback
    {
        private Menu m_Target;
        private float m_StartAlpha;
        private float m_EndAlpha;
        private float m_Duration;
        private bool m_Finished;
        private AnimationsOverlay m_Overlay;


        public FeedbackMenuFade(Menu target, float startAlpha, float endAlpha, float duration)
        {
            m_Target = target;
            m_StartAlpha = startAlpha;
            m_EndAlpha = endAlpha;
            m_Duration = duration; 
        }

        public bool IsFinished()
        {
            return m_Finished;
        }

        public void OnEnd()
        {
            
        }

        public void OnStart()
        {
            LeanTween.value(m_Target.gameObject, m_StartAlpha, m_EndAlpha, m_Duration).setOnUpdate((float dt) =>
            {
                // The lambda argument is the tweened alpha itself, not a time step.
                m_Target.canvasGroup.alpha = dt;
            }).setOnComplete(() =>
            {
                // This is the only place m_Finished is set, so it stays true for this instance.
                m_Finished = true;
            });
        }

        public void OnUpdate()
        {
            
        }
    }
}
