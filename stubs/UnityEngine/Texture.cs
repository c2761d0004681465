// Stands in for UnityEngine.Texture; nothing is drawn, a texture only has a size.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } }

        public virtual int height { get { return m_Height; } }
    }
}
