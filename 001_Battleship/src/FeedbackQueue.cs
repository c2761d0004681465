/*
 * Runs child feedbacks one after another. OnStart starts the first child. Each OnUpdate either
 * forwards the update to the current child or, once that child reports finished, ends it and
 * starts the next. The queue counts as finished before OnStart and after its last child ends.
 * OnEnd ends the current child and every child not yet started, then clears the list, so the
 * children must be added again before another run.
 */
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Logic;
using Battleship.Feedback;
using Battleship.View;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship
{
    public class FeedbackQueue : IFeedback
    {
        private int m_QueueLength = 0;
        private List<IFeedback> m_Queue = new List<IFeedback>();
        /// <summary>
        /// -1 means not started, or cleared by Reset.
        /// </summary>
        private int m_QueueIndex = -1;

        public FeedbackQueue()
        {
            
        }

        public void Add(IFeedback feedback)
        {
            m_Queue.Add(feedback);
            // The length is cached so that index checks compare against the count of added
            // children.
            m_QueueLength = m_Queue.Count;
        }

        public void Reset()
        {
            m_QueueLength = 0;
            m_QueueIndex = -1;
            m_Queue.Clear();
        }

        public virtual bool IsFinished()
        {
            // An empty queue leaves the index at -1 in OnStart, so it is finished at once.
            return m_QueueIndex == -1 || m_QueueIndex == m_QueueLength;
        }

        public virtual void OnStart()
        {
            if (m_QueueLength > 0)
            {
                m_QueueIndex = 0;
                m_Queue[m_QueueIndex].OnStart();
            }
        }
        public virtual void OnEnd()
        {
            if (m_QueueIndex >= 0)
            {
                // Starts at the current child and also ends children that never started. After a
                // normal run the index equals the length, so nothing is ended twice.
                for (int i = m_QueueIndex; i < m_QueueLength; ++i)
                {
                    m_Queue[i].OnEnd();
                }
            }
            Reset();
        }
        public virtual void OnUpdate()
        {
            if (m_QueueIndex >= 0 && m_QueueIndex < m_QueueLength)
            {
                bool finished = m_Queue[m_QueueIndex].IsFinished();
                if (finished)
                {
                    m_Queue[m_QueueIndex].OnEnd();
                    // The next child starts in the same call in which the previous one ends, but
                    // it gets its first OnUpdate only on the following call.
                    ++m_QueueIndex;
                    if (m_QueueIndex < m_QueueLength)
                    {
                        m_Queue[m_QueueIndex].OnStart();
                    }
                }
                else
                {
                    m_Queue[m_QueueIndex].OnUpdate();
                }
            }
        }
    }
}
