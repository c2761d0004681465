/*
 * Shop tab entry that adds a Type tag and finds the ShopPanel component on its panel object.
 */
using FENLEREN.Utils;
using System;
using UnityEngine;

namespace Battleship.UI
{
    [Serializable]
    public class ShopTabControlEntry : TabControlEntry
    {
        public enum Type
        {
            Deals,
            Commanders,
            Arenas
        }

        [SerializeField] 
        private Type m_TabType;

        private ShopPanel m_ShopPanel;
        
        public Type TabType => m_TabType;
        /// <summary>
        /// The component is looked up once and cached. It is fetched again while the cached
        /// reference compares equal to null.
        /// </summary>
        public ShopPanel ShopPanel
        {
            get
            {
                if (m_ShopPanel == null)
                {
                    m_ShopPanel = PanelTransform.GetComponent<ShopPanel>();
                }

                return m_ShopPanel;
            }
        }
    }
}
