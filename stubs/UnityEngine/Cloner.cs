// Stands in for the deep copy behind Unity's Object.Instantiate (engine-internal): references inside the clone point into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            if (original is Component)
            {
                srcGo = ((Component)original).m_GameObject;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                // Every field of a non-GameObject original is copied here, private and
                // non-serialized ones included, whereas Unity copies only serialized fields into
                // the clone.
                _CopyFields(original, copy, original.GetType(), typeof(Object), map, true);
                copy.m_Name = original.name + "(Clone)";
                copy.m_Destroyed = false;
                return copy;
            }

            GameObject root = _CloneTree(srcGo, map);
            root.m_Name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component src = pair.Key as Component;
                if (src != null && !(src is Transform))
                {
                    _CopyFields(src, pair.Value, src.GetType(), _StopType(src.GetType()), map, src.GetType().Assembly == typeof(Object).Assembly);
                }
            }
            Transform rt = root.transform;
            if (parent != null)
            {
                rt._Attach(parent, -1);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent != null && worldStays)
            {
                rt.position = srcGo.transform.position;
                rt.rotation = srcGo.transform.rotation;
            }
            foreach (object clone in map.Values)
            {
                Component c = clone as Component;
                if (c != null && !(c is Transform))
                {
                    Lifecycle.FillBlanks(c);
                }
            }
            Lifecycle.Activate(root);
            return (Object)map[original];
        }

        private static GameObject _CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, false);
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_IsBlank = src.m_IsBlank;
            go.m_BlankDepth = src.m_BlankDepth;
            go.tag = src.tag;
            go.layer = src.layer;
            if (src.transform is RectTransform)
            {
                RectTransform s = (RectTransform)src.transform;
                RectTransform d = Transform.MakeRect(go);
                d.m_AnchorMin = s.m_AnchorMin;
                d.m_AnchorMax = s.m_AnchorMax;
                d.m_Pivot = s.m_Pivot;
                d.m_AnchoredPosition = s.m_AnchoredPosition;
                d.m_SizeDelta = s.m_SizeDelta;
                d.m_Z = s.m_Z;
            }
            Transform t = go.transform;
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            map[src.transform] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (copy is Behaviour)
                {
                    ((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
                }
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = _CloneTree(child.m_GameObject, map);
                cc.transform._Attach(t, -1);
            }
            return go;
        }

        private static Type _StopType(Type t)
        {
            if (typeof(MonoBehaviour).IsAssignableFrom(t))
            {
                return typeof(MonoBehaviour);
            }
            return typeof(Behaviour).IsAssignableFrom(t) ? typeof(Behaviour) : typeof(Component);
        }

        // Copies Unity-serialized fields (or, for the stand-in's own components, all fields) of one level after another.
        private static void _CopyFields(object src, object dst, Type type, Type stop, Dictionary<object, object> map, bool all)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (all || Lifecycle.IsSerialized(f))
                    {
                        f.SetValue(dst, _CloneValue(f.GetValue(src), map, all, 0));
                    }
                }
            }
        }

        private static object _CloneValue(object v, Dictionary<object, object> map, bool all, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate)
            {
                return v;
            }
            object mapped;
            if (v is Object)
            {
                return map.TryGetValue(v, out mapped) ? mapped : v;
            }
            if (depth > 10)
            {
                return v;
            }
            Type type = v.GetType();
            if (type.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(_CloneValue(a.GetValue(i), map, all, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    list.Add(_CloneValue(item, map, all, depth + 1));
                }
                return list;
            }
            if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (Lifecycle.IsSerialized(f))
                        {
                            f.SetValue(copy, _CloneValue(f.GetValue(v), map, all, depth + 1));
                        }
                    }
                }
                return copy;
            }
            return v;
        }
    }
}
