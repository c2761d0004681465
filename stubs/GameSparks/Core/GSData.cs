// Stands in for GameSparks' GameSparks.Core.GSData: a read view over one JSON object.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public class GSData
    {
        internal JObject m_Data;

        public GSData() : this(new JObject())
        {
        }

        internal GSData(JObject data)
        {
            m_Data = data ?? new JObject();
        }

        public string JSON
        {
            get { return m_Data.ToString(Formatting.None); }
        }

        public bool ContainsKey(string key)
        {
            return m_Data.ContainsKey(key);
        }

        public string GetString(string key)
        {
            JToken t = _Get(key);
            if (t == null)
            {
                return null;
            }
            return t is JValue ? (string)t : t.ToString(Formatting.None);
        }

        public int? GetInt(string key)
        {
            long? l = GetLong(key);
            return l.HasValue ? (int?)(int)l.Value : null;
        }

        public long? GetLong(string key)
        {
            JToken t = _Get(key);
            if (t != null && t.Type == JTokenType.Integer)
            {
                return (long)t;
            }
            return t != null && t.Type == JTokenType.Float ? (long?)(long)(double)t : null;
        }

        public bool? GetBoolean(string key)
        {
            JToken t = _Get(key);
            return t != null && t.Type == JTokenType.Boolean ? (bool?)(bool)t : null;
        }

        public GSData GetGSData(string key)
        {
            JObject o = _Get(key) as JObject;
            return o == null ? null : new GSData(o);
        }

        public List<GSData> GetGSDataList(string key)
        {
            JArray a = _Get(key) as JArray;
            if (a == null)
            {
                return null;
            }
            List<GSData> list = new List<GSData>();
            foreach (JToken t in a)
            {
                list.Add(t is JObject ? new GSData((JObject)t) : null);
            }
            return list;
        }

        internal List<string> _GetStringList(string key)
        {
            List<string> list = new List<string>();
            JArray a = _Get(key) as JArray;
            if (a != null)
            {
                foreach (JToken t in a)
                {
                    list.Add((string)t);
                }
            }
            return list;
        }

        private JToken _Get(string key)
        {
            JToken t = m_Data[key];
            return t == null || t.Type == JTokenType.Null ? null : t;
        }
    }
}
