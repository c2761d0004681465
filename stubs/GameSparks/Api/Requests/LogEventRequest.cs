// Stands in for GameSparks' GameSparks.Api.Requests.LogEventRequest: a scripted event with its attributes.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base(".LogEventRequest")
        {
        }

        public LogEventRequest SetEventKey(string eventKey)
        {
            return _Set("eventKey", eventKey);
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            return _Set(key, value);
        }

        public LogEventRequest SetEventAttribute(string key, long value)
        {
            return _Set(key, value);
        }

        public LogEventRequest SetEventAttribute(string key, GSData value)
        {
            return _Set(key, value);
        }
    }
}
