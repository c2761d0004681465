// Stands in for GameSparks' GameSparks.Api.Responses.AccountDetailsResponse: the player's account.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AccountDetailsResponse : GSTypedResponse
    {
        public GSData VirtualGoods
        {
            get { return BaseData.GetGSData("virtualGoods"); }
        }
    }
}
