// Stands in for Unity's UnityEngine.ILogger (as Debug.unityLogger gives it).
namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }
}
