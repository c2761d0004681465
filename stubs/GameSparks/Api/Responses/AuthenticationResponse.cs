// Stands in for GameSparks' GameSparks.Api.Responses.AuthenticationResponse: the answer to a sign-in.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId
        {
            get { return BaseData.GetString("userId"); }
        }

        public string DisplayName
        {
            get { return BaseData.GetString("displayName"); }
        }
    }
}
