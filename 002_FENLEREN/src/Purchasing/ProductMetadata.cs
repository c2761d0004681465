/*
 * Describes one store product as an asset created from the editor menu and loaded by IAPController
 * from the IAPs resources folder. GetAmount reports 1 for non-consumables whatever amount holds,
 * so amount 5 on a non-consumable yields 1, while a consumable with 100 yields 100.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using FENLEREN.Utils;
using FENLEREN.Analytics;

namespace FENLEREN.Purchasing
{
	[CreateAssetMenu (fileName="Product", menuName="FENLEREN Product", order=0)]
    public class ProductMetadata : ScriptableObject
    {
        public string product_id;

        public ProductType product_type;

        public int amount;

        public string consumable_type;
		
		public bool hasReceipt;

        public string GetProductID()
        {
            return product_id;
        }

        public ProductType GetProductType()
        {
            return product_type;
        }

        public int GetAmount()
        {
            if (product_type == ProductType.NonConsumable)
            {
                return 1;
            }

            return amount;
        }
    }
}
