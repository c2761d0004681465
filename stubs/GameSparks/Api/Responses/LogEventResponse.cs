// Stands in for GameSparks' GameSparks.Api.Responses.LogEventResponse: the answer to a scripted event (its ScriptData).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
    }
}
