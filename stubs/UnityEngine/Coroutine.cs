// Stands in for Unity's UnityEngine.Coroutine: one running coroutine, with nested enumerators on a stack.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal bool m_Done;
        internal string m_MethodName;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private int m_WaitFrame;
        private double m_WaitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool _Runs(IEnumerator routine) { return m_Stack.Contains(routine); }

        internal bool _Ready(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || Time.frameCount <= m_WaitFrame)
            {
                return false;
            }
            if (m_Wait is WaitForSeconds)
            {
                return Time.s_Time + 1e-4 >= m_WaitUntil;
            }
            if (m_Wait is Coroutine)
            {
                return ((Coroutine)m_Wait).m_Done;
            }
            if (m_Wait is AsyncOperation)
            {
                return ((AsyncOperation)m_Wait).isDone;
            }
            if (m_Wait is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)m_Wait).keepWaiting;
            }
            // Every other yield resumes in the next frame's Update pass; Unity resumes
            // WaitForFixedUpdate after FixedUpdate instead.
            return true;
        }

        internal void _Step()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    m_Done = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    m_Stack.Push((IEnumerator)y);
                    continue;
                }
                if (y is CustomYieldInstruction && !((CustomYieldInstruction)y).keepWaiting)
                {
                    continue;
                }
                m_Wait = y;
                m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds)
                {
                    m_WaitUntil = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
                }
                return;
            }
        }
    }
}
