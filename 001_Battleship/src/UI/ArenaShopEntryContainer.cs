/*
 * Builds the arena shop list: for each id whose "arena_" product has store metadata it
 * instantiates an ArenaShopEntry under m_Container. A click on an entry first selects it in the
 * container, then reports it to the callback given to Init.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
	public class ArenaShopEntryContainer : ShopEntryContainer<ArenaShopEntry>
	{
		[SerializeField]
		private ArenaShopEntry m_ArenaShopEntryPrefab = null;

		public override void Init(string[] ids, System.Action<ArenaShopEntry> cb)
		{
			base.Init(ids, cb);

			// Kept so _OnEntryClicked can forward each click after its own selection handling.
			m_OnShopEntryPressedCallback = cb;

			m_Entries = new List<ArenaShopEntry>();

			for(int i = 0; i < ids.Length; i++)
			{
                // Ids whose lower-cased "arena_" product has no metadata get no entry at all, so
                // the list can be shorter than ids.
                if (FENLEREN.Singleton<FENLEREN.Purchasing.IAPController>.Instance.GetProductMetadata(string.Format("arena_{0}", ids[i].ToLower())) == null)
                {
                    continue;
                }

				var entryInstance = Instantiate<ArenaShopEntry>(m_ArenaShopEntryPrefab, m_Container);

				entryInstance.Init(ids[i], _OnEntryClicked);
				m_Entries.Add(entryInstance);
			}
		}

		private void _OnEntryClicked(ArenaShopEntry entry)
		{
			// Selection is updated before the outside callback runs.
			SelectEntry(entry, false);

			if(m_OnShopEntryPressedCallback != null)
			{
				m_OnShopEntryPressedCallback(entry);
			}
		}
	}
}
