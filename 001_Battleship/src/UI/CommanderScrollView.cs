/*
 * Horizontal scroll list of commander entries built from an array of commander ids. Init places
 * one entry per id between two spacers and locks those whose in-app product exists but is not
 * owned. It then selects the start index and subscribes to purchase successes. A purchase unlocks,
 * force-selects and resorts the matching entry. A separate check mark shows the equipped
 * commander, apart from the current selection. Sort puts unlocked entries first, then follows the
 * DataStore commander order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;

using FENLEREN;
using FENLEREN.Purchasing;
using Battleship.Data;
using Battleship.Audio;

namespace Battleship.UI
{
	public class CommanderScrollView : NavbarScrollView<CommanderScrollItem>
	{

		#region Member Variables

		private string[] m_Commanders = null;

		private Vector2 m_ChildSize = Vector2.zero;

		#endregion

		#region NavbarScrollView<T> implementation

		/// <summary>
		/// Init the specified child prefab, collection and start.
		/// </summary>
		/// <param name="prefab">Child prefab.</param>
		/// <param name="collection">Collection.</param>
		/// <param name="start">Start.</param>
		public override void Init(object prefab, IEnumerable commanderIds, int startIndex = -1)
		{
			// The collection must be a string[] of commander ids; any other type leaves this null.
			m_Commanders = commanderIds as string[];

			if (m_ScrollItems == null || m_ScrollItems.Length < m_Commanders.Length)
			{
				m_ScrollItems = new CommanderScrollItem[m_Commanders.Length];
			}

			m_ChildSize = new Vector2(350, viewport.rect.height);
			// The leading spacer is content child 0, which is why Sort places entries from sibling
			// index 1.
			CreateSpacer(m_ChildSize, content);

			for (int i = 0; i < m_Commanders.Length; i++)
			{
				string cID = m_Commanders[i];

				CommanderScrollItem item = Instantiate(prefab as CommanderScrollItem, content);
				item.Init(i, cID, viewport);

				// Each lambda captures its own iteration's item, so every button reports the entry
				// it belongs to.
				item.Button.onClick.AddListener(() => { _OnItemClicked(item); });
				item.name = cID;
				m_ScrollItems[i] = item;

				bool isLocked = false;
				
				IAPController ctrl = Singleton<IAPController>.Instance;
				ProductMetadata meta = ctrl.GetProductMetadata("commander_" + cID.ToLower());
				// For id ENG the product key is commander_eng. An entry is locked only if that
				// product exists and is not owned, which replaces the thumbnail-based lock set in
				// the item's Init.
				isLocked = meta != null && !Utils.CheckIapOwned("commander_" + cID.ToLower());

				item.SetLocked(isLocked);
			}

			CreateSpacer(m_ChildSize, content);
			// SetSelectedIndex clears the selection, scrolls to index divided by entry count and
			// selects that entry, raising OnItemClicked.
			SetSelectedIndex(startIndex, instant: true);

			// Unload and OnDestroy both remove this handler again.
			Singleton<IAPController>.Instance.OnPurchaseSucceeded += OnPurchaseSucceeded;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if(Singleton<IAPController>.Instance != null)
			{
				Singleton<IAPController>.Instance.OnPurchaseSucceeded -= OnPurchaseSucceeded;
			}
		}

		public bool IsLoaded()
		{
			return m_Commanders != null && m_Commanders.Length > 0;
		}

		public override void Unload()
		{
			base.Unload();
			m_Commanders = new string[] { };
			for (int i = m_ScrollItems.Length - 1; i >= 0; --i)
			{
				GameObject.Destroy(m_ScrollItems[i].gameObject);
			}
			m_ScrollItems = new CommanderScrollItem[] { };
			for (int i = content.childCount - 1; i >= 0; --i)
			{
				GameObject.Destroy(content.GetChild(i).gameObject);
			}

			if (Singleton<IAPController>.Instance != null)
			{
				Singleton<IAPController>.Instance.OnPurchaseSucceeded -= OnPurchaseSucceeded;
			}
		}

		private void OnPurchaseSucceeded(ProductMetadata product, bool isStartupCheck)
		{
			for(int i=0; i<m_ScrollItems.Length; ++i)
			{
				if(product.product_id == "commander_" + m_ScrollItems[i].GetItemId().ToLower())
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
		/// Shows the check on every entry whose id equals commanderId and hides it on the rest,
		/// without touching the selection.
		/// </summary>
		public void SetEquippedCommander(string commanderId)
		{
			for (int i = 0; i < m_ScrollItems.Length; ++i)
			{
				m_ScrollItems[i].SetEquiped(m_ScrollItems[i].Item.Equals(commanderId));
			}
		}

		/// <summary>
		/// Goes through _OnItemClicked, so asking for the already-current commander does nothing.
		/// </summary>
		public void SetSelectedCommander(string commanderId)
		{
			for(int i = 0; i < m_ScrollItems.Length; ++i)
			{
				if(m_ScrollItems[i].Item.Equals(commanderId))
				{
					_OnItemClicked(m_ScrollItems[i]);
				}
			}
		}

		public override void SetSelectedItem(CommanderScrollItem item)
		{
			for (int i = 0; i < m_Commanders.Length; ++i)
			{
				if (m_Commanders[i].Equals(item.Item))
				{
					_OnItemClicked(item);
				}
			}
		}

		protected override void _OnItemClicked(CommanderScrollItem item, bool forceUpdate = false)
		{
			// don't select the same commander if it's already selected
			if (!forceUpdate && m_CurrentItem != null && m_CurrentItem.Equals(item)) { return; }

			// update the browse vs. selected vars
			m_PrevItem = m_CurrentItem;
			m_CurrentItem = item;

			// update teh item's visual look to reflect selection
			m_CurrentItem.SetSelected(true);

			// The press sound plays only when selection moves between two different entries.
			if (m_PrevItem != null && m_PrevItem != m_CurrentItem)
			{
				AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundButtonGeneralPress);
				m_PrevItem.SetSelected(false);
			}

			// Run the super-classes version of the callbacks last to ensure the prev and current are updated
			base._OnItemClicked(item);
		}

		

		public override void Sort()
		{
			Array.Sort(m_ScrollItems, new CommanderComparer());

			for (int i = 0; i < m_ScrollItems.Length; ++i)
			{
				// The index is offset by one so entries stay after the leading spacer.
				m_ScrollItems[i].transform.SetSiblingIndex(i + 1);
			}
		}

		#endregion
	}

	/// <summary>
	/// Orders locked entries after unlocked ones and, within each group, by position in
	/// DataStore.ListPossibleCommanders.
	/// </summary>
	public class CommanderComparer : IComparer<CommanderScrollItem>
	{
		private string[] commanderOrder;

		public CommanderComparer()
		{
			commanderOrder = DataStore.ListPossibleCommanders();
		}

		private int OffsetOrder(CommanderScrollItem item1, CommanderScrollItem item2)
		{
			int item1Offset = 0;
			int item2Offset = 0;

			for(int i=0; i<commanderOrder.Length; i++)
			{
				if(commanderOrder[i] == item1.Item)
				{
					item1Offset = i;
				}

				if(commanderOrder[i] == item2.Item)
				{
					item2Offset = i;
				}
			}

			// An id missing from the list counts as position 0. With order A, B, C, comparing B to
			// C gives 1 - 2 = -1, so B sorts first.
			return item1Offset - item2Offset;
		}

		public int Compare(CommanderScrollItem x, CommanderScrollItem y)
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
