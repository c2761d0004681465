// Stands in for Unity's UnityEngine.Events.UnityEventBase: a list of runtime listeners.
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
    }
}
