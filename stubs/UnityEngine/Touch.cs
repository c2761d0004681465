// Stands in for Unity's UnityEngine.Touch.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
    }
}
