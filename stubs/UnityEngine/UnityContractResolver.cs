// Stands in for Unity's serialization rules inside JsonUtility (stand-in internal): public or [SerializeField]
// fields, never properties, [NonSerialized] and engine object references left out, null strings and lists written empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal class UnityContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            Stack<Type> chain = new Stack<Type>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                chain.Push(t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Lifecycle.IsSerialized(f) && _Serializable(f.FieldType, true))
                    {
                        members.Add(f);
                    }
                }
            }
            return members;
        }

        // Unity's field types: primitives, strings, enums, its own structs, [Serializable] types, and one level of array or List.
        private static bool _Serializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                return true;
            }
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1)
            {
                return _Serializable(t.GetElementType(), false);
            }
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return _Serializable(t.GetGenericArguments()[0], false);
            }
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType)
            {
                return false;
            }
            return (t.IsValueType && t.Namespace == "UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            p.Ignored = false;
            Type t = p.PropertyType;
            // Only strings, arrays and Lists get the empty-for-null provider; a null field of a
            // [Serializable] class is written as null here, whereas Unity's serializer writes a
            // new default instance.
            if (t == typeof(string) || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                p.ValueProvider = new EmptyForNull(p.ValueProvider, t);
            }
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract c = base.CreateObjectContract(objectType);
            c.MemberSerialization = MemberSerialization.Fields;
            // Unity builds a class with no parameterless constructor without calling any constructor.
            if (c.DefaultCreator == null && !objectType.IsAbstract)
            {
                c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                c.DefaultCreatorNonPublic = false;
            }
            return c;
        }

        private class EmptyForNull : IValueProvider
        {
            private readonly IValueProvider m_Inner;
            private readonly Type m_Type;

            public EmptyForNull(IValueProvider inner, Type type)
            {
                m_Inner = inner;
                m_Type = type;
            }

            public void SetValue(object target, object value) { m_Inner.SetValue(target, value); }

            public object GetValue(object target)
            {
                object v = m_Inner.GetValue(target);
                if (v != null)
                {
                    return v;
                }
                if (m_Type == typeof(string))
                {
                    return "";
                }
                return m_Type.IsArray ? Array.CreateInstance(m_Type.GetElementType(), 0) : Activator.CreateInstance(m_Type);
            }
        }
    }
}
