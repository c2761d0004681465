// Stands in for UnityEngine.Canvas: only its draw order; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
