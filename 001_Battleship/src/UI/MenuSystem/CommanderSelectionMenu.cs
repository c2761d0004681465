/*
 * Drives the commander picker. Setup forces the Commanders game mode, loads the commander list
 * once, and points the scroll view at the equipped commander. m_CurrentSelectedCommander holds the
 * pending choice: the lock and change buttons set it, cancel restores the scroll view to it, and
 * _SaveInfo writes it to the user and nulls it on Hide or OnDisable. Purchase callbacks are
 * subscribed in OnEnable and removed in OnDisable. They only react to the product "commander_"
 * plus the lowercased id of the current scroll item.
 */
using Battleship.Data;
using FENLEREN.Analytics;
using FENLEREN.Purchasing;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class CommanderSelectionMenu : Menu<CommanderSelectionMenu>
	{
		MenuArgs m_MenuArgs;

		[SerializeField] CommanderDetails m_CommanderDetails = null;
		[SerializeField] CommanderScrollView m_CommanderScrollView = null;
		[SerializeField] CommanderScrollItem m_CommanderScrollItemPrefab = null;

		[SerializeField] Button m_BackButton;
		[SerializeField] Button m_CommanderChangeButton;
		[SerializeField] Button m_CancelChangeButton;
		[SerializeField] Button m_CommanderLockButton;
		[SerializeField] Button m_PurchaseCommanderButton;
		[SerializeField] GameObject m_Background = null;

		string[] m_Commanders;
		/// <summary>
		/// Set to the equipped commander's index only on the first setup, and used as the starting
		/// scroll position when the view is built.
		/// </summary>
		int m_DefaultIndex;
		/// <summary>
		/// The pending commander; it is null after _SaveInfo, which makes later saves do nothing.
		/// </summary>
		string m_CurrentSelectedCommander;

		bool m_SelectingCommander;

		public static void Show(MenuArgs args)
		{	
			Open(args);
			AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("CommanderSelectionEnter"));
		}

		void OnEnable()
		{
			// The matching removal in OnDisable keeps repeated enables from stacking handlers.
			IAPController.Instance.OnPurchaseSucceeded += _OnPurchaseSuccess;
			IAPController.Instance.OnPurchaseFailed += _OnPurchaseFailed;
		}

		protected override void Setup()
		{
			m_MenuArgs = m_BaseArgs as MenuArgs;
			// This overwrites the caller's mode in the shared MenuArgs.
			m_MenuArgs.SelectedGameMode = EGameMode.Commanders;
			m_SelectingCommander = false;

			m_DefaultIndex = 0;
			string equippedCommanderID = AppController.Instance.User.equipedCommanderId;
	
			if (m_Commanders == null)
			{
				m_Commanders = DataStore.ListPossibleCommanders();
				// The last match wins, and no match leaves index 0.
				for (int i = 0; i < m_Commanders.Length; i++)
				{
					if (equippedCommanderID == m_Commanders[i])
					{
						m_DefaultIndex = i;
					}
				}
				// This runs only while m_Commanders is still null, so the click handler is added
				// once.
				m_CommanderScrollView.OnItemClicked += _OnCommanderClicked;
				m_CurrentSelectedCommander = m_Commanders[m_DefaultIndex];
			}
			else
			{
				// On reopen the start is the currently equipped commander.
				m_CurrentSelectedCommander = m_Commanders[GetCommanderIndex(equippedCommanderID)];
			}

			// The view is rebuilt only after an Unload or before its first load.
			if (!m_CommanderScrollView.IsLoaded())
			{
				m_CommanderScrollView.Init(m_CommanderScrollItemPrefab, m_Commanders, m_DefaultIndex);
			}
			m_CommanderScrollView.SetEquippedCommander(m_CurrentSelectedCommander);

            m_CommanderScrollView.Sort();
			_UpdateState();
		}

		void _OnCommanderClicked(CommanderScrollItem obj)
		{
			m_CommanderDetails.ShowDetails(obj.Item, m_MenuArgs.SelectedGameMode, true, obj.Locked);

			// Change is offered only for an unlocked commander other than the pending one.
			m_CommanderChangeButton.gameObject.SetActive(m_CurrentSelectedCommander != obj.Item && !obj.Locked);
			m_PurchaseCommanderButton.gameObject.SetActive(obj.Locked);
			_UpdateState();
		}

		int GetCommanderIndex(string name)
		{
			for (int i = 0; i < m_Commanders.Length; i++)
			{
				if (m_Commanders[i] == name)
					return i;
			}

			// An unknown or null id maps to the first commander.
			return 0;
		}

        public override void Unload()
        {
            base.Unload();

            m_CommanderScrollView.Unload();
        }

		public static void Hide()
		{
			// The save happens before Close. The OnDisable that follows calls _SaveInfo again, but
			// the field is null by then, so nothing more is written.
			Instance._SaveInfo();
			Close();
		}

		public override void OnBackPressed()
		{
			// Saves before MainMenu is enabled again, so its OnEnable shows the equipped commander.
			Hide();
		}

		void OnDisable()
		{
			_SaveInfo();

			IAPController.Instance.OnPurchaseSucceeded -= _OnPurchaseSuccess;
			IAPController.Instance.OnPurchaseFailed -= _OnPurchaseFailed;
		}

		void _SaveInfo()
		{
			// Nothing is written when there is no pending commander or no AppController instance.
			if (m_CurrentSelectedCommander != null && AppController.Instance != null)
			{
				AppController.Instance.User.SetEquipedCommander(m_CurrentSelectedCommander);
				m_CurrentSelectedCommander = null;
			}
		}

		void _UpdateState()
		{
			m_BackButton.gameObject.SetActive(true);
			m_CancelChangeButton.gameObject.SetActive(false);
			// This is the same Change rule as in _OnCommanderClicked, applied to the scroll view's
			// current item.
			m_CommanderChangeButton.gameObject.SetActive(m_CurrentSelectedCommander != m_CommanderScrollView.CurrentScrollItem.Item && !m_CommanderScrollView.CurrentScrollItem.Locked);
			m_CommanderScrollView.gameObject.SetActive(true);
			// The lock button's container is shown while the button itself stays hidden; it is
			// interactable only for an unlocked item.
			m_CommanderLockButton.transform.parent.gameObject.SetActive(true);
			m_CommanderLockButton.gameObject.SetActive(false);
			m_CommanderLockButton.interactable = !m_CommanderScrollView.CurrentScrollItem.Locked;
		}

		void _OnPurchaseFailed(ProductMetadata pm, string reason)
		{
			var productSKU = $"commander_{m_CommanderScrollView.CurrentScrollItem.Item.ToLower()}";
			// Events for other products are ignored, so the button stays disabled while another
			// purchase is pending.
			if (pm.product_id == productSKU)
			{
				m_PurchaseCommanderButton.interactable = true;
			}
		}
		void _OnPurchaseSuccess(ProductMetadata pm, bool startupCheck)
		{
			var productSKU = $"commander_{m_CommanderScrollView.CurrentScrollItem.Item.ToLower()}";
			if (pm.product_id == productSKU)
			{
				m_PurchaseCommanderButton.interactable = true;
				// Rerunning the click handler refreshes the details and buttons for the current
				// item after the purchase.
				_OnCommanderClicked(m_CommanderScrollView.CurrentScrollItem);
			}
		}

		public void OnPurchaseButtonPressed()
		{
			// The button stays disabled until a matching success or failure callback turns it back
			// on.
			m_PurchaseCommanderButton.interactable = false;
			IAPController.Instance.Purchase($"commander_{m_CommanderScrollView.CurrentScrollItem.Item.ToLower()}");
		}

		public void OnCancelChangeButtonPressed()
		{
			m_SelectingCommander = false;
			// The scroll selection goes back to the pending commander, which is left unchanged.
			m_CommanderScrollView.SetSelectedCommander(m_CurrentSelectedCommander);
			_UpdateState();
		}

		public void OnChangeButtonPressed()
		{
			OnLockCommanderClicked();
		}

		public void OnLockCommanderClicked()
		{
			m_SelectingCommander = false;
			// The current item becomes the pending commander and is saved on Hide or OnDisable.
			m_CurrentSelectedCommander = m_CommanderScrollView.CurrentScrollItem.Item;
			m_CommanderScrollView.SetEquippedCommander(m_CurrentSelectedCommander);
			_UpdateState();
		}
	}
}
