// Stands in for GameSparks' GameSparks.Api.Messages.GSMessage: a message the server pushes, read like a response.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public class GSMessage : GSTypedResponse
    {
        public IDictionary<string, object> JSONData
        {
            get { return BaseData.m_Data.ToObject<Dictionary<string, object>>(); }
        }
    }
}
