// Stands in for Unity's UnityEngine.Object: names, clone, destroy, and the "destroyed == null" rule.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId = 1;

        internal bool m_Destroyed;
        internal bool m_DestroyPending;
        internal string m_Name = "";
        private readonly int m_InstanceId = s_NextId++;

        public string name
        {
            get { return _GetName(); }
            set { _SetName(value); }
        }

        internal virtual string _GetName() { return m_Name; }
        internal virtual void _SetName(string value) { m_Name = value; }


        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// Equals here is plain identity, so a destroyed object is not Equal to null; Unity's
        /// Equals uses the same destroyed-counts-as-null comparison as ==.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return m_InstanceId; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o is null) && !o.m_Destroyed; }

        // ---- clone ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, position, rotation);
        }

        // ---- destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            if (t <= 0f)
            {
                obj.m_DestroyPending = true;
            }
            EngineHost.s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // For a child this marks its root; Unity accepts only root objects and logs a
                // warning for a child.
                go.transform.root.gameObject.m_DontDestroy = true;
            }
        }

        // ---- find ----

        // The first active component of that type; an object the host built wins over a blank placeholder.
        public static T FindObjectOfType<T>() where T : Object
        {
            T blank = null;
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is T && !c.m_Destroyed)
                    {
                        if (!go.m_IsBlank)
                        {
                            return c as T;
                        }
                        blank = blank ?? c as T;
                    }
                }
            }
            return blank;
        }
    }
}
