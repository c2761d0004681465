// Stands in for UnityEngine.LineRenderer: keeps its points and settings; nothing is drawn.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public bool loop { get; set; }

        public float widthMultiplier { get; set; }

        public bool useWorldSpace { get; set; }

        public LineAlignment alignment { get; set; }

        public Color startColor { get; set; }

        public Color endColor { get; set; }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length));
        }
    }
}
