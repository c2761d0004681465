/*
 * Builds the commander list, creating an entry only for ids whose "commander_" product has store
 * metadata, so commanders missing from the store get no entry. Clicking an entry selects it and
 * then passes it to the caller's callback.
 */
using FENLEREN.Purchasing;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battleship.UI
{
    public class CommanderShopEntryContainer : ShopEntryContainer<CommanderShopEntry>
    {
        [SerializeField] private CommanderShopEntry m_CommanderShopEntryPrefab;

        public override void Init(string[] ids, Action<CommanderShopEntry> cb)
        {
            base.Init(ids, cb); 
            
            m_OnShopEntryPressedCallback = cb;
            
            m_Entries = new List<CommanderShopEntry>();

            for (int i = 0; i < ids.Length; ++i)
            {
                // For the id "Ab", the product looked up is "commander_ab".
                if (IAPController.Instance.GetProductMetadata(string.Format("commander_{0}", ids[i].ToLower())) == null)
                    continue;

                // Every entry goes under the single m_Container.
                CommanderShopEntry entry = Instantiate(m_CommanderShopEntryPrefab, m_Container);
                entry.Init(ids[i], _OnEntryClicked);
                m_Entries.Add(entry);
            }
        }

        private void _OnEntryClicked(CommanderShopEntry obj)
        {
            SelectEntry(obj);

            if (m_OnShopEntryPressedCallback != null)
            {
                m_OnShopEntryPressedCallback(obj);
            }
        }
    }
}
