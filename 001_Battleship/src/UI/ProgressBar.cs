/*
 * Drives a slider and a "value/max" label. Setting MaxValue, Value or WholeNumbers pushes all
 * three to the slider and rewrites the label. UpdateProgress reports whether value plus delta
 * reaches the maximum, then adds the delta either at once or through a coroutine that raises Value
 * by the frame time each frame. Only one animation runs at a time.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Battleship.Ranks;

namespace Battleship.UI
{
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField]
        private Slider m_ProgressSlider = null;

        [SerializeField]
        protected TextMeshProUGUI m_ProgressLabel = null;

        protected float m_MaxValue = 0.0f;
        protected float m_Value = 0.0f;
        protected bool m_WholeNumbers = false;

        Coroutine m_ProgressRoutine = null;

        void OnDisable()
        {
            // Clears the handle so the next animated call starts a new routine instead of applying
            // at once.
            m_ProgressRoutine = null;
        }

        public float NormalizedProgress
        {
            get
            {
                // No guard: a value above the maximum gives more than 1 (12 of 10 gives 1.2), and
                // a zero maximum gives infinity or NaN.
                return m_Value / m_MaxValue;
            }
        }

        public float MaxValue
        {
            get
            {
                return m_MaxValue;
            }
            set
            {
                m_MaxValue = value;
                _UpdateParams();
            }
        }

        public float Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
                _UpdateParams();
            }
        }

        public bool WholeNumbers
        {
            get
            {
                return m_WholeNumbers;
            }
            set
            {
                m_WholeNumbers = value;
                _UpdateParams();
            }
        }

        public bool ShowProgressLabel
        {
            get
            {
                return m_ProgressLabel.gameObject.activeSelf;
            }
            set
            {
                // Hides or shows only the label's object; the slider stays visible.
                m_ProgressLabel.gameObject.SetActive(value);
            }
        }

        protected void _UpdateParams()
        {
            m_ProgressSlider.maxValue = m_MaxValue;
            m_ProgressSlider.value = m_Value;
            m_ProgressSlider.wholeNumbers = m_WholeNumbers;

            _UpdateProgressLabel();
        }

        protected virtual void _UpdateProgressLabel()
        {
            // The shown value is capped at the maximum, so 12 of 10 reads "10/10"; N0 drops
            // decimals and uses the current culture's group separator.
            var progressTitle = (m_Value > m_MaxValue ? m_MaxValue : m_Value).ToString("N0");
            m_ProgressLabel.text = string.Format("{0}/{1}", progressTitle, m_MaxValue.ToString("N0"));
        }

        void AnimateProgress(float delta, Action finishCallback = null)
        {
            // While an animation is running, a further call is applied at once, so its delta and
            // callback are kept.
            if (m_ProgressRoutine == null)
            {
                m_ProgressRoutine = StartCoroutine(ProgressRoutine(delta, finishCallback));
            }
            else
            {
                Value = Value + delta;
                if (finishCallback != null)
                {
                    finishCallback();
                }
            }
        }

        public bool UpdateProgress(float delta, bool animate = true, Action finishCallback = null)
        {
            // Decided from the values before the change, so the result is known even while an
            // animation is still running.
            var levelUp = m_Value + delta >= m_MaxValue;
            if (animate)
            {
                AnimateProgress(delta, finishCallback);
            }
            else
            {
                Value = Value + delta;
            }
            return levelUp;
        }

        IEnumerator ProgressRoutine(float delta, Action cb)
        {
            var _delta = delta;
            // The rate is one unit per second of frame time, and the loop stops only after _delta
            // goes negative, so it can overshoot: delta 1 with 0.4 s frames adds 0.4 three times,
            // 1.2 in total. A negative delta adds nothing and the callback runs at once.
            while (_delta >= 0)
            {
                var timeDelta = Time.deltaTime;
                _delta -= timeDelta;

                Value = Value + timeDelta;

                yield return new WaitForEndOfFrame();
            }

            if (cb != null)
            {
                cb();
            }

            // Cleared only after the callback runs, so an UpdateProgress call from inside the
            // callback is applied at once.
            m_ProgressRoutine = null;
        }
    }
}
