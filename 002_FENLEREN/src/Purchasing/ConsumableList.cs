using System.Collections.Generic;

namespace FENLEREN.Purchasing
{
    /// <summary>
    /// The balance of each consumable type; a type never set has 0.
    /// </summary>
    public class ConsumableList
    {
        private Dictionary<string, int> m_Amounts = new Dictionary<string, int>();

        public void SetAmount(string consumableType, int amount)
        {
            m_Amounts[consumableType] = amount;
        }

        public int GetAmount(string consumableType)
        {
            int amount;
            m_Amounts.TryGetValue(consumableType, out amount);
            return amount;
        }
    }
}
