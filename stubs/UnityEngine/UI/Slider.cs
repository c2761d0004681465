// Stands in for UnityEngine.UI.Slider: keeps its value within its range and raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();
        /// <summary>
        /// The stub has no minValue property, unlike Unity, so the lower bound stays at its
        /// serialized value, 0 by default.
        /// </summary>
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; _Set(m_Value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; _Set(m_Value); }
        }

        public float value
        {
            get { return m_Value; }
            set { _Set(value); }
        }

        private void _Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            v = m_WholeNumbers ? Mathf.Round(v) : v;
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }
}
