// Stands in for GameSparks' GameSparks.Api.Responses.AcceptChallengeResponse: the answer to accepting a challenge.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AcceptChallengeResponse : GSTypedResponse
    {
    }
}
