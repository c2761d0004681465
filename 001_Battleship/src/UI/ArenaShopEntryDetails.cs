/*
 * Fills the arena detail panel for the entry passed to UpdateDetails: translated name, description
 * text, background, a classic and an arena-specific grid thumbnail, and the purchase button's
 * text, colour, scale and interactivity from the entry's owned state. The entry is kept so
 * OnPuchaseButtonPressed can buy the product "arena_" plus its lower-cased id. UpdateDetails must
 * run before the button is pressed, since m_Entry starts unset.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;



using FENLEREN.Purchasing;
using Battleship.UI.Elements;
using Battleship.Data.Descriptor;
using Battleship.Data;

namespace Battleship.UI
{
	public class ArenaShopEntryDetails : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI m_ArenaNameLabel = null;

		[SerializeField]
		private TextMeshProUGUI m_ArenaDescription = null;

		[SerializeField]
		private Image m_ArenaBg = null;

		[SerializeField]
		private GridPreview m_ClassicArenaPlaceholder = null;
		[SerializeField]
		private GridPreview m_EnhancedArenaPlaceholder = null;

		[SerializeField]
		private Button m_PurchaseButton = null;


		/// <summary>
		/// Set by UpdateDetails and read by OnPuchaseButtonPressed.
		/// </summary>
		private ArenaShopEntry m_Entry;

		public void UpdateDetails(ArenaShopEntry entry)
		{
			m_Entry = entry;

			m_ArenaNameLabel.text = Utils.GetTranslation(string.Format("General/Arena/{0}", entry.ArenaId));
			m_ArenaDescription.text = "Arena";
			// Background uses the plain arena id as sprite name, unlike the list thumbnail's
			// "BgThumb" prefix.
			m_ArenaBg.sprite = ResourceManager.LoadArenaTexture(entry.ArenaId);

            ArenaDesc defaultArena = DataStore.LoadArenaDesc("Classic");
            ArenaDesc arenaDesc = DataStore.LoadArenaDesc(entry.ArenaId);

            m_ClassicArenaPlaceholder.transform.GetComponent<Image>().sprite = ResourceManager.LoadShopTexture("ThumbGridClassic");
            // Second thumbnail is named from the loaded descriptor's id, "ThumbGrid" plus
            // arenaDesc.id.
            m_EnhancedArenaPlaceholder.transform.GetComponent<Image>().sprite = ResourceManager.LoadShopTexture(string.Format("ThumbGrid{0}", arenaDesc.id));

            ProductMetadata arenaMetadata = FENLEREN.Singleton<IAPController>.Instance.GetProductMetadata(string.Format("arena_{0}", entry.ArenaId.ToLower()));

            // The price text is taken as the first child of the purchase button.
            TextMeshProUGUI priceString = m_PurchaseButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            // Owned arenas show a translated owned label in green at 1.2 scale; others show the
            // store's localized price in white at normal scale.
            priceString.text = entry.IsOwned ? Utils.GetTranslation("Shop/Button/Owned") : FENLEREN.Singleton<IAPController>.Instance.GetLocalizedPriceString(arenaMetadata);
            priceString.color = entry.IsOwned ? new Color32(134, 239, 84, 255) : new Color32(255, 255, 255, 255);
            priceString.transform.localScale = entry.IsOwned ? Vector3.one * 1.2f : Vector3.one;

            // Disabling the button when owned means OnPuchaseButtonPressed is reached only for
            // arenas not yet owned.
            m_PurchaseButton.interactable = !entry.IsOwned;
        }

        public void OnPuchaseButtonPressed()
        {
            FENLEREN.Singleton<IAPController>.Instance.Purchase(string.Format("arena_{0}", m_Entry.ArenaId.ToLower()));
        }
	}
}
