// Stands in for UnityEngine.Renderer: keeps its material; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_SharedMaterial;
        private bool m_OwnMaterial;

        public bool receiveShadows { get; set; }

        /// <summary>
        /// A renderer of a blank scene object has the blank material the scene would have given it.
        /// </summary>
        public Material sharedMaterial
        {
            get
            {
                if (m_SharedMaterial == null)
                {
                    m_SharedMaterial = new Material();
                    m_SharedMaterial.name = "Default-Material";
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_OwnMaterial = false;
            }
        }

        /// <summary>
        /// The renderer's own copy of its shared material, made on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    m_SharedMaterial = new Material(sharedMaterial);
                    m_OwnMaterial = true;
                }
                return m_SharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }
}
