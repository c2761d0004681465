// Stands in for Unity's UnityEngine.MonoBehaviour: coroutines and delayed calls.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            EngineHost.s_Coroutines.Add(co);
            co._Step();
            // A routine that ends in its first step leaves no coroutine behind (AIPlayerLogic relies on it).
            return co.m_Done ? null : co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Lifecycle.FindMethod(GetType(), methodName);
            // A method name that is not found gives null here with nothing logged; Unity reports
            // an error that the coroutine couldn't be started.
            Coroutine co = m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, null));
            if (co != null)
            {
                co.m_MethodName = methodName;
            }
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in EngineHost.s_Coroutines)
            {
                if (co.m_Owner == this && co.m_MethodName == methodName)
                {
                    co.m_Done = true;
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_Done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in EngineHost.s_Coroutines)
            {
                if (co.m_Owner == this && co._Runs(routine))
                {
                    co.m_Done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineHost.s_Coroutines)
            {
                if (co.m_Owner == this)
                {
                    co.m_Done = true;
                }
            }
        }
    }
}
