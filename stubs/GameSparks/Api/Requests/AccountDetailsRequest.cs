// Stands in for GameSparks' GameSparks.Api.Requests.AccountDetailsRequest: the player's account.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base(".AccountDetailsRequest")
        {
        }
    }
}
