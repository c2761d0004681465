/*
 * Test shop that builds one button per product from the IAP controller's metadata in Start, each
 * labelled with its product id. Every frame, Update refreshes each button: consumables show their
 * owned count, and other products are disabled once owned. The click handlers are empty, so
 * pressing a button does nothing.
 */
using FENLEREN;
using FENLEREN.Purchasing;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.Prototyping
{
    public class ShopTest : MonoBehaviour
    {
        #region Private Fields

        /// <summary>
        /// m_Products and m_ShopButtons share indices; Update relies on both lists having the same
        /// order and length.
        /// </summary>
        private List<ProductMetadata> m_Products = new List<ProductMetadata>();
        private List<Button> m_ShopButtons = new List<Button>();
        [SerializeField] private GameObject m_ShopItemPrefab;
        [SerializeField] private GameObject m_ScrollViewContent;

        #endregion Private Fields

        #region Private Methods

        // Use this for initialization
        void Start()
        {
            m_Products = Singleton<IAPController>.Instance.GetProductMetadata();

            for(int i = 0; i < m_Products.Count; ++i)
            {
                GameObject shopItem = Instantiate(m_ShopItemPrefab, m_ScrollViewContent.transform);
                Button shopButton = shopItem.GetComponent<Button>();

                string identifier = m_Products[i].product_id;

                shopItem.transform.GetChild(0).GetComponent<Text>().text = identifier;

                // An empty handler, so clicking has no effect.
                shopButton.onClick.AddListener(() => { });

                m_ShopButtons.Add(shopButton);
            }
        }

        // Update is called once per frame
        void Update()
        {
            for(int i = 0; i < m_ShopButtons.Count; ++i)
            {
                //Consumable
                if(m_Products[i].product_type == UnityEngine.Purchasing.ProductType.Consumable)
                {
                    // Shows the product id with the consumable count, for example "id (3)".
                    m_ShopButtons[i].transform.GetChild(0).GetComponent<Text>().text = m_Products[i].product_id + " (" + Singleton<IAPController>.Instance.GetNumConsumables(m_Products[i].consumable_type) + ")";
                }
                else
                {
                    m_ShopButtons[i].interactable = !Singleton<IAPController>.Instance.IsOwned(m_Products[i], false);
                }
            }
        }

        #endregion Private Methods
    }
}
