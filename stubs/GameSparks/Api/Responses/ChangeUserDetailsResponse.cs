// Stands in for GameSparks' GameSparks.Api.Responses.ChangeUserDetailsResponse: the answer to a display-name change.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class ChangeUserDetailsResponse : GSTypedResponse
    {
    }
}
