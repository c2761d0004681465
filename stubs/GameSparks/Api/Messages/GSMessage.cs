// Stands in for GameSparks' GameSparks.Api.Messages.GSMessage: a message the server pushes.
using System.Collections.Generic;
using GameSparks.Core;
using Newtonsoft.Json.Linq;

namespace GameSparks.Api.Messages
{
    public class GSMessage
    {
        private GSData m_BaseData = new GSData();

        public GSData BaseData
        {
            get { return m_BaseData; }
        }

        public IDictionary<string, object> JSONData
        {
            get { return m_BaseData.m_Data.ToObject<Dictionary<string, object>>(); }
        }

        public string JSONString
        {
            get { return m_BaseData.JSON; }
        }

        public GSData ScriptData
        {
            get { return m_BaseData.GetGSData("scriptData"); }
        }

        public bool HasErrors
        {
            get { return m_BaseData.ContainsKey("error"); }
        }

        public GSData Errors
        {
            get { return m_BaseData.GetGSData("error"); }
        }

        internal void _SetData(GSData data)
        {
            m_BaseData = data;
        }
    }
}
