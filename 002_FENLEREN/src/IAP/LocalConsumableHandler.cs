/*
 * Keeps the whole map of consumable type to count in memory. Every change saves it as one JSON
 * string under a single PlayerPrefs key, and Init or LoadConsumables reads it back. Every load or
 * change ends in _Report, which copies the map into a new ConsumableList for the
 * OnConsumablesUpdated listeners.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Purchasing;
using Newtonsoft.Json;
using UnityEngine;

namespace FENLEREN.IAP
{
    /// <summary>
    /// Keeps the consumable balances on the device, as JSON in PlayerPrefs.
    /// </summary>
    public class LocalConsumableHandler : IConsumableHandler
    {
        private const string PREFS_KEY = "local_consumables";

        public event Action<ConsumableList> OnConsumablesUpdated;

        private Dictionary<string, int> m_Amounts = new Dictionary<string, int>();

        public void Init()
        {
            LoadConsumables();
        }

        public void LoadConsumables()
        {
            // With nothing saved yet, the default "{}" gives an empty map, so every type starts at
            // 0.
            m_Amounts = JsonConvert.DeserializeObject<Dictionary<string, int>>(PlayerPrefs.GetString(PREFS_KEY, "{}"));
            _Report();
        }

        /// <summary>
        /// Credits the product's amount to its consumable type.
        /// </summary>
        public void PurchaseCompleted(ProductMetadata product, StoreReceipt receipt)
        {
            int amount;
            // A type not yet in the map leaves amount at 0, so a first purchase of 5 stores 0 + 5
            // = 5.
            m_Amounts.TryGetValue(product.consumable_type, out amount);
            _Save(product.consumable_type, amount + product.GetAmount());
        }

        /// <summary>
        /// Spends only when the whole amount is there; the callback says whether it was spent.
        /// </summary>
        public void UseConsumable(string consumableType, int amount, Action<bool> callback)
        {
            int owned;
            m_Amounts.TryGetValue(consumableType, out owned);

            // For example, owning 2 and asking for 3 fails without changing the balance or raising
            // OnConsumablesUpdated.
            if (owned < amount)
            {
                callback(false);
                return;
            }

            _Save(consumableType, owned - amount);
            callback(true);
        }

        private void _Save(string consumableType, int amount)
        {
            m_Amounts[consumableType] = amount;
            // The whole map is rewritten each time, not just the changed entry.
            PlayerPrefs.SetString(PREFS_KEY, JsonConvert.SerializeObject(m_Amounts));
            PlayerPrefs.Save();
            _Report();
        }

        private void _Report()
        {
            var list = new ConsumableList();

            foreach (var amount in m_Amounts)
            {
                list.SetAmount(amount.Key, amount.Value);
            }

            if (OnConsumablesUpdated != null)
            {
                OnConsumablesUpdated(list);
            }
        }
    }
}
