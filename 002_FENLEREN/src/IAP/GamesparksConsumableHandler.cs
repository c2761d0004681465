using System;
using System.Collections.Generic;
using FENLEREN.Debugging;
using FENLEREN.Purchasing;
using GameSparks.Api.Requests;
using GameSparks.Core;

namespace FENLEREN.IAP
{
    /// <summary>
    /// Keeps the consumable balances on the GameSparks server as the player's virtual goods, one
    /// good per consumable type. The server credits them when GamesparksReceiptValidator's
    /// GooglePlayBuyGoodsRequest accepts a purchase.
    /// </summary>
    public class GamesparksConsumableHandler : IConsumableHandler
    {
        public event Action<ConsumableList> OnConsumablesUpdated;

        /// <summary>
        /// Requests need a signed-in player, so the first load waits for GameSparks sign-in.
        /// </summary>
        public void Init()
        {
            if (GS.Authenticated)
            {
                LoadConsumables();
            }
            else
            {
                GS.GameSparksAuthenticated += _OnGameSparksAuthenticated;
            }
        }

        private void _OnGameSparksAuthenticated(string playerId)
        {
            GS.GameSparksAuthenticated -= _OnGameSparksAuthenticated;
            LoadConsumables();
        }

        /// <summary>
        /// Reads the player's count of each consumable type named by the products.
        /// </summary>
        public void LoadConsumables()
        {
            new AccountDetailsRequest().Send((response) =>
            {
                if (response.HasErrors)
                {
                    M.LogWarning("IAP.GamesparksConsumableHandler", "LoadConsumables failed: " + response.JSONString);
                    return;
                }

                var list = new ConsumableList();
                List<ProductMetadata> products = IAPController.Instance.GetProductMetadata();

                for (int i = 0; i < products.Count; i++)
                {
                    string consumableType = products[i].consumable_type;

                    if (!string.IsNullOrEmpty(consumableType))
                    {
                        list.SetAmount(consumableType, response.VirtualGoods.GetInt(consumableType) ?? 0);
                    }
                }

                if (OnConsumablesUpdated != null)
                {
                    OnConsumablesUpdated(list);
                }
            });
        }

        /// <summary>
        /// The server has already credited the goods; only the balances are read again.
        /// </summary>
        public void PurchaseCompleted(ProductMetadata product, StoreReceipt receipt)
        {
            LoadConsumables();
        }

        public void UseConsumable(string consumableType, int amount, Action<bool> callback)
        {
            new ConsumeVirtualGoodRequest()
                .SetShortCode(consumableType)
                .SetQuantity(amount)
                .Send((response) =>
                {
                    callback(!response.HasErrors);

                    if (!response.HasErrors)
                    {
                        LoadConsumables();
                    }
                });
        }
    }
}
