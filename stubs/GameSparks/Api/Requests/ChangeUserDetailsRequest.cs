// Stands in for GameSparks' GameSparks.Api.Requests.ChangeUserDetailsRequest: a change of the player's display name.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base(".ChangeUserDetailsRequest")
        {
        }

        public ChangeUserDetailsRequest SetDisplayName(string displayName)
        {
            return _Set("displayName", displayName);
        }
    }
}
