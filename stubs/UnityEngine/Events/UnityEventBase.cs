// Stands in for Unity's UnityEngine.Events.UnityEventBase: a list of runtime listeners, and the persistent calls a
// scene wired in the editor (serialized, so Instantiate copies them with their targets pointing into the clone).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal List<Delegate> m_Listeners = new List<Delegate>();

        internal void _Add(Delegate d) { if (d != null) m_Listeners.Add(d); }
        internal void _Remove(Delegate d) { m_Listeners.Remove(d); }

        public void RemoveAllListeners() { m_Listeners.Clear(); }


        internal Delegate[] _Snapshot() { return m_Listeners.ToArray(); }

        [Serializable]
        internal class PersistentCall
        {
            [SerializeField] internal Object m_Target;
            [SerializeField] internal string m_MethodName;
            [SerializeField] internal string m_Argument;
        }

        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>
        /// Stand-in only (the editor's wiring): the host's scene values wire an event to a public handler of target,
        /// with the string argument the editor gave it, if any.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument });
        }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }

        internal void _InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target != null)
                {
                    call.m_Target.GetType().GetMethod(call.m_MethodName).Invoke(call.m_Target, call.m_Argument != null ? new object[] { call.m_Argument } : args);
                }
            }
        }
    }
}
