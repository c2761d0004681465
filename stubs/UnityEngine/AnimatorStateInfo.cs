// Stands in for UnityEngine.AnimatorStateInfo: what an Animator reports about its current state.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float m_NormalizedTime;
        internal float m_Speed;

        public float normalizedTime { get { return m_NormalizedTime; } }

        public float speed { get { return m_Speed; } }
    }
}
