// Stands in for GameSparks' GameSparks.Core.GSRequestData: a JSON object a request carries.
using System;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public class GSRequestData : GSData
    {
        public GSRequestData()
        {
        }

        public GSRequestData(string json) : base(JObject.Parse(json))
        {
        }

        public GSRequestData Add(string key, object value)
        {
            m_Data[key] = _ToToken(value);
            return this;
        }

        public GSRequestData AddString(string key, string value)
        {
            return Add(key, value);
        }

        public GSRequestData AddBoolean(string key, bool value)
        {
            return Add(key, value);
        }

        internal static JToken _ToToken(object value)
        {
            // A nested GSData is attached itself, so later changes to it are sent too.
            if (value is GSData)
            {
                return ((GSData)value).m_Data;
            }
            if (value is Enum)
            {
                return new JValue(value.ToString());
            }
            if (value is IEnumerable && !(value is string))
            {
                JArray a = new JArray();
                foreach (object o in (IEnumerable)value)
                {
                    a.Add(_ToToken(o));
                }
                return a;
            }
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }
    }
}
