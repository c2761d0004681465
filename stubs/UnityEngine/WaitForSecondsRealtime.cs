// Stands in for Unity's UnityEngine.WaitForSecondsRealtime (unscaled time).
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_Until = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f)
                {
                    m_Until = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < m_Until)
                {
                    return true;
                }
                m_Until = -1f;
                return false;
            }
        }
    }
}
