using System;

namespace FENLEREN.Purchasing
{
    /// <summary>
    /// Keeps the player's balance of each consumable type and reports it after every change.
    /// </summary>
    public interface IConsumableHandler
    {
        event Action<ConsumableList> OnConsumablesUpdated;

        void Init();

        void LoadConsumables();

        void PurchaseCompleted(ProductMetadata product, StoreReceipt receipt);

        void UseConsumable(string consumableType, int amount, Action<bool> callback);
    }
}
