// Stands in for Unity's UnityEngine.Resources: data files from EngineHost.ResourcesPath, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        private static readonly string[] s_DataExtensions = { ".json", ".bytes", ".txt" };

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            // An untyped load of a path with no data file is the prefab that Load<GameObject> gives.
            if (type == typeof(Object) && _DataFile(path) == null)
            {
                type = typeof(GameObject);
            }
            string key = type.FullName + "|" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            Object loaded = _Load(path, type);
            if (loaded != null)
            {
                s_Cache[key] = loaded;
            }
            return loaded;
        }

        private static Object _Load(string path, Type type)
        {
            string name = Path.GetFileName(path);
            string file = _DataFile(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
            {
                if (file == null)
                {
                    return null;
                }
                TextAsset text = new TextAsset(File.ReadAllBytes(file));
                text.m_Name = name;
                return text;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null || type.IsAbstract || !file.EndsWith(".json"))
                {
                    return null;
                }
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.m_Name = name;
                Lifecycle.FillDefaults(so, null);
                Lifecycle.SendAsset(so, "Awake");
                Lifecycle.SendAsset(so, "OnEnable");
                return so;
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                // A path with no data file still gives a new blank GameObject named after the last
                // part of the path, and a component type gives that blank object's component;
                // Unity's Resources.Load gives null when no asset is at the path.
                return Lifecycle.MakeBlank(name, null, 1, true, null);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return type.IsAbstract ? null : Lifecycle.MakeBlank(name, type, 1, true, null).GetComponent(type);
            }
            if (type.IsAbstract)
            {
                return null;
            }
            // Any other concrete type comes back as a new empty object even when no file exists,
            // where Unity gives null.
            Object art = (Object)Activator.CreateInstance(type, true);
            art.m_Name = name;
            return art;
        }

        // The data file for a Resources path (with .json, .bytes or .txt), or null.
        private static string _DataFile(string path)
        {
            foreach (string ext in s_DataExtensions)
            {
                string file = Path.Combine(EngineHost.ResourcesPath, path + ext);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(EngineHost.ResourcesPath, path);
            if (!Directory.Exists(dir))
            {
                return list.ToArray();
            }
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Array.IndexOf(s_DataExtensions, Path.GetExtension(file)) < 0)
                {
                    continue;
                }
                string rel = Path.GetRelativePath(EngineHost.ResourcesPath, file);
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).Replace('\\', '/');
                Object o = Load(rel, type);
                if (o != null && type.IsInstanceOfType(o))
                {
                    list.Add(o);
                }
            }
            return list.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in FindObjectsOfTypeAll(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> list = new List<Object>();
            HashSet<Object> seen = new HashSet<Object>();
            foreach (ScriptableObject so in ScriptableObject.s_All)
            {
                if (!so.m_Destroyed && type.IsInstanceOfType(so) && seen.Add(so))
                {
                    list.Add(so);
                }
            }
            foreach (Object o in s_Cache.Values)
            {
                if (!o.m_Destroyed && type.IsInstanceOfType(o) && seen.Add(o))
                {
                    list.Add(o);
                }
            }
            foreach (GameObject go in EngineHost.s_Objects)
            {
                if (go.m_Destroyed)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go) && seen.Add(go))
                {
                    list.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && seen.Add(c))
                    {
                        list.Add(c);
                    }
                }
            }
            return list.ToArray();
        }
    }
}
