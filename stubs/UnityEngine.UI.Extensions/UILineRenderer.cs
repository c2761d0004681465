// Stands in for UI Extensions' UnityEngine.UI.Extensions.UILineRenderer: keeps its points; draws nothing.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        public enum JoinType
        {
            Bevel,
            Miter,
        }

        [SerializeField] private Vector2[] m_Points = new Vector2[0];
        [SerializeField] private float m_LineThickness = 2f;
        [SerializeField] private bool m_LineList;
        [SerializeField] private bool m_LineCaps;
        [SerializeField] private JoinType m_LineJoins = JoinType.Bevel;

        public Vector2[] Points
        {
            get { return m_Points; }
            set { m_Points = value; }
        }

        public float LineThickness
        {
            get { return m_LineThickness; }
            set { m_LineThickness = value; }
        }

        public bool LineList
        {
            get { return m_LineList; }
            set { m_LineList = value; }
        }

        public bool LineCaps
        {
            get { return m_LineCaps; }
            set { m_LineCaps = value; }
        }

        public JoinType LineJoins
        {
            get { return m_LineJoins; }
            set { m_LineJoins = value; }
        }
    }
}
