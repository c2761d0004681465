/*
 * Horizontal scroll list of arena entries built from an array of arena ids. Init places one entry
 * per id between two spacers and locks each entry whose in-app product exists but is not owned. It
 * then selects the start index and subscribes to purchase successes. A purchase unlocks,
 * force-selects and resorts the matching entry. Sort puts unlocked entries first, then follows the
 * DataStore arena order. Unload and OnDestroy drop the subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using FENLEREN;
using FENLEREN.Purchasing;
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Descriptor;
using UnityEngine.Events;

namespace Battleship.UI
{
	public class ArenaScrollView : NavbarScrollView<ArenaScrollItem>
	{
		#region Member Variables

		private string[] m_Arenas = null;

		private Vector2 m_ChildSize = Vector2.zero;

		#endregion

		#region NavbarScrollView<T> implementation

		/// <summary>
		/// Init the specified child prefab, collection and start.
		/// </summary>
		/// <param name="prefab">Child prefab.</param>
		/// <param name="collection">Collection.</param>
		/// <param name="start">Start.</param>
		public override void Init(object prefab, IEnumerable arenas, int startIndex)
		{
			// The collection must be a string[] of arena ids; any other type leaves this null.
			m_Arenas = arenas as string[];

			// The array is reused when it already has enough slots and is replaced only when it is
			// shorter.
			if (m_ScrollItems == null || m_ScrollItems.Length < m_Arenas.Length)
			{
				m_ScrollItems = new ArenaScrollItem[m_Arenas.Length];
			}

			m_ChildSize = new Vector2(350, viewport.rect.height);
			// This leading spacer becomes content child 0, which Sort relies on when it places
			// entries from sibling index 1.
			CreateSpacer(m_ChildSize, content);

			for (int i = 0; i < m_Arenas.Length; i++)
			{
				string arenaId = m_Arenas[i];

				ArenaScrollItem item = Instantiate(prefab as ArenaScrollItem, content);
				item.Init(i, arenaId, viewport);

				// The lambda captures this iteration's item, so each button reports its own entry.
				item.Button.onClick.AddListener(() => { _OnItemClicked(item); });
				item.name = arenaId;
				m_ScrollItems[i] = item;

				bool isLocked = false;

				IAPController ctrl = Singleton<IAPController>.Instance;
				ProductMetadata meta = ctrl.GetProductMetadata("arena_" + arenaId.ToLower());
				// An entry is locked only when a product exists and is not owned. For id
				// Montevideo the key is arena_montevideo. An id with no product stays unlocked.
				isLocked = meta != null && !Utils.CheckIapOwned("arena_" + arenaId.ToLower());

				item.SetLocked(isLocked);
			}

			CreateSpacer(m_ChildSize, content);

			// SetSelectedIndex clears any selection, scrolls to index divided by entry count, and
			// selects that entry, which raises OnItemClicked.
			SetSelectedIndex(startIndex, instant: true);

			Singleton<IAPController>.Instance.OnPurchaseSucceeded += OnPurchaseSucceeded;
		}

		public bool IsLoaded()
		{
			return m_Arenas != null && m_Arenas.Length > 0;
		}

		public override void Unload()
		{
			base.Unload();
			m_Arenas = new string[] { };

			for (int i = m_ScrollItems.Length - 1; i >= 0; --i)
			{
				GameObject.Destroy(m_ScrollItems[i].gameObject);
			}
			m_ScrollItems = new ArenaScrollItem[] { };

			for (int i = content.childCount - 1; i >= 0; --i)
			{
				GameObject.Destroy(content.GetChild(i).gameObject);
			}

			if (Singleton<IAPController>.Instance != null)
			{
				Singleton<IAPController>.Instance.OnPurchaseSucceeded -= OnPurchaseSucceeded;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (Singleton<IAPController>.Instance != null)
			{
				Singleton<IAPController>.Instance.OnPurchaseSucceeded -= OnPurchaseSucceeded;
			}

		}

		private void OnPurchaseSucceeded(ProductMetadata product, bool isStartupCheck)
		{
			for (int i = 0; i < m_Arenas.Length; ++i)
			{
				if (product.product_id == "arena_" + m_ScrollItems[i].GetItemId().ToLower())
				{
					m_ScrollItems[i].SetLocked(false);
					// forceUpdate re-selects and re-announces the entry even if it was already
					// current.
					_OnItemClicked(m_ScrollItems[i], true);
				}
			}

			Sort();
		}

		/// <summary>
		/// Compares arena.id with each entry id; an arena not in the list changes nothing.
		/// </summary>
		public void SetSelectedArena(ArenaDesc arena)
		{
			for (int i = 0; i < m_ScrollItems.Length; ++i)
			{
				// The items hold arena ids.
				if (m_ScrollItems[i].Item.Equals(arena.id))
				{
					_OnItemClicked(m_ScrollItems[i]);
				}
			}
		}

		public override void SetSelectedItem(ArenaScrollItem item)
		{
			for (int i = 0; i < m_Arenas.Length; ++i)
			{
				if (m_Arenas[i].Equals(item.Item))
				{
					_OnItemClicked(item);
				}
			}
		}
		protected override void _OnItemClicked(ArenaScrollItem item, bool forceUpdate = false)
		{
			// don't select the same arena if it's already selected
			if (!forceUpdate && m_CurrentItem != null && m_CurrentItem.Equals(item)) { return; }

			// update the browse vs. selected vars
			m_PrevItem = m_CurrentItem;
			m_CurrentItem = item;

			// update teh item's visual look to reflect selection
			m_CurrentItem.SetSelected(true);

			// The sound plays only when selection moves from one entry to another, not on the
			// first selection.
			if (m_PrevItem != null && m_PrevItem != m_CurrentItem)
			{
				m_PrevItem.SetSelected(false);
				AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundButtonGeneralPress);
			}

			// Run the super-classes version of the callbacks last to ensure the prev and current are updated
			base._OnItemClicked(item);

		}

		public override void Sort()
		{
			Array.Sort(m_ScrollItems, new ArenaComparer());

			for (int i = 0; i < m_ScrollItems.Length; ++i)
			{
				// The index is offset by one so entries stay after the leading spacer, and the
				// trailing spacer remains last.
				m_ScrollItems[i].transform.SetSiblingIndex(i + 1);
			}
		}

		#endregion
	}

	/// <summary>
	/// Orders locked entries after unlocked ones and, within each group, by position in
	/// DataStore.ListPossibleArenas.
	/// </summary>
	public class ArenaComparer : IComparer<ArenaScrollItem>
	{
		private string[] arenaOrder;

		public ArenaComparer()
		{
			arenaOrder = DataStore.ListPossibleArenas();
		}

		private int OffsetOrder(ArenaScrollItem item1, ArenaScrollItem item2)
		{
			int item1Offset = 0;
			int item2Offset = 0;

			for(int i=0; i<arenaOrder.Length; i++)
			{
				if(arenaOrder[i] == item1.Item)
				{
					item1Offset = i;
				}

				if(arenaOrder[i] == item2.Item)
				{
					item2Offset = i;
				}
			}

			// An id missing from the list counts as position 0. With order A, B, C, comparing C to
			// A gives 2 - 0 = 2, so C sorts after A.
			return item1Offset - item2Offset;
		}

		public int Compare(ArenaScrollItem x, ArenaScrollItem y)
		{
			if(x.Locked != y.Locked)
			{
				if(x.Locked && !y.Locked)
				{
					return 1;
				}

				return -1;
			}

			return OffsetOrder(x, y);
		}
	}
}
