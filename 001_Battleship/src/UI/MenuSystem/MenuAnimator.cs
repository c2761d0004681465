/*
 * Plays menu screen transitions one at a time. A MenuAnimator keeps a first-in, first-out queue of
 * MenuTransition objects that NewTransition builds from TransitionParams. Its Update is driven
 * each frame by its owner: it takes one transition, waits until the destination menu reports it is
 * ready, then advances it with a capped time step until it finishes. Each transition subclass sets
 * the starting alpha or anchored position in Init, which runs inside the base constructor, and
 * then moves canvas-group alpha and/or content position as progress goes from 0 to 1. A transition
 * built with autoPlay is marked playing, has its start callback run and has its raycasters
 * disabled when it is queued, not when its turn comes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Battleship.UI.MenuSystem
{
    /// <summary>
    /// State is held per instance: one queue and one current transition, so separate animators run
    /// their sequences independently.
    /// </summary>
    public class MenuAnimator
    {
        public enum ETransition
        {
            Show,
            Hide,
        }

        /// <summary>
        /// NoOverride is the value callers pass to mean "use the menu's own animation".
        /// NewTransition builds nothing for it or for None and runs the callbacks at once.
        /// </summary>
        public enum EAnimation
        {
            NoOverride = -1,

            None,
            Fade,
            Slide,
            SlideAndFade
        }

        /// <summary>
        /// This is a value type, so each transition keeps its own copy. Origin is the menu being
        /// left and destination the one being reached. Both must be set for Show and for Hide,
        /// because TransitionStarted and TransitionFinished read flags on each.
        /// </summary>
        public struct TransitionParams
        {
            public Menu origin;
            public Menu destination;

            public EAnimation animationType;
            public ETransition transitionType;            
            /// <summary>
            /// Seconds for progress to go from 0 to 1; SlideAndFadeTransition halves it for Hide.
            /// </summary>
            public float duration;
            /// <summary>
            /// Optional; only SlideAndFadeTransition reads it, passing progress through Evaluate.
            /// </summary>
            public AnimationCurve animationCurve;

            public TransitionParams(Menu originMenu, Menu destinationMenu, ETransition transition, EAnimation animationType, float duration, AnimationCurve animationCurve = null)
            {
                this.origin = originMenu;
                this.destination = destinationMenu;
                this.transitionType = transition;
                this.animationType = animationType;
                this.duration = duration;
                this.animationCurve = animationCurve;
            }
        }                    

        /// <summary>
        /// Base for one animation run. Subclasses set start and end values in Init and move
        /// m_Progress toward 1 in Update, calling TransitionFinished once it reaches 1. The
        /// animator reads IsPlaying and IsFinished to decide whether to tick, start or drop the
        /// transition.
        /// </summary>
        public abstract  class MenuTransition
        {
            protected Menu m_OriginScreen;
            protected Menu m_TargetScreen;

            protected TransitionParams m_TransitionParams;

            /// <summary>
            /// Normalized time that can overshoot 1 on the last step, which is why subclasses write
            /// the exact end value on the finishing tick.
            /// </summary>
            protected float m_Progress;
            protected bool m_Playing;
            protected Action m_StartCallback;
            protected Action m_EndCallback;
            /// <summary>
            /// Stays false until TransitionFinished has run the end callback. A transition that is
            /// neither playing nor finished has not been started yet.
            /// </summary>
            protected bool m_IsFinished;

            /// <summary>
            /// Starts at zero, and CanAnimate only decrements it when above zero, so at zero
            /// animation proceeds as soon as the target is ready.
            /// </summary>
            private int startFrameBuffer = 0;

            protected abstract void Init();

            public abstract void Update(float deltaTime);

            /// <summary>
            /// Init is a virtual call made from this constructor, so it runs before the derived
            /// constructor body, though after the subclass field initializers. Anything Init needs
            /// must come from the params or those initializers. With autoPlay false,
            /// MenuAnimator.Update starts the transition later, once it becomes current.
            /// </summary>
            public MenuTransition(TransitionParams transitionParameters, Action onStartCallback = null, Action onEndCallback = null, bool autoPlay = true)
            {
                m_TargetScreen = transitionParameters.destination;

                m_OriginScreen = transitionParameters.origin;

                m_TransitionParams = transitionParameters;

                m_Progress = 0;
                m_Playing = false;
                m_IsFinished = false;


                m_StartCallback = onStartCallback;
                m_EndCallback = onEndCallback;

                Init();

                if (autoPlay)
                    TransitionStarted();
            }

            public bool IsPlaying
            {
                get { return m_Playing; }
            }

            public bool IsFinished
            {
                get { return m_IsFinished; }
            }

            public virtual float GetProgress()
            {
                return m_Progress;
            }

            /// <summary>
            /// Called from the constructor when autoPlay is set, and by MenuAnimator.Update for a
            /// current transition that is neither playing nor finished. It disables the
            /// GraphicRaycaster of each menu flagged clickShieldDuringTransition, so UI clicks are
            /// not taken mid-animation.
            /// </summary>
            protected internal void TransitionStarted()
            {
                m_IsFinished = false;
                if (m_StartCallback != null)
                    m_StartCallback();

                if (m_OriginScreen.clickShieldDuringTransition && m_OriginScreen.graphicRaycaster != null)
                    m_OriginScreen.graphicRaycaster.enabled = false;

                if (m_TargetScreen.clickShieldDuringTransition && m_TargetScreen.graphicRaycaster != null)
                    m_TargetScreen.graphicRaycaster.enabled = false;

                m_Playing = true;
            }

            /// <summary>
            /// Re-enables the raycasters turned off at start, then runs the end callback.
            /// IsFinished turns true only after that callback returns.
            /// </summary>
            protected void TransitionFinished()
            {
                m_Playing = false;

                if (m_OriginScreen.clickShieldDuringTransition && m_OriginScreen.graphicRaycaster != null)
                    m_OriginScreen.graphicRaycaster.enabled = true;

                if (m_TargetScreen.clickShieldDuringTransition && m_TargetScreen.graphicRaycaster != null)
                    m_TargetScreen.graphicRaycaster.enabled = true;

                if(m_EndCallback != null)
                    m_EndCallback();
                m_IsFinished = true;
            }

            /// <summary>
            /// An unclamped linear blend. For example, lerp 0.25 from 1 to 0 gives 0*0.25 + 1*0.75
            /// = 0.75, and lerp 1.2 would give -0.2, so callers substitute the end value once
            /// progress reaches 1.
            /// </summary>
            protected float LerpValue(float initialValue, float endValue, float lerp)
            {
                return (endValue * lerp) + (initialValue * (1 - lerp));
            }


            /// <summary>
            /// Gates each tick on the destination's isReadyToShow. While that is false the
            /// transition keeps its progress, and because only the current transition is ticked,
            /// the whole queue waits.
            /// </summary>
            public bool CanAnimate()
            {
                if (m_TargetScreen.isReadyToShow)
                {
                    if (startFrameBuffer == 0)
                        return true;
                    startFrameBuffer--;
                    return false;
                }
                return false;
            }

        }

        /// <summary>
        /// Fades canvas-group alpha. Show drives the destination from 0 to 1, and Hide drives the
        /// origin from 1 to 0.
        /// </summary>
        public class FadeTransition : MenuTransition
        {
            float m_StartFade, m_EndFade;

            public FadeTransition(TransitionParams p, Action startCb = null, Action endCb = null, bool autoPlay = true)
                : base(p, startCb, endCb, autoPlay)
            {

                m_Progress = 0;
            }

            protected override void Init()
            {
                // Snaps the destination's content to the zero anchored position, since a fade
                // never moves it afterwards.
                if (m_TargetScreen.contentRectTransform != null)
                    m_TargetScreen.contentRectTransform.anchoredPosition = Vector2.zero;

                if (m_TransitionParams.transitionType == ETransition.Show)
                {
                    m_StartFade = 0;
                    m_EndFade = 1;
                    m_TargetScreen.canvasGroup.alpha = 0;
                }
                else if (m_TransitionParams.transitionType == ETransition.Hide)
                {
                    // The alpha set here belongs to the destination, which is made fully visible,
                    // while Update fades the origin.
                    m_StartFade = 1;
                    m_EndFade = 0;
                    m_TargetScreen.canvasGroup.alpha = 1;
                }
            }

            public override void Update(float deltaTime)
            {
                if (m_Playing)
                {
                    // Example: duration 0.5 and a 0.016 s step add 0.032 per tick, so about 32
                    // ticks reach 1. With duration 0 and a positive step the delta is infinite and
                    // the fade ends on the first tick.
                    var progressDelta = deltaTime / m_TransitionParams.duration;
                    m_Progress += progressDelta;

                    bool progressFinished = m_Progress >= 1.0f;

                    var lerpFade = LerpValue(m_StartFade, m_EndFade, m_Progress);

                    if (m_TransitionParams.transitionType == ETransition.Show)
                        m_TargetScreen.canvasGroup.alpha = progressFinished ? m_EndFade : lerpFade;
                    else if(m_TransitionParams.transitionType == ETransition.Hide)
                        m_OriginScreen.canvasGroup.alpha = progressFinished ? m_EndFade : lerpFade;

                    if (progressFinished)
                    {
                        TransitionFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Moves content horizontally by a full screen width. Show slides the destination in from
        /// the right to zero, and Hide slides the origin out to the right. The moved menu needs a
        /// contentRectTransform.
        /// </summary>
        public class SlideTransition : MenuTransition
        {
            Vector2 m_StartPosition, m_EndPosition;

            public SlideTransition(TransitionParams transitionParameters, Action onStartCallback = null, Action onEndCallback = null, bool autoPlay = true)
                : base(transitionParameters, onStartCallback, onEndCallback, autoPlay)
            {

            }

            public override void Update(float deltaTime)
            {
                if (m_Playing)
                {
                    var progressDelta = deltaTime / m_TransitionParams.duration;
                    m_Progress += progressDelta;

                    bool progressFinished = m_Progress >= 1.0f;

                    // Vector2.Lerp clamps its factor to 0..1, so an overshooting progress cannot
                    // push the content past the end.
                    var lerpPosition = Vector2.Lerp(m_StartPosition, m_EndPosition, m_Progress);

                    if (m_TransitionParams.transitionType == ETransition.Show)
                        m_TargetScreen.contentRectTransform.anchoredPosition = progressFinished ? m_EndPosition : lerpPosition;
                    else if(m_TransitionParams.transitionType == ETransition.Hide)
                        m_OriginScreen.contentRectTransform.anchoredPosition = progressFinished ? m_EndPosition : lerpPosition;


                    if (progressFinished)
                    {
                        TransitionFinished();
                    }
                }
            }

            protected override void Init()
            {
                if (m_TransitionParams.transitionType == ETransition.Show)
                {
                    // Example: with Screen.width 1080 the destination starts at x = 1080 and ends
                    // at 0. The width is read once here, so a resize mid-slide does not change the
                    // path.
                    m_StartPosition = Vector2.right * Screen.width;
                    m_EndPosition = Vector2.zero;

                    m_TargetScreen.contentRectTransform.anchoredPosition = m_StartPosition;
                }
                else if (m_TransitionParams.transitionType == ETransition.Hide)
                {
                    m_StartPosition = Vector2.zero;
                    m_EndPosition = Vector2.right * Screen.width;

                    m_OriginScreen.contentRectTransform.anchoredPosition = m_StartPosition;
                }
            }
        }

        /// <summary>
        /// Combines a short slide of 15% of the screen width with a fade, optionally shaped by the
        /// params' animation curve.
        /// </summary>
        public class SlideAndFadeTransition : MenuTransition
        {
            /// <summary>
            /// m_FadeModifier and m_FadeDelay are set to 1 and 0 in the constructor and never
            /// changed in this class, so the uncurved fade follows progress directly.
            /// </summary>
            float m_FadeModifier, m_FadeDelay, m_FadeStart, m_FadeEnd;
            Vector2 m_StartPosition, m_EndPosition;

            /// <summary>
            /// This is a field initializer, so the value is already 0.15 when the base constructor
            /// calls Init.
            /// </summary>
            float m_TranslationOffset = 0.15f;

            public SlideAndFadeTransition(TransitionParams transitionParameters, Action onStartCallback = null, Action onEndCallback = null, bool autoPlay = true) : base(transitionParameters, onStartCallback, onEndCallback, autoPlay)
            {
                m_FadeModifier = 1;
                m_FadeDelay = 0;
            }

			/***********************************************************************/
			/*** This section gets called whenever a page is changed. ***/
			public override void Update(float deltaTime)
            {
                if (m_Playing)
                {
                    // Hiding plays at twice the speed of showing
                    var progressDelta = deltaTime / (m_TransitionParams.duration * (m_TransitionParams.transitionType == ETransition.Hide ? 0.5f : 1f));
                    m_Progress += progressDelta;

                    bool progressFinished = m_Progress >= 1.0f;

                    Vector2 lerpedPosition = Vector2.zero;
                    float fadeLerped = 0f;

                    if (m_TransitionParams.animationCurve != null)
                    {
                        // The curve output replaces progress for both position and fade.
                        // Vector2.Lerp clamps the position factor, but the fade only floors
                        // negatives to 0, so a curve rising above 1 gives an alpha past the end
                        // value until the finishing tick writes m_FadeEnd.
                        float evaluatedValue = m_TransitionParams.animationCurve.Evaluate(m_Progress);

                        lerpedPosition = Vector2.Lerp(m_StartPosition, m_EndPosition, evaluatedValue);
                        fadeLerped = LerpValue(m_FadeStart, m_FadeEnd, evaluatedValue <= 0 ? 0 : evaluatedValue);
                    }
                    else
                    {
                        // Fade starts at Delay (default is 0) 
                        var delayModifiedProgress = (m_Progress - m_FadeDelay) / m_FadeModifier;

                        // Lerp towards destination
                        lerpedPosition = Vector2.Lerp(m_StartPosition, m_EndPosition, m_Progress);

                        // Lerp fade from Start to End
                        fadeLerped = LerpValue(m_FadeStart, m_FadeEnd, delayModifiedProgress <= 0 ? 0 : delayModifiedProgress);
                    }


                    if (m_TransitionParams.transitionType == ETransition.Show)
                    {
                        m_TargetScreen.canvasGroup.alpha = progressFinished ? m_FadeEnd : fadeLerped;
                        m_TargetScreen.contentRectTransform.anchoredPosition = progressFinished ? m_EndPosition : lerpedPosition;
                    }
                    else if (m_TransitionParams.transitionType == ETransition.Hide)
                    {
                        m_OriginScreen.canvasGroup.alpha = progressFinished ? m_FadeEnd : fadeLerped;
                        m_OriginScreen.contentRectTransform.anchoredPosition = progressFinished ? m_EndPosition : lerpedPosition;
                    }

                    if (progressFinished)
                    {
                        TransitionFinished();
                    }
                }
            }

            protected override void Init()
            {

                // If the transition is moving in
                if (m_TransitionParams.transitionType == ETransition.Show)
                {
                    m_FadeStart = 0;
                    m_FadeEnd = 1;

                    // Example: Screen.width 1080 times 0.15 starts the content 162 units to the
                    // right, easing to 0 while alpha rises from 0 to 1.
                    m_StartPosition = Vector2.right * Screen.width * m_TranslationOffset;
                    m_EndPosition = Vector2.zero;

                    m_TargetScreen.contentRectTransform.anchoredPosition = m_StartPosition;
                    m_TargetScreen.canvasGroup.alpha = m_FadeStart;

                }
                else if (m_TransitionParams.transitionType == ETransition.Hide)
                {
                    // Hide reverses the Show values and applies them to the origin menu.
                    m_FadeStart = 1;
                    m_FadeEnd = 0;

                    m_StartPosition = Vector2.zero;
                    m_EndPosition = Vector2.right * Screen.width * m_TranslationOffset;

                    m_OriginScreen.contentRectTransform.anchoredPosition = m_StartPosition;
                    m_OriginScreen.canvasGroup.alpha = m_FadeStart;
                }
            }
        }

        /// <summary>
        /// Transitions wait here in the order they were registered; only m_CurrentTransition is
        /// ticked.
        /// </summary>
        Queue<MenuTransition> m_Transitions = new Queue<MenuTransition>();
        List<MenuTransition> m_ToRemove = new List<MenuTransition>();


        /// <summary>
        /// Stays set after its transition finishes until the next Update swaps in the next one or
        /// clears it.
        /// </summary>
        MenuTransition m_CurrentTransition = null;

        public MenuAnimator()
        {

        }

        /// <summary>
        /// Because of that, IsPlaying remains true for one Update after the last transition
        /// finishes, until that Update clears m_CurrentTransition.
        /// </summary>
        public bool IsPlaying
        {
            // We are playing if we have transitions in the queue or if a current transitions exists and its playing
            get { return m_Transitions.Count > 0 || m_CurrentTransition != null; }
        }

        /// <summary>
        /// Picks the subclass by animationType and queues it. For None, NoOverride or any other
        /// value nothing is built: both callbacks run immediately, start before end, and null is
        /// returned, so callers' completion logic still runs without an animation.
        /// </summary>
        public MenuTransition NewTransition(TransitionParams p, Action startCb = null, Action endCb = null, bool autoPlay = true)
        {
            MenuTransition t = null;

            switch (p.animationType)
            {
                case EAnimation.Fade:
                    t = new FadeTransition(p, startCb, endCb, autoPlay);
                    break;

                case EAnimation.Slide:
                    t = new SlideTransition(p, startCb, endCb, autoPlay);
                    break;

                case EAnimation.SlideAndFade:
                    t = new SlideAndFadeTransition(p, startCb, endCb, autoPlay);
                    break;

                default:
                    break;
            }

            if (t != null)
            {
                RegisterTransition(t);
            }
            else
            {
                FENLEREN.Debugging.M.LogWarning("UI.MenuAnimator", "No menu transition was created, double check implementation or menu animation types.");

                if (startCb != null)
                    startCb();

                if (endCb != null)
                    endCb();
            }

            return t;
        }

        /// <summary>
        /// Only queues; a transition built with autoPlay false is started when it becomes current.
        /// </summary>
        public void RegisterTransition(MenuTransition newTransition)
        {
            m_Transitions.Enqueue(newTransition);
        }

        /// <summary>
        /// Enqueues in array order, so the transitions play in that order.
        /// </summary>
        public void RegisterTransitions(MenuTransition[] newTransitions)
        {
            for (int i = 0; i < newTransitions.Length; i++)
            {
                m_Transitions.Enqueue(newTransitions[i]);
            }
        }

        /// <summary>
        /// Advances at most one transition per call. A finished current transition is swapped for
        /// the next queued one, which is first ticked on the following call. A current transition
        /// that is neither playing nor finished is started instead of ticked.
        /// </summary>
        internal void Update(float deltaTime)
        {
            // Are we playing an animation already?
            if (m_CurrentTransition != null)
            {
                // Update that animation
                if (m_CurrentTransition.IsPlaying)
                {
                    // A frame longer than five fixed steps is replaced by one fixed step. With
                    // fixedDeltaTime 0.02 the limit is 0.1, so a 0.3 s hitch advances the
                    // animation by only 0.02.
                    if (m_CurrentTransition.CanAnimate())
                        m_CurrentTransition.Update(deltaTime > Time.fixedDeltaTime * 5 ? Time.fixedDeltaTime : deltaTime);
                }
                // Check if we need to start the next one
                else
                {
                    if (m_CurrentTransition.IsFinished)
                        m_CurrentTransition = m_Transitions.Count > 0 ? m_Transitions.Dequeue() : null;
                    else
                        m_CurrentTransition.TransitionStarted();
                }
            }
            // Starting a new animation
            else
            {
                if (m_Transitions.Count > 0)
                    m_CurrentTransition = m_Transitions.Dequeue();
            }

        }
    }
}
