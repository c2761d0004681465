/*
 * Drives the arena picker shown before a match. Setup loads the arena list and wires the scroll
 * view, grid-type items and click handler only the first time, then resets the selection to index
 * 0 on every open. It also picks the grid type from the game mode and shows the mobile elements
 * instead of the Steam ones. Clicking an arena refreshes the labels, background, price and grid
 * options. Confirming stores the arena id, with "Classic" appended for the classic grid, into the
 * shared MenuArgs and opens HeadToHeadMenu.
 */
using System.Collections.Generic;
using Battleship.Data;
using FENLEREN.Analytics;
using FENLEREN.Debugging;
using FENLEREN.Purchasing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class ArenaSelectionMenu : Menu<ArenaSelectionMenu>
	{
		/// <summary>
		/// Taken from m_BaseArgs in Setup; read by the click handlers and handed on to
		/// HeadToHeadMenu.
		/// </summary>
		MenuArgs m_MenuArgs;

		[Header("Arena Selection Specific")]
		[SerializeField] TextMeshProUGUI m_ArenaNameLabel = null;
		[SerializeField] TextMeshProUGUI m_ArenaDescriptionLabel = null;
		[SerializeField] ArenaScrollItem m_ArenaScrollItemPrefab = null;
		[SerializeField] ArenaScrollView m_ArenaScrollView = null;
		[SerializeField] Button m_PurchaseButton = null;
		[SerializeField] Button m_SelectArenaButton = null;
		[SerializeField] GameObject[] m_MobileElements = null;
		[SerializeField] GameObject[] m_SteamElements = null;

		[SerializeField] GridSelectionItem m_ClassicGridType = null;
		[SerializeField] GridSelectionItem m_CommandersGridType = null;
		/// <summary>
		/// Holds "classic" or "enhanced"; OnArenaSelectedClicked uses it to decide the id suffix.
		/// </summary>
		string m_SelectedGridType;

		string[] m_Arenas;
		Vector2 m_ChildSize = Vector2.zero;

		/// <summary>
		/// Read by _LoadArenaBackground and emptied on every OnDisable.
		/// </summary>
		Dictionary<string, Sprite> m_CachedArenas = new Dictionary<string, Sprite>();

		public static void Show(MenuArgs args = null)
		{
			Open(args);
		}

		public static void Hide()
		{
			Close();
		}

		protected override void Setup()
		{
			m_MenuArgs = m_BaseArgs as MenuArgs;

			int index = 0;

			// m_Arenas stays set across reopens, so the event subscription and grid Init run once
			// and handlers never stack.
			if (m_Arenas == null)
			{
				m_Arenas = DataStore.ListPossibleArenas();

                m_ArenaScrollView.OnItemClicked += _UpdateArenaDetails;

				m_ClassicGridType.Init("classic", _OnGridTypeSelected);
				m_CommandersGridType.Init("enhanced", _OnGridTypeSelected);

				// The scroll view may have been unloaded through Unload, so it is rebuilt when
				// needed; otherwise only the selection goes back to index 0.
				if (!m_ArenaScrollView.IsLoaded())
					m_ArenaScrollView.Init(m_ArenaScrollItemPrefab, m_Arenas, index);
			}
			else if (!m_ArenaScrollView.IsLoaded())
				m_ArenaScrollView.Init(m_ArenaScrollItemPrefab, m_Arenas, index);
			else
				m_ArenaScrollView.SetSelectedIndex(index);

            // The grid type is reset from the mode on every setup, so a previous manual choice is
            // not kept: Classic gives "classic" and any other mode gives "enhanced".
            _OnGridTypeSelected(m_MenuArgs.SelectedGameMode == EGameMode.Classic ? "classic" : "enhanced");
			m_ArenaScrollView.Sort();

			// Steam elements are always hidden and mobile elements are always shown.
			for (int i = 0; i < m_SteamElements.Length; i++)
			{
				m_SteamElements[i].gameObject.SetActive(false);
			}
			for (int i = 0; i < m_MobileElements.Length; i++)
			{
				m_MobileElements[i].gameObject.SetActive(true);
			}
		}

		public override void Reopen()
		{
			base.Reopen();
			// Running Setup again makes a reopened menu start from the same state as a first open.
			Setup();
		}

        public override void Unload()
        {
            base.Unload();

            m_ArenaScrollView.Unload();
        }

		void _OnGridTypeSelected(string type)
		{
			m_SelectedGridType = type;

			// A known type selects exactly one item; any other string deselects both.
			m_ClassicGridType.SetSelected(type.Equals("classic"));
			m_CommandersGridType.SetSelected(type.Equals("enhanced"));
		}

		void _UpdateArenaDetails(ArenaScrollItem item = null)
		{
			string arenaName = item.GetItemId();

			m_ArenaNameLabel.text = Utils.GetTranslation("General/Arena/" + arenaName);
			GameController.Instance.SetArenaBackground(arenaName, true);

			// A locked arena shows the purchase button with its localized price and disables
			// selection. The price comes from the scroll view's current item, not from the item
			// argument.
			m_PurchaseButton.gameObject.SetActive(item.Locked);
			if (item.Locked)
			{
				var prodMetadata = IAPController.Instance.GetProductMetadata("arena_" + m_ArenaScrollView.CurrentScrollItem.Item.ToLower());
				m_PurchaseButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = IAPController.Instance.GetLocalizedPriceString(prodMetadata);
			}
			m_SelectArenaButton.interactable = !item.Locked;

			// Classic mode shows only the classic option. Commanders mode shows both, and the
			// classic one gets the id plus "Classic" (for example "Reef" becomes "ReefClassic").
			// Other modes leave both options as they were.
			if (m_MenuArgs.SelectedGameMode == EGameMode.Classic)
			{
				m_ClassicGridType.SetDisabled(item.Locked);
				m_ClassicGridType.UpdateArenaDetails(item.Item);

				m_CommandersGridType.gameObject.SetActive(false);
			}
			else if(m_MenuArgs.SelectedGameMode == EGameMode.Commanders)
			{ 
				m_CommandersGridType.gameObject.SetActive(true);
				m_CommandersGridType.UpdateArenaDetails(item.Item);

                m_ClassicGridType.SetDisabled(item.Locked);
                m_ClassicGridType.UpdateArenaDetails(item.Item + "Classic");

                m_CommandersGridType.SetDisabled(item.Locked);
            }
        }

		Sprite _LoadArenaBackground(string name)
		{
			Sprite sprite = null;
			
			// A cached sprite is returned without loading; a miss loads through ResourceManager
			// and does not add the result to the cache.
			if (m_CachedArenas.ContainsKey(name))
			{
				try
				{
					m_CachedArenas.TryGetValue(name, out sprite);

				}
				catch (System.Exception)
				{
					M.LogErrorF("UI.UIPlayerFeedback", "Error fetching cached element {0}. Reloading from resources.", name);
				}
			}
			else
				sprite = ResourceManager.LoadArenaTexture(name);

			return sprite;
		}

		public void OnPurchaseButtonClicked()
		{
			M.LogF("UI.ArenaSelectionMenu", "Clicked purchase button for arena {0}", m_ArenaScrollView.CurrentScrollItem.Item);
			// The product id is built the same way as the price lookup in _UpdateArenaDetails,
			// "arena_" plus the lowercased id.
			IAPController.Instance.Purchase("arena_" + m_ArenaScrollView.CurrentScrollItem.Item.ToLower());
		}

		public void OnArenaSelectedClicked()
		{
			var arenaId = m_ArenaScrollView.CurrentScrollItem.Item;
			// For example, "Reef" with "classic" selected becomes "ReefClassic", while "enhanced"
			// keeps "Reef".
			if (m_SelectedGridType == "classic")
			{
				arenaId += "Classic";
			}

			m_MenuArgs.SelectedArenaId = arenaId;

			HeadToHeadMenu.Show(m_MenuArgs);
        }

        /// <summary>
        /// An unknown name falls back to index 0, the first arena.
        /// </summary>
        int GetArenaIndex(string name)
		{
			for (int i = 0; i < m_Arenas.Length; i++)
			{
				if (m_Arenas[i] == name)
					return i;
			}

			return 0;
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			// Clicking arenas swaps the background, so the main menu one is restored when leaving.
			GameController.Instance.SetMainMenuBackground(false);
		}

		void OnDisable()
		{
			_CleanUp();
		}

		void _CleanUp()
		{
			m_CachedArenas.Clear();
		}
	}
}
