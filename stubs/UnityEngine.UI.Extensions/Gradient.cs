// Stands in for UI Extensions' UnityEngine.UI.Extensions.Gradient: keeps its two colours.
namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Only stores the two colours; unlike UI Extensions' Gradient, it recolours no graphic.
    /// </summary>
    public class Gradient : MonoBehaviour
    {
        [SerializeField] private Color m_Vertex1 = Color.white;
        [SerializeField] private Color m_Vertex2 = Color.black;

        public Color Vertex1
        {
            get { return m_Vertex1; }
            set { m_Vertex1 = value; }
        }

        public Color Vertex2
        {
            get { return m_Vertex2; }
            set { m_Vertex2 = value; }
        }
    }
}
