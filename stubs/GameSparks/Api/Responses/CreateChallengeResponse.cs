// Stands in for GameSparks' GameSparks.Api.Responses.CreateChallengeResponse: the answer to creating a challenge.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class CreateChallengeResponse : GSTypedResponse
    {
    }
}
