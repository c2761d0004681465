// Stands in for UnityEngine.CanvasGroup: keeps the alpha and interactable flag of a group of UI elements.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;
    }
}
