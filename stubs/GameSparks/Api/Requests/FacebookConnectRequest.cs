// Stands in for GameSparks' GameSparks.Api.Requests.FacebookConnectRequest: sign-in with a Facebook access token.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base(".FacebookConnectRequest")
        {
        }

        public FacebookConnectRequest SetAccessToken(string accessToken)
        {
            return _Set("accessToken", accessToken);
        }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value)
        {
            return _Set("doNotLinkToCurrentPlayer", value);
        }

        public FacebookConnectRequest SetSwitchIfPossible(bool value)
        {
            return _Set("switchIfPossible", value);
        }

        public FacebookConnectRequest SetSyncDisplayName(bool value)
        {
            return _Set("syncDisplayName", value);
        }
    }
}
