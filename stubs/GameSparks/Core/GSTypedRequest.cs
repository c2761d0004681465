// Stands in for GameSparks' GameSparks.Core.GSTypedRequest: a request's data and its Send.
using System;

namespace GameSparks.Core
{
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse, new()
    {
        protected GSRequestData m_Data = new GSRequestData();

        protected GSTypedRequest(string className)
        {
            m_Data.AddString("@class", className);
        }

        public string JSONString
        {
            get { return m_Data.JSON; }
        }

        public TRequest SetMaxResponseTimeInMillis(long millis)
        {
            // The stand-in always answers, so there is no time-out to keep.
            return (TRequest)this;
        }

        public TRequest SetDurable(bool durable)
        {
            // The durable flag is ignored here and the request is sent like any other, unlike
            // GameSparks, which queues durable requests and resends them after a reconnect.
            return (TRequest)this;
        }

        public TRequest SetScriptData(GSRequestData scriptData)
        {
            m_Data.Add("scriptData", scriptData);
            return (TRequest)this;
        }

        protected TRequest _Set(string key, object value)
        {
            m_Data.Add(key, value);
            return (TRequest)this;
        }

        public void Send(Action<TResponse> callback)
        {
            GS._Send(new GSData((Newtonsoft.Json.Linq.JObject)m_Data.m_Data.DeepClone()), (GSData data) =>
            {
                TResponse response = new TResponse();
                response._SetData(data);
                if (callback != null)
                {
                    callback(response);
                }
            });
        }
    }
}
