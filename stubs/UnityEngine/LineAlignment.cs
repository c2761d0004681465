// Stands in for UnityEngine.LineAlignment.
namespace UnityEngine
{
    public enum LineAlignment
    {
        View,
        Local
    }
}
