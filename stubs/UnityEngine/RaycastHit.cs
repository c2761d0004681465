// Stands in for Unity's UnityEngine.RaycastHit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Unity returns the hit Rigidbody's transform when there is one; here it is always the
        /// collider's.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
}
