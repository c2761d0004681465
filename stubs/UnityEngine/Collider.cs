// Stands in for UnityEngine.Collider: only whether it is enabled.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
