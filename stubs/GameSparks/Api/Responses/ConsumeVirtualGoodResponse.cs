// Stands in for GameSparks' GameSparks.Api.Responses.ConsumeVirtualGoodResponse: the answer to spending goods.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class ConsumeVirtualGoodResponse : GSTypedResponse
    {
    }
}
