// Stands in for Unity's message dispatch (Awake, OnEnable, Start, Update, ..., OnDestroy) and the blank-scene placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal const int k_MaxBlankDepth = 3;

        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static void Send(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(c, null);
                if (result is IEnumerator && c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // A message to a ScriptableObject (Awake, OnEnable when it is created).
        internal static void SendAsset(Object obj, string message)
        {
            MethodInfo m = FindMethod(obj.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(obj, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // A component was added: fill its blank references, and bring it to life if its object is active.
        internal static void Born(Component c)
        {
            GameObject go = c.m_GameObject;
            if (EngineHost.BeforeAwake != null && !(c is Transform))
            {
                EngineHost.BeforeAwake(c);
            }
            FillBlanks(c);
            if (go.activeInHierarchy)
            {
                Wake(c);
            }
        }

        internal static void Wake(Component c)
        {
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (c is Transform)
            {
                c.m_Awoken = true;
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                EngineHost.s_Live.Add(c);
                Send(c, "Awake");
            }
            if (!c.m_EnableSent && c._IsEnabled() && !c.m_Destroyed && c.m_GameObject.activeInHierarchy)
            {
                c.m_EnableSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                Wake(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Activate(child.m_GameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        private static void Disable(Component c)
        {
            if (c.m_EnableSent)
            {
                c.m_EnableSent = false;
                Send(c, "OnDisable");
            }
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.m_GameObject == null || !b.m_GameObject.activeInHierarchy || !b.m_Awoken)
            {
                return;
            }
            if (b.m_Enabled)
            {
                Wake(b);
            }
            else
            {
                Disable(b);
            }
        }

        // ---- destroy ----

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                _Kill(go);
                go.transform._Attach(null, -1);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    // Destroying a Transform is skipped silently here, where Unity logs an error
                    // that it cannot be destroyed.
                    return;
                }
                Disable(c);
                if (c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StopAllCoroutines();
                }
                if (c.m_Awoken)
                {
                    Send(c, "OnDestroy");
                }
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void _Kill(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StopAllCoroutines();
                }
                if (c.m_Awoken && !c.m_Destroyed)
                {
                    Send(c, "OnDestroy");
                }
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                _Kill(child.m_GameObject);
            }
            go.m_Destroyed = true;
            EngineHost.s_Objects.Remove(go);
        }

        // ---- blank-scene placeholders ----

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static void FillBlanks(Component c)
        {
            if (!(c is Transform))
            {
                FillDefaults(c, c.m_GameObject);
            }
        }

        // Gives null serialized fields what Unity's serializer would: empty strings, arrays, lists and
        // [Serializable] objects, and (below the depth limit, when owner is set) blank objects for references.
        internal static void FillDefaults(object target, GameObject owner)
        {
            _FillFields(target, owner, owner != null && owner.m_BlankDepth < k_MaxBlankDepth, 0);
        }

        private static void _FillFields(object target, GameObject owner, bool refs, int nesting)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f))
                    {
                        continue;
                    }
                    object v = f.GetValue(target);
                    if (v is null)
                    {
                        v = _Default(f, owner, refs, nesting);
                        if (v != null)
                        {
                            f.SetValue(target, v);
                        }
                    }
                    else if (_IsSerializableClass(f.FieldType) && nesting < 5)
                    {
                        _FillFields(v, owner, refs, nesting + 1);
                    }
                }
            }
        }

        private static bool _IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        private static object _Default(FieldInfo f, GameObject owner, bool refs, int nesting)
        {
            Type ft = f.FieldType;
            if (ft == typeof(string))
            {
                return "";
            }
            if (ft.IsArray)
            {
                return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(ft);
            }
            if (_IsSerializableClass(ft))
            {
                // Nested serializable objects stop at five levels here, where Unity's serializer
                // allows ten.
                if (nesting >= 5)
                {
                    return null;
                }
                object v = Activator.CreateInstance(ft, true);
                _FillFields(v, owner, refs, nesting + 1);
                return v;
            }
            bool isGo = ft == typeof(GameObject);
            bool isComp = typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters;
            if (!refs || (!isGo && !isComp))
            {
                return null;
            }
            // Unity leaves null object references null; here, while below the blank depth limit,
            // each gets a blank object, parented to the owner unless the field name contains
            // Prefab, which makes it an asset instead.
            bool prefab = f.Name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            GameObject blank = MakeBlank(_BlankName(f.Name), isGo ? null : ft, owner.m_BlankDepth + 1, prefab, prefab ? null : owner.transform);
            return isGo ? (object)blank : blank.GetComponent(ft);
        }

        private static string _BlankName(string field)
        {
            if (field.StartsWith("m_"))
            {
                field = field.Substring(2);
            }
            return field.TrimStart('_');
        }

        internal static GameObject MakeBlank(string name, Type component, int depth, bool asset, Transform parent)
        {
            GameObject go = new GameObject(name, asset);
            go.m_IsBlank = true;
            go.m_BlankDepth = depth;
            Transform.MakeRect(go);
            if (parent != null)
            {
                go.transform._Attach(parent, -1);
            }
            if (component != null)
            {
                go.AddComponent(component);
            }
            if (parent != null && go.activeInHierarchy)
            {
                Activate(go);
            }
            return go;
        }
    }
}
