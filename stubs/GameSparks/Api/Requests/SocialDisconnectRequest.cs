// Stands in for GameSparks' GameSparks.Api.Requests.SocialDisconnectRequest: unlinking a social account from the player.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
    {
        public SocialDisconnectRequest() : base(".SocialDisconnectRequest")
        {
        }

        public SocialDisconnectRequest SetSystemId(string systemId)
        {
            return _Set("systemId", systemId);
        }
    }
}
