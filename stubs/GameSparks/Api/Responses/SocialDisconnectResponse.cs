// Stands in for GameSparks' GameSparks.Api.Responses.SocialDisconnectResponse: the answer to unlinking a social account.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class SocialDisconnectResponse : GSTypedResponse
    {
    }
}
