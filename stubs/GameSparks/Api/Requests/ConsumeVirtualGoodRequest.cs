// Stands in for GameSparks' GameSparks.Api.Requests.ConsumeVirtualGoodRequest: spends owned goods.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class ConsumeVirtualGoodRequest : GSTypedRequest<ConsumeVirtualGoodRequest, ConsumeVirtualGoodResponse>
    {
        public ConsumeVirtualGoodRequest() : base(".ConsumeVirtualGoodRequest")
        {
        }

        public ConsumeVirtualGoodRequest SetShortCode(string shortCode)
        {
            return _Set("shortCode", shortCode);
        }

        public ConsumeVirtualGoodRequest SetQuantity(long quantity)
        {
            return _Set("quantity", quantity);
        }
    }
}
