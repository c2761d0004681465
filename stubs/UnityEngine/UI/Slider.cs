// Stands in for UnityEngine.UI.Slider: keeps its value within its range.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; _Set(m_Value); }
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
            m_Value = m_WholeNumbers ? Mathf.Round(v) : v;
        }
    }
}
