/*
 * Shop screen with three tabs (deals, commanders and arenas), each backed by a serializable panel
 * that pairs an entry container with a details view. Setup fills every panel with ids from the
 * data store or the available bundles, sets up the featured deal_gamepass entry, selects the deals
 * tab and subscribes to purchase results; OnDestroy removes those subscriptions. A tab press turns
 * off events on all panels, then activates, refreshes and selects within the chosen one.
 */
using UnityEngine;
using Battleship.Data;
using FENLEREN.Analytics;
using FENLEREN.Purchasing;

namespace Battleship.UI.MenuSystem
{
	[System.Serializable]
	public class ArenaShopPanel
	{
		[SerializeField]
		private ArenaShopEntryContainer m_ArenaShopEntryContainer;
		[SerializeField]
		private ArenaShopEntryDetails m_ArenaShopEntryDetails;

		public ArenaShopEntryContainer ArenaShopEntryContainer
		{
			get
			{
				return m_ArenaShopEntryContainer;
			}
		}

		public ArenaShopEntryDetails ArenaShopEntryDetails
		{
			get
			{
				return m_ArenaShopEntryDetails;
			}
		}

		public void Init(string[] ids)
		{
			// Hands the details view's UpdateDetails to the container as its callback, so the
			// container can drive the details view.
			m_ArenaShopEntryContainer.Init(ids, m_ArenaShopEntryDetails.UpdateDetails);
		}

		public void UpdateContent()
		{
			m_ArenaShopEntryContainer.RefreshEntries();
		}

		public void SetEvents(bool active)
		{
			m_ArenaShopEntryContainer.SetEvents(active);
		}
	}

	[System.Serializable]
	public class CommanderShopPanel
	{
		[SerializeField]
		private CommanderShopEntryContainer m_CommanderShopEntryContainer;
		[SerializeField]
		private CommanderShopEntryDetails m_CommanderShopEntryDetails;

		public CommanderShopEntryContainer CommanderShopEntryContainer
		{
			get
			{
				return m_CommanderShopEntryContainer;
			}
		}

		public CommanderShopEntryDetails CommanderShopEntryDetails
		{
			get
			{
				return m_CommanderShopEntryDetails;
			}
		}

		public void Init(string[] ids)
		{
			m_CommanderShopEntryContainer.Init(ids, m_CommanderShopEntryDetails.UpdateDetails);
		}

		public void UpdateContent()
		{
			m_CommanderShopEntryContainer.RefreshEntries();
		}

		public void SetEvents(bool active)
		{
			m_CommanderShopEntryContainer.SetEvents(active);
		}
	}

	[System.Serializable]
	public class BestDealsShopPanel
	{
		[SerializeField]
		private BestDealsShopEntryContainer m_BestDealsShopEntryContainer;
		[SerializeField]
		private BestDealsShopEntryDetails m_BestDealsShopEntryDetails;

		public BestDealsShopEntryContainer BestDealsShopEntryContainer
		{
			get
			{
				return m_BestDealsShopEntryContainer;
			}
		}

		public BestDealsShopEntryDetails BestDealsShopEntryDetails
		{
			get
			{
				return m_BestDealsShopEntryDetails;
			}
		}

		public void Init(string[] ids)
		{
			m_BestDealsShopEntryContainer.Init(ids, m_BestDealsShopEntryDetails.UpdateDetails);
		}

		/// <summary>
		/// Unlike the other panels it has no UpdateContent; the Deals tab refreshes its container
		/// directly.
		/// </summary>
		public void SetEvents(bool active)
		{
			m_BestDealsShopEntryContainer.SetEvents(active);
		}
	}

	public class ShopArgs : Args
	{
		public ShopMenu.ShopTab StartTab = ShopMenu.ShopTab.Default;
	}

	public class ShopMenu : Menu<ShopMenu>
	{
		/// <summary>
		/// Tab identifiers for ShopArgs.StartTab; the tab control uses its own
		/// ShopTabControlEntry.Type.
		/// </summary>
		public enum ShopTab
		{
			Default,
			Deals,
			Arenas,
			Commanders
		}

		[Header("Shop Menu Specific")]
		[SerializeField]
		private BestDealsShopPanel m_BestDealsShopPanel;
		[SerializeField]
		private CommanderShopPanel m_CommanderShopPanel;
		[SerializeField]
		private ArenaShopPanel m_ArenaShopPanel;
		[SerializeField]
		private ShopTabControl m_ShopTabControl;
		[SerializeField]
		private BestDealsShopEntry m_FeaturedDealEntry;

		private ShopArgs m_ShopArgs;

		private ShopTab m_CurrentTab;

		private object[] m_ShopEntries;

		public static void Show(ShopArgs args = null)
		{
			Open(args);
			AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("ShopEnter"));
		}

		protected override void Setup()
		{
			// m_ShopArgs is null when the menu opens without ShopArgs.
			m_ShopArgs = m_BaseArgs as ShopArgs;

			m_BestDealsShopPanel.Init(Utils.ListAvailableBundles());
			m_CommanderShopPanel.Init(DataStore.ListPossibleCommanders());
			m_ArenaShopPanel.Init(DataStore.ListPossibleArenas());

			// Try to initialize the featured
			m_BestDealsShopPanel.BestDealsShopEntryContainer.InitFeatured(m_FeaturedDealEntry, "deal_gamepass");
			
			if (m_ShopTabControl != null)
			{
				// The tab control is optional; without it no tab handler is attached and no tab is
				// preselected.
				m_ShopTabControl.OnTabPressed += OnTabButtonClicked;
				m_ShopTabControl.SelectTab(ShopTabControlEntry.Type.Deals);
			}

			// These subscriptions are matched by the removals in OnDestroy.
			IAPController.Instance.OnPurchaseSucceeded += _OnPurchaseSuccess;
			IAPController.Instance.OnPurchaseFailed += _OnPurchaseFail;
		}

		public static void Hide()
		{
			Close();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (m_ShopTabControl != null)
			{
				m_ShopTabControl.OnTabPressed -= OnTabButtonClicked;
			}

			IAPController.Instance.OnPurchaseSucceeded -= _OnPurchaseSuccess;
			IAPController.Instance.OnPurchaseFailed -= _OnPurchaseFail;
		}

		public void OnTabButtonClicked(ShopTabControlEntry tabEntry)
		{
			// Disable all entries
			m_BestDealsShopPanel.SetEvents(false);
			m_ArenaShopPanel.SetEvents(false);
			m_CommanderShopPanel.SetEvents(false);

			// All three panels are switched off first so only the selected tab's container reacts;
			// a tab type not listed here leaves all of them off.
			switch (tabEntry.TabType)
			{
				case ShopTabControlEntry.Type.Deals:
					m_BestDealsShopPanel.SetEvents(true); 
					m_BestDealsShopPanel.BestDealsShopEntryContainer.RefreshEntries();
					// The deals view returns to its Packs sub-tab and highlights the featured
					// entry each time the tab is opened.
					m_BestDealsShopPanel.BestDealsShopEntryContainer.ResetTab(DealsTabControlEntry.Type.Packs);
					m_BestDealsShopPanel.BestDealsShopEntryContainer.SelectFeatured();
					break;

				case ShopTabControlEntry.Type.Commanders:
					m_CommanderShopPanel.SetEvents(true);
					m_CommanderShopPanel.CommanderShopEntryContainer.RefreshEntries();
					// The first entry, at index 0, is selected on every visit to the tab.
					m_CommanderShopPanel.CommanderShopEntryContainer.SelectEntry(0);
					break;

				case ShopTabControlEntry.Type.Arenas:
					m_ArenaShopPanel.SetEvents(true);
					m_ArenaShopPanel.ArenaShopEntryContainer.RefreshEntries();
					m_ArenaShopPanel.ArenaShopEntryContainer.SelectEntry(0);
					break;
			}
		}

		private void _OnPurchaseSuccess(ProductMetadata pm, bool startupCheck)
		{
			// Only the featured deal_gamepass purchase refreshes this menu; startupCheck is not
			// read.
			if (pm.product_id == "deal_gamepass")
			{
				// Update the featured entry
				m_FeaturedDealEntry.Refresh();
                m_BestDealsShopPanel.BestDealsShopEntryContainer.RefreshEntries();
			}
		}

		private void _OnPurchaseFail(ProductMetadata pm, string reason)
		{
			if (pm.product_id == "deal_gamepass")
			{
			}
		}
	}
}
