// Stands in for UI Extensions' UnityEngine.UI.Extensions.SoftMaskScript (+ GrayscaleAmount): keeps its values.
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        private RectTransform m_MaskArea;
        [SerializeField] private float m_GrayscaleAmount;

        public RectTransform MaskArea
        {
            get { return m_MaskArea; }
            set { m_MaskArea = value; }
        }

        public float GrayscaleAmount
        {
            get { return m_GrayscaleAmount; }
            set { m_GrayscaleAmount = value; }
        }
    }
}
