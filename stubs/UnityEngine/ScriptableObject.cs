// Stands in for Unity's UnityEngine.ScriptableObject: a data asset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_All = new List<ScriptableObject>();

        public ScriptableObject()
        {
            s_All.Add(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.FillDefaults(so, null);
            Lifecycle.SendAsset(so, "Awake");
            Lifecycle.SendAsset(so, "OnEnable");
            return so;
        }
    }
}
