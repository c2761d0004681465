// Stands in for UnityEngine.AudioClip; a blank clip has no samples, so its length is 0.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float m_Length;

        public float length { get { return m_Length; } }
    }
}
