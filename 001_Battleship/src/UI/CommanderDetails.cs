/*
 * Fills a commander panel. ShowDetails records the commander, game mode and flags, loads the
 * matching fleet descriptor, and then refreshes the panel in order: name, ability, statistics and
 * artwork first, then the fleet preview, then the button states. Optional labels and buttons are
 * checked for null, so the same component can back screens that lack some of them. Commander
 * portraits are cached by key across calls until Cleanup empties the cache. CommanderSelected
 * later moves the panel out of its changing state.
 */
using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.UI.Elements;
using FENLEREN;
using FENLEREN.Purchasing;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FENLEREN.Debugging;

namespace Battleship.UI {
    public class CommanderDetails : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI m_CommanderNameLabel;
        [SerializeField]
        private TextMeshProUGUI m_SpecialAbilityLabel;
        [SerializeField]
        private TextMeshProUGUI m_SpecialAbilityDescriptionLabel;
        [SerializeField]
        private TextMeshProUGUI m_GamesPlayedLabel;
        [SerializeField]
        private TextMeshProUGUI m_GamesWonLabel;
        [SerializeField]
        private Image m_SpecialAbilityIcon;
        [SerializeField]
        private Image m_FleetBackgroundShips;
        [SerializeField]
        private Image m_CommanderPreview;
        [SerializeField]
        private Transform m_FleetPreviewContainer;

        //buttons
        [SerializeField]
        private Button m_ChangeCommanderButton;
        [SerializeField]
        private Button m_PurchaseCommanderButton;
        //fleet preview
        [SerializeField]
        private FleetPreview m_FleetPreview;
        private Data.Descriptor.ShipDesc[] m_FleetShips;

        /// <summary>
        /// State from the latest ShowDetails call, read by the private update methods and by
        /// CommanderSelected.
        /// </summary>
        private string m_CurrentCommander;
        private bool m_CurrentFleetLocked;
        private bool m_IsLocalPlayer;
        private EGameMode m_GameMode;
        private Data.Descriptor.FleetDesc m_FleetDesc;
        private Material m_GrayscaleMat;

        /// <summary>
        /// Portrait sprites keyed by commander id plus "_BASE". A key that loaded as null stays
        /// cached and falls through to the fallback portrait on every later call.
        /// </summary>
        private Dictionary<string, Sprite> m_CachedPreviews = new Dictionary<string, Sprite>();

        public void ShowDetails(string commanderId, EGameMode gameMode, bool isLocalPlayer = false, bool locked = false) {
            m_CurrentCommander = commanderId;
            m_GameMode = gameMode;
            m_CurrentFleetLocked = locked;
            m_IsLocalPlayer = isLocalPlayer;

            // Classic mode uses a separate fleet descriptor whose id has "_CLA" appended, so
            // commander "X" loads "X_CLA". Names, statistics and textures still use the plain id.
            var id = m_CurrentCommander;
            if(m_GameMode == EGameMode.Classic) {
                id = id + "_CLA";
            }

            m_FleetDesc = DataStore.LoadFleetDesc(id);
            // The ability icon and label are hidden in Classic mode, though _UpdateDetails still
            // writes to them.
            m_SpecialAbilityIcon.gameObject.SetActive(m_GameMode != EGameMode.Classic);
            m_SpecialAbilityLabel.gameObject.SetActive(m_GameMode != EGameMode.Classic);

            // With a null commander id only the descriptor and flags change; labels, preview and
            // buttons keep what they showed before.
            if(m_CurrentCommander != null) {
                _UpdateDetails();
                _UpdateFleetPreview();
                _UpdateChanging(true);
            }
        }

        /// <summary>
        /// Leaves the changing state: the change button becomes visible and the purchase button is
        /// refreshed from the stored locked flag.
        /// </summary>
        public void CommanderSelected() {
            _UpdateChanging(false);
        }

        private void _UpdateFleetPreview() {
            m_FleetPreview.Init(m_FleetDesc);
        }

        private void _UpdateDetails() {
            m_CommanderNameLabel.text = Utils.GetTranslation("General/Commander/" + m_CurrentCommander.ToUpper());
            var ability = Utils.GetSpecialAbilityFromFleetDescriptor(m_FleetDesc);
            if(ability != null) {
                m_SpecialAbilityLabel.text = Utils.GetTranslation("General/Ability/" + string.Format("{0}", ability.name));

                //check to update in case this is the commander selection screen
                if(m_SpecialAbilityDescriptionLabel != null) {
                    m_SpecialAbilityDescriptionLabel.text = Utils.GetSpecialAbilityDescription(ability, "CommanderSelection");
                }

                // The icon name joins "Icon", the side ("Player" or "Opponent") and the ability
                // id.
                m_SpecialAbilityIcon.sprite = ResourceManager.LoadAbilityTexture("Icon" + (m_IsLocalPlayer ? "Player" : "Opponent") + ability.id);
            } else {
                // Without an ability, the ability label, description and icon keep their previous
                // values.
                M.LogWarningF("UI.CommanderDetails", "Error loading special ability details for fleet {0}", m_FleetDesc.id);
            }

            if(m_GamesPlayedLabel != null) {
                // GetTotal is queried with the plain commander id, and a result of -1 is shown as
                // 0. The games-won label below follows the same rule.
                int totalStats = AppController.Instance.User.stats.GetTotal(m_CurrentCommander, UserStats.EUserStat.GamesPlayed);
                if(totalStats == -1) {
                    totalStats = 0;
                }
                m_GamesPlayedLabel.text = totalStats.ToString();
            }

            if(m_GamesWonLabel != null) {
                int totalStats = AppController.Instance.User.stats.GetTotal(m_CurrentCommander, UserStats.EUserStat.GamesWon);
                if(totalStats == -1) {
                    totalStats = 0;
                }
                m_GamesWonLabel.text = totalStats.ToString();
            }
            m_FleetShips = m_FleetDesc.ships;
            m_FleetBackgroundShips.sprite = ResourceManager.LoadCommanderTexture(m_CurrentCommander + "_BACKGROUND");

            Sprite s = null;
            var key = m_CurrentCommander + "_BASE";

            // On a cache miss the texture is loaded and stored. An exception is logged and s keeps
            // whatever it held; a null s falls back to the "ENG_AVATAR" texture.
            try {
                var hasKey = m_CachedPreviews.TryGetValue(key, out s);
                if(!hasKey) {
                    s = ResourceManager.LoadCommanderTexture(key);
                    m_CachedPreviews.Add(key, s);
                }
            } catch(Exception e) {
                M.LogErrorF("UI.CommanderDetails", "Error while checking cached resources: {0}", e.Message);

            }
            m_CommanderPreview.sprite = s != null ? s : ResourceManager.LoadCommanderTexture("ENG_AVATAR");
        }

        private void _UpdateChanging(bool isChanging) {
            if(m_PurchaseCommanderButton != null) {
                // The purchase button is shown only for a locked commander. Its first child's text
                // then shows the store price of product "commander_" plus the lower-cased id.
                m_PurchaseCommanderButton.gameObject.SetActive(m_CurrentFleetLocked);
                if(m_CurrentFleetLocked) {
                    TextMeshProUGUI buttonLabel = m_PurchaseCommanderButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
                    ProductMetadata productMeta = IAPController.Instance.GetProductMetadata("commander_" + m_CurrentCommander.ToLower());

                    buttonLabel.text = IAPController.Instance.GetLocalizedPriceString(productMeta);
                }
            }

            //only show if not changing
            if(m_ChangeCommanderButton != null) {
                m_ChangeCommanderButton.gameObject.SetActive(!isChanging);
            }
        }

        /// <summary>
        /// Empties the portrait cache, so the next ShowDetails loads portraits again.
        /// </summary>
        public void Cleanup() {
            m_CachedPreviews.Clear();
        }
    }
}
