/*
 * Groups feedbacks that run side by side. Start, update and end are forwarded to every entry in
 * insertion order, and the group is finished only when every entry is. An empty list is finished
 * at once, and Reset clears the entries without ending them.
 */
using System.Collections.Generic;
using UnityEngine;
using Battleship.Feedback;

namespace Battleship
{
    public class FeedbackList : IFeedback
    {
        private List<IFeedback> m_List = new List<IFeedback>();

        public virtual void Add(IFeedback feedback)
        {
            m_List.Add(feedback);
        }

        public virtual void Reset()
        {
            m_List.Clear();
        }

        public virtual bool IsFinished()
        {
            for (int i = 0; i < m_List.Count; i++)
            {
                if (!m_List[i].IsFinished())
                    return false;
            }

            return true;
        }

        public virtual void OnStart()
        {
            for (int i = 0; i < m_List.Count; i++)
                m_List[i].OnStart();
        }

        public virtual void OnEnd()
        {
            for (int i = 0; i < m_List.Count; i++)
                m_List[i].OnEnd();
        }

        public virtual void OnUpdate()
        {
            for (int i = 0; i < m_List.Count; i++)
                m_List[i].OnUpdate();
        }
    }
}
