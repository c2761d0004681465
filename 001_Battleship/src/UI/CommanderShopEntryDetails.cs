/*
 * Fills the commander detail panel for the selected entry. The name and the base and background
 * textures come from the upper-case commander id. The fleet descriptor loaded for that id drives
 * both the fleet preview and the special ability's icon, name and description. The purchase button
 * then shows the owned text or the localized price of the "commander_" product. The entry kept
 * here is the one bought when the purchase button is pressed.
 */
using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.UI.Elements;
using FENLEREN.Purchasing;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public class CommanderShopEntryDetails : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_CommanderName;
        [SerializeField] private TextMeshProUGUI m_AbilityName;
        [SerializeField] private TextMeshProUGUI m_AbilityDescription;
        [SerializeField] private Image m_CommanderAvatar;
        [SerializeField] private Image m_AbilityIcon;
        [SerializeField] private Image m_CommanderFleetBg;
        [SerializeField] private Transform m_FleetContainer;
        [SerializeField] private FleetPreview m_FleetPreview;
        [SerializeField] private Button m_PurchaseButton;

        private CommanderShopEntry m_Entry;

        public void UpdateDetails(CommanderShopEntry entry)
        {
            m_Entry = entry;
            m_CommanderName.text = Utils.GetTranslation(string.Format("General/Commander/{0}", m_Entry.CommanderId.ToUpper()));
            m_CommanderAvatar.sprite = ResourceManager.LoadCommanderTexture(string.Format("{0}_BASE", entry.CommanderId.ToUpper()));
            m_CommanderFleetBg.sprite = ResourceManager.LoadCommanderTexture(string.Format("{0}_BACKGROUND", entry.CommanderId.ToUpper()));
            FleetDesc fleetDesc = DataStore.LoadFleetDesc(entry.CommanderId);
            // The ability is derived from the fleet descriptor, so the preview and the ability
            // fields both come from the fleet loaded for this commander id.
            AbilityDesc abilityDesc = Utils.GetSpecialAbilityFromFleetDescriptor(fleetDesc);
            m_FleetPreview.Init(fleetDesc);
            // The icon name is "IconPlayer" followed by the ability id.
            m_AbilityIcon.sprite = ResourceManager.LoadAbilityTexture(string.Format("IconPlayer{0}", abilityDesc.id));
            m_AbilityName.text = Utils.GetTranslation(string.Format("General/Ability/{0}", abilityDesc.name));
            m_AbilityDescription.text = Utils.GetSpecialAbilityDescription(abilityDesc, "CommanderSelection");

            ProductMetadata meta = IAPController.Instance.GetProductMetadata(string.Format("commander_{0}", entry.CommanderId.ToLower()));
            TextMeshProUGUI buttonText = m_PurchaseButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            // Owned commanders show the owned text in green at 1.2 scale with the button disabled;
            // others show the store price in white.
            buttonText.text = entry.IsOwned ? Utils.GetTranslation("Shop/Button/Owned") : IAPController.Instance.GetLocalizedPriceString(meta);
            buttonText.color = entry.IsOwned ? new Color32(134, 239, 84, 255) : new Color32(255, 255, 255, 255);
            buttonText.transform.localScale = entry.IsOwned ? Vector3.one * 1.2f : Vector3.one;
            m_PurchaseButton.interactable = !entry.IsOwned;
        }

        public void OnPuchaseButtonPressed()
        {
            // Buys "commander_" plus the lower-case id, the same product id used for the ownership
            // check.
            IAPController.Instance.Purchase(string.Format("commander_{0}", m_Entry.CommanderId.ToLower()));
        }
    }
}
