// Stands in for UnityEngine.Sprite: a rectangle of a texture.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;

        public Texture2D texture { get { return m_Texture; } }

        public Rect rect { get { return m_Rect; } }

        /// <summary>
        /// The pivot is ignored here; Unity stores it in Sprite.pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.name = texture != null ? texture.name : string.Empty;
            return sprite;
        }
    }
}
