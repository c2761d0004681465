// Stands in for UnityEngine.TextMesh: keeps its text and colour; nothing is drawn.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; }

        public Color color { get; set; }
    }
}
