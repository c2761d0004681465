/*
 * Shows one entry in the deals shop and sorts it into pack, bundle or featured by substrings of
 * its product id. The same match picks the discount label and decides whether a list texture is
 * loaded. Init fills the labels and then calls Refresh, so ownership is read before the first
 * draw. UpdateState turns the Selected and Owned bits held by the base class into image tint,
 * owned label, button sprite and discount badge visibility.
 */
using FENLEREN.Purchasing;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public class BestDealsShopEntry : ShopEntry<BestDealsShopEntry>
    {
        /// <summary>
        /// Kind of deal. Init sets it from the id, and the details panel uses it to choose which
        /// sub-panel to show.
        /// </summary>
        public enum Type
        {
            Bundle = 0,
            Pack = 1,
            Featured = 2
        }

        [SerializeField] protected Image m_ItemImage;
        [SerializeField] protected TextMeshProUGUI m_DescriptionLabel;
        [SerializeField] protected TextMeshProUGUI m_DiscountLabel;

        /// <summary>
        /// Starts at Bundle, the enum's zero value, and keeps its current value when Init finds
        /// none of the known substrings.
        /// </summary>
        private Type m_BundleType;

        public Type BundleType
        {
            get { return m_BundleType; }
        }

        public override void Init(string id, Action<BestDealsShopEntry> cb)
        {
            base.Init(id, cb);

            m_DescriptionLabel.text = Utils.GetTranslation(string.Format("Shop/Text/{0}Title", id));

            // The checks run in this order, so an id holding both "pack" and "bundle", such as
            // "bundle_pack_a", becomes a Pack with a -30% label. An id with none of the three
            // substrings leaves the type and the discount text unchanged.
            if (id.Contains("pack"))
            {
                m_BundleType = Type.Pack;
                m_DiscountLabel.text = "-30%";
            }
            else if (id.Contains("bundle"))
            {
                m_BundleType = Type.Bundle;
                m_DiscountLabel.text = "-20%";
            }
            else if (id.Contains("deal"))
            {
                m_BundleType = Type.Featured;
                m_DiscountLabel.text = "-40%";
            }

            // Featured entries get no list image here; the details panel loads a separate
            // "{id}_detail" texture for them.
            if (m_BundleType != Type.Featured)
            {
                m_ItemImage.sprite = ResourceManager.LoadShopTexture(id);
            }

            // Runs after base.Init has stored m_Id, because CheckOwned looks up ownership by that
            // id.
            Refresh();
        }

        protected override void CheckOwned()
        {
            bool isOwned = true;

            isOwned = Utils.CheckIapOwned(m_Id);

            SetOwned(isOwned);
        }

        protected override void UpdateState()
        {
            switch (m_State)
            {
                // Only the flag values 0 to 3 are handled. Owned greys the art and hides the
                // discount badge, and Selected shows the selection elements.
                case StateFlags.Default:
                    foreach (Transform tran in m_SelectedElements)
                        tran.gameObject.SetActive(false);

                    m_ItemImage.color = Color.white;
                    m_EntryFrame.color = Color.white;
                    m_OwnedLabel.gameObject.SetActive(false);
                    m_Button.image.sprite = m_DefaultSprite;
                    m_DiscountLabel.transform.parent.gameObject.SetActive(true);
                    break;
                case StateFlags.Selected:
                    foreach (Transform tran in m_SelectedElements)
                        tran.gameObject.SetActive(true);

                    m_ItemImage.color = Color.white;
                    m_EntryFrame.color = Color.white;
                    m_OwnedLabel.gameObject.SetActive(false);
                    m_Button.image.sprite = m_SelectedSprite;
                    m_DiscountLabel.transform.parent.gameObject.SetActive(true);
                    break;
                case StateFlags.Owned:
                    foreach (Transform tran in m_SelectedElements)
                        tran.gameObject.SetActive(false);

                    m_ItemImage.color = Color.gray;
                    m_EntryFrame.color = Color.gray;
                    m_OwnedLabel.gameObject.SetActive(true);
                    m_Button.image.sprite = m_OwnedSprite;
                    m_DiscountLabel.transform.parent.gameObject.SetActive(false);
                    break;
                // Selected and owned keeps the selected button sprite but still greys the art and
                // hides the discount badge.
                case StateFlags.Selected | StateFlags.Owned:
                    foreach (Transform tran in m_SelectedElements)
                        tran.gameObject.SetActive(true);

                    m_ItemImage.color = Color.gray;
                    m_EntryFrame.color = Color.gray;
                    m_OwnedLabel.gameObject.SetActive(true);
                    m_Button.image.sprite = m_SelectedSprite;
                    m_DiscountLabel.transform.parent.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
