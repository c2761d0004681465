// Stands in for GameSparks' GameSparks.Api.Requests.GooglePlayBuyGoodsRequest: server-side check of a Google Play purchase.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest() : base(".GooglePlayBuyGoodsRequest")
        {
        }

        public GooglePlayBuyGoodsRequest SetSignature(string signature)
        {
            return _Set("signature", signature);
        }

        public GooglePlayBuyGoodsRequest SetSignedData(string signedData)
        {
            return _Set("signedData", signedData);
        }

        public GooglePlayBuyGoodsRequest SetUniqueTransactionByPlayer(bool value)
        {
            return _Set("uniqueTransactionByPlayer", value);
        }
    }
}
