/*
 * Fills the detail panel for a selected deal. Title and description come from translation keys
 * built on the entry id. One of three sub-panels is then shown and filled according to the entry's
 * type, and the purchase button shows either the owned text or the store price. Bundle and pack
 * panels read the deal's item ids and split each on underscores to build commander, arena and grid
 * thumbnail texture names. UpdateDetails must run first, because the entry it stores is the one
 * bought when the purchase button is pressed.
 */
using Battleship.UI.Elements;
using FENLEREN.Purchasing;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    /// <summary>
    /// Pairs a commander avatar with an arena background image, both set in the inspector. Bundles
    /// use one of these and packs use an array.
    /// </summary>
    [Serializable]
    public class BundleInfo
    {
        [SerializeField] private Image m_CommanderAvatar;
        [SerializeField] private Image m_ArenaBg;

        public Image CommanderAvatar
        {
            get { return m_CommanderAvatar; }
        }
        public Image ArenaBg
        {
            get { return m_ArenaBg; }
        }
    }

    [Serializable]
    public class FeaturedDetails
    {
        [SerializeField] private Transform m_Container;
        [SerializeField] private Image m_FeaturedImage;
        [SerializeField] private TextMeshProUGUI m_DiscountLabel;

        public Transform Container
        {
            get { return m_Container; }
        }

        /// <summary>
        /// The discount badge follows ownership on every call. The text and image are set only
        /// while the image has no sprite, so the first entry shown fills them and later entries
        /// keep that picture.
        /// </summary>
        public void UpdateDetails(BestDealsShopEntry entry)
        {
            m_DiscountLabel.transform.parent.gameObject.SetActive(!entry.IsOwned);

            if (m_FeaturedImage.sprite == null)
            {
                m_DiscountLabel.text = "40%";

                // The texture name is the id plus "_detail", so "deal_x" loads "deal_x_detail".
                m_FeaturedImage.sprite = ResourceManager.LoadShopTexture(string.Format("{0}_detail", entry.Id));
            }
        }

        public void Show(bool state)
        {
            m_Container.gameObject.SetActive(state);
        }
    }

    [Serializable]
    public class BundleDetails
    {
        [SerializeField] private Transform m_Container;
        [SerializeField] private BundleInfo m_BundleInfo;
        [SerializeField] private TextMeshProUGUI m_DiscountLabel;
        [SerializeField] private GridPreview[] m_GridPreviews;

        public Transform Container
        {
            get { return m_Container; }
        }

        public void UpdateDetails(BestDealsShopEntry entry)
        {
            m_DiscountLabel.transform.parent.gameObject.SetActive(!entry.IsOwned);

            // Needs at least two items, each containing an underscore: the first names the
            // commander and the second the arena.
            string[] items = Utils.GetBundleItems(entry.Id);

            if (items != null)
            {
                m_DiscountLabel.text = "20%";

                // Takes the second underscore-separated part and uppercases it, so an item
                // "commander_ab" loads "AB_BASE".
                m_BundleInfo.CommanderAvatar.sprite = ResourceManager.LoadCommanderTexture(string.Format("{0}_BASE", items[0].Split(new char[] { '_' })[1].ToUpper()));

                // With "arena_x", arenaId is "x", which also names the grid thumbnail "ThumbGridx"
                // below.
                string arenaId = items[1].Split(new char[] { '_' })[1];
                m_BundleInfo.ArenaBg.sprite = ResourceManager.LoadArenaTexture(arenaId);

                // Grid 1 is Classic and Grid 0 is for the arena bundle skin
                m_GridPreviews[1].transform.GetComponent<Image>().sprite = ResourceManager.LoadShopTexture("ThumbGridClassic");
                m_GridPreviews[0].transform.GetComponent<Image>().sprite = ResourceManager.LoadShopTexture(string.Format("ThumbGrid{0}", arenaId));
            }
        }

        public void Show(bool state)
        {
            m_Container.gameObject.SetActive(state);
        }
    }

    [Serializable]
    public class PackDetails
    {
        [SerializeField] private Transform m_Container;
        [SerializeField] private BundleInfo[] m_BundleInfo;
        [SerializeField] private TextMeshProUGUI m_DiscountLabel;
        [SerializeField] private GridPreview[] m_GridPreviews;
        private float m_PositionFix;

        public Transform Container
        {
            get { return m_Container; }
        }

        public void UpdateDetails(BestDealsShopEntry entry)
        {
            m_DiscountLabel.transform.parent.gameObject.SetActive(!entry.IsOwned);

            string[] items = Utils.GetBundleItems(entry.Id);

            // When the deal has no item list, the whole block is skipped and the previous images
            // stay.
            if (items != null)
            {
                m_DiscountLabel.text = "30%";

                // Fixed grid is always Classic
                m_GridPreviews[2].transform.GetComponent<Image>().sprite = ResourceManager.LoadShopTexture("ThumbGridClassic");

                // Grid 0 and Grid 1 are the two arena bundles in the pack
                for (int i = 0; i < items.Length; i += 2)
                {
                    // Items come in commander and arena pairs: i = 0 and i = 2 give index 0 and 1,
                    // so pair n fills m_BundleInfo[n] and m_GridPreviews[n]. i / 2 is already
                    // integer division. The item count must be even, since items[i + 1] is read
                    // for each pair.
                    int index = Mathf.FloorToInt(i / 2);
                    m_BundleInfo[index].CommanderAvatar.sprite = ResourceManager.LoadCommanderTexture(string.Format("{0}_BASE", items[i].Split(new char[] { '_' })[1].ToUpper()));

                    string arenaId = items[i + 1].Split(new char[] { '_' })[1];
                    m_BundleInfo[index].ArenaBg.sprite = ResourceManager.LoadArenaTexture(arenaId);
                    m_GridPreviews[index].transform.GetComponent<Image>().sprite = ResourceManager.LoadShopTexture(string.Format("ThumbGrid{0}", arenaId));
                }
            }
        }

        /// <summary>
        /// Re-runs Layout on every grid preview. UpdateDetails does not call it.
        /// </summary>
        public void Recalculate()
        {
            for (int i = 0; i < m_GridPreviews.Length; ++i)
            {
                m_GridPreviews[i].Layout();
            }
        }

        public void Show(bool state)
        {
            m_Container.gameObject.SetActive(state);
        }
    }

    public class BestDealsShopEntryDetails : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_BundleNameLabel;
        [SerializeField] private TextMeshProUGUI m_BundleDescriptionLabel;
        [SerializeField] private TextMeshProUGUI m_SavingsLabel;
        [SerializeField] private Button m_PurchaseButton;
        [SerializeField] private BundleDetails m_BundleDetails;
        [SerializeField] private PackDetails m_PackDetails;
        [SerializeField] private FeaturedDetails m_FeaturedDetails;

        private BestDealsShopEntry m_Entry;

        public void UpdateDetails(BestDealsShopEntry entry)
        {
            m_Entry = entry;
            m_BundleNameLabel.text = Utils.GetTranslation(string.Format("Shop/Text/{0}Title", m_Entry.Id));
            string description = Utils.GetTranslation(string.Format("Shop/Text/{0}Description", m_Entry.Id));

            if (entry.BundleType == BestDealsShopEntry.Type.Pack)
            {
                // Puts each "+" on a new line, so "A + B" becomes "A \n+ B".
                description = description.Replace("+", "\n+");
            }

            m_BundleDescriptionLabel.text = description;
            // All three panels are hidden first, so only the one matching the entry type stays
            // visible.
            m_PackDetails.Show(false);
            m_BundleDetails.Show(false);
            m_FeaturedDetails.Show(false);

            switch (entry.BundleType)
            {
                case BestDealsShopEntry.Type.Bundle:
                    m_BundleDetails.Show(true);
                    m_BundleDetails.UpdateDetails(entry);
                    break;
                case BestDealsShopEntry.Type.Pack:
                    m_PackDetails.Show(true);
                    m_PackDetails.UpdateDetails(entry);
                    break;
                case BestDealsShopEntry.Type.Featured:
                    m_FeaturedDetails.Show(true);
                    m_FeaturedDetails.UpdateDetails(entry);
                    break;
            }
            
            // The price is looked up with the entry id itself as the product id.
            ProductMetadata meta = IAPController.Instance.GetProductMetadata(entry.Id);
            // The button's label is the TextMeshProUGUI on its first child.
            TextMeshProUGUI buttonText = m_PurchaseButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            // Owned deals show the owned text in green at 1.2 scale with the button disabled.
            // Other deals show the localized price in white at normal scale.
            buttonText.text = entry.IsOwned ? Utils.GetTranslation("Shop/Button/Owned") : IAPController.Instance.GetLocalizedPriceString(meta);
            buttonText.color = entry.IsOwned ? new Color32(134, 239, 84, 255) : new Color32(255, 255, 255, 255);
            buttonText.transform.localScale = entry.IsOwned ? Vector3.one * 1.2f : Vector3.one;
            m_PurchaseButton.interactable = !entry.IsOwned;
        }

        public void OnPuchaseButtonPressed()
        {
            // Uses the entry from the last UpdateDetails call; m_Entry is null before that.
            IAPController.Instance.Purchase(m_Entry.Id);
        }
    }
}
