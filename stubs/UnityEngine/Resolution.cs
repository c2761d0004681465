// Stands in for Unity's UnityEngine.Resolution.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

    }
}
