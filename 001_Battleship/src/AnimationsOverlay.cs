/*
 * Plays a full-screen animation prefab on a canvas overlay between two fades, hiding the menu
 * while it runs. AddAnimation builds a FeedbackQueue of four steps: hide the menu, a FeedbackList
 * holding a 0.5 second fade-in and the animation wrapper, a 0.25 second fade-out, then show the
 * menu again. The nested feedback classes reach the overlay's CanvasGroup through the static
 * instance set in Start, so Start must have run before AddAnimation is called.
 */
using Battleship.Feedback;
using Battleship.UI.MenuSystem;
using UnityEngine;

namespace Battleship
{
    public class AnimationsOverlay : MonoBehaviour
    {
        CanvasGroup m_CanvasGroup;
        /// <summary>
        /// Single static instance used by AddAnimation and by every FeedbackFade tween; whichever
        /// overlay runs Start last is the one used.
        /// </summary>
        static AnimationsOverlay m_Instance;
        System.Action m_Callback;

        void Start()
        {
            m_Instance = this;
            m_CanvasGroup = this.GetComponent<CanvasGroup>();
            m_CanvasGroup.alpha = 0f;
        }

        public static IFeedback AddAnimation(GameObject prefab, string arenaId)
        {
            FeedbackQueue fq = new FeedbackQueue();
            FeedbackList fl = new FeedbackList();

            // Built with isStart true, so creating this fade already moves the overlay to the last
            // sibling and sets its alpha to 0, before the queue starts running.
            fl.Add(new FeedbackFade(m_Instance, 0f, 1f, 0.5f, true));
            fl.Add(new FeedbackUnityAnimWrapper(prefab, m_Instance.transform, arenaId));

            fq.Add(new FeedbackToggleMenu(m_Instance, true));
            fq.Add(fl);
            fq.Add(new FeedbackFade(m_Instance, 1f, 0f, 0.25f, false));
            fq.Add(new FeedbackToggleMenu(m_Instance, false));

            return fq;
        }

        public void SetVisible(bool state)
        {
            m_CanvasGroup.alpha = state? 1f : 0f;
        }

        class FeedbackToggleMenu : IFeedback
        {
            AnimationsOverlay m_Overlay;
            bool m_Toggle;

            public FeedbackToggleMenu(AnimationsOverlay overlay, bool toggle)
            {
                m_Overlay = overlay;
                m_Toggle = toggle;
            }

            /// <summary>
            /// Reports finished at once, since the whole hide or show happens in OnStart.
            /// </summary>
            public bool IsFinished()
            {
                return true;
            }

            public void OnEnd()
            {
            }

            /// <summary>
            /// Finds the MenuManager among the overlay's parents on every start; true hides the
            /// menu temporarily and false shows it again.
            /// </summary>
            public void OnStart()
            {
                if(m_Toggle)
                {
                    m_Overlay.GetComponentInParent<Battleship.UI.MenuSystem.MenuManager>().TempHide();
                }
                else
                {
                    m_Overlay.GetComponentInParent<Battleship.UI.MenuSystem.MenuManager>().TempShow();
                }
            }

            public void OnUpdate()
            {
            }
        }

        class FeedbackFade : IFeedback
        {
            AnimationsOverlay m_Overlay;
            private float m_From;
            private float m_To;
            private float m_Time;
            private bool m_Finished;

            public FeedbackFade(AnimationsOverlay g, float from, float to, float time, bool isStart)
            {
                m_Overlay = g;
                m_From = from;
                m_To = to;
                m_Finished = false;
                m_Time = time;

                if (isStart)
                {
                    m_Overlay.transform.SetAsLastSibling();
                    m_Overlay.m_CanvasGroup.alpha = 0f;
                }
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
                // Tweens a value from m_From to m_To over m_Time seconds; the callback argument is
                // the current tweened value and goes straight into the alpha, and completion marks
                // this step finished.
                LeanTween.value(AnimationsOverlay.m_Instance.gameObject, m_From, m_To, m_Time).setOnUpdate((float dt) =>
                {
                    AnimationsOverlay.m_Instance.m_CanvasGroup.alpha = dt;
                }).setOnComplete(() =>
                {
                    m_Finished = true;
                });
            }

            public void OnUpdate()
            {
            }
        }
    }
}
