// Stands in for GameSparks' GameSparks.Api.Responses.BuyVirtualGoodResponse: the answer to a store purchase check.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class BuyVirtualGoodResponse : GSTypedResponse
    {
    }
}
