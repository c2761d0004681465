// Stands in for GameSparks' GameSparks.Api.Requests.SteamConnectRequest: sign-in with a Steam session ticket.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class SteamConnectRequest : GSTypedRequest<SteamConnectRequest, AuthenticationResponse>
    {
        public SteamConnectRequest() : base(".SteamConnectRequest")
        {
        }

        public SteamConnectRequest SetSessionTicket(string sessionTicket)
        {
            return _Set("sessionTicket", sessionTicket);
        }

        public SteamConnectRequest SetDoNotLinkToCurrentPlayer(bool value)
        {
            return _Set("doNotLinkToCurrentPlayer", value);
        }

        public SteamConnectRequest SetSwitchIfPossible(bool value)
        {
            return _Set("switchIfPossible", value);
        }

        public SteamConnectRequest SetSyncDisplayName(bool value)
        {
            return _Set("syncDisplayName", value);
        }
    }
}
