// Stands in for Unity's UnityEngine.Events.UnityEvent and its one- to three-argument forms.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { _Add(call); }
        public void RemoveListener(UnityAction call) { _Remove(call); }

        public void Invoke()
        {
            _InvokePersistent(new object[0]);
            foreach (Delegate d in _Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { _Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _Remove(call); }

        public void Invoke(T0 arg0)
        {
            _InvokePersistent(new object[] { arg0 });
            foreach (Delegate d in _Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { _Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { _Remove(call); }

        /// <summary>
        /// Persistent calls are not run here, unlike Unity's two-argument events.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in _Snapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { _Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { _Remove(call); }

        /// <summary>
        /// Persistent calls are skipped here too, where Unity's three-argument events run them.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in _Snapshot())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}
