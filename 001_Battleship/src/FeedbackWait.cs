/*
 * Counts Time.deltaTime from OnStart until the given number of seconds has passed.
 */
using UnityEngine;

using Battleship.Feedback;

namespace Battleship
{
    public class FeedbackWait : IFeedback
    {
        private float 			m_Timeout;

        private float 			m_Timer;

        public FeedbackWait(float seconds)
        {
            m_Timeout = seconds;
        }

        public void OnStart()
        {
            m_Timer = 0;
        }

        public void OnUpdate()
        {
            if (m_Timer < m_Timeout)
            {
                m_Timer += Time.deltaTime;
            }
        }

        public void OnEnd()
        {
        }

        public bool IsFinished()
        {
            // Zero or negative seconds finish at once. OnStart resets the timer, so one instance
            // can be restarted.
            return m_Timer >= m_Timeout;
        }
    }
}
