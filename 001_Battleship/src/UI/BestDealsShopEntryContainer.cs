/*
 * Builds the deals list by instantiating pack or bundle prefabs into two scroll views. The
 * featured entry is added separately through InitFeatured, which has an effect only after Init has
 * created the entry list. Clicks on any entry go through _OnEntryClicked, which selects the entry
 * and forwards it to the caller's callback. Switching deal tabs selects the first entry of the
 * matching concrete type without raising that callback. The tab subscription made in Init is
 * removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public class BestDealsShopEntryContainer : ShopEntryContainer<BestDealsShopEntry>
    {
        [SerializeField] private BundleShopEntry m_BundleShopEntryPrefab;
        [SerializeField] private PackShopEntry m_PackShopEntryPrefab;
        [SerializeField] private ScrollRect m_BundleScrollView;
        [SerializeField] private ScrollRect m_PackScrollView;
        [SerializeField] private DealsTabControl m_DealsTabControl;

        /// <summary>
        /// Kept so that SelectFeatured can select it the same way a click would, including the
        /// outer callback.
        /// </summary>
        private BestDealsShopEntry m_FeaturedEntry;

        public void SelectFeatured()
        {
            _OnEntryClicked(m_FeaturedEntry);
        }

        public void InitFeatured(BestDealsShopEntry featuredEntry, string id)
        {
            // Does nothing before Init, since m_Entries is created there.
            if (m_Entries != null)
            {
                featuredEntry.Init(id, _OnEntryClicked);
                m_Entries.Add(featuredEntry);
                m_FeaturedEntry = featuredEntry;
            }
        }

        public override void Init(string[] ids, Action<BestDealsShopEntry> cb)
        {
            base.Init(ids, cb);

            m_OnShopEntryPressedCallback = cb;

            m_Entries = new List<BestDealsShopEntry>();

            for (int i = 0; i < ids.Length; ++i)
            {
                if (ids[i].Contains("deal_"))
                    continue; // Featured entry is added separately
                
                BestDealsShopEntry shopEntryPrefab;
                bool isBundle = ids[i].Contains("bundle");

                // m_Container is reassigned for each id, so each entry is parented into the scroll
                // view of its kind. Any id without "bundle" goes to the pack view.
                m_Container = isBundle ? m_BundleScrollView.content : m_PackScrollView.content;
                shopEntryPrefab = isBundle ? m_BundleShopEntryPrefab : m_PackShopEntryPrefab;

                BestDealsShopEntry entry = Instantiate(shopEntryPrefab, m_Container);
                entry.Init(ids[i], _OnEntryClicked);
                m_Entries.Add(entry);
            }

            m_DealsTabControl.OnTabPressed += _OnTabChanged;
        }

        private void _OnTabChanged(DealsTabControlEntry entry)
        {
            System.Type type = null;

            // Tab types other than Packs and Bundles fall back to packs.
            switch (entry.TabType)
            {
                case DealsTabControlEntry.Type.Packs:
                    type = typeof(PackShopEntry);
                    break;
                case DealsTabControlEntry.Type.Bundles:
                    type = typeof(BundleShopEntry);
                    break;
                default:
                    type = typeof(PackShopEntry);
                    break;
            }

            foreach (BestDealsShopEntry e in m_Entries)
            {
                // Compares exact runtime types, so an entry whose type is the base
                // BestDealsShopEntry never matches either tab.
                if (e.GetType() == type)
                {
                    // Only the first match is selected, and the outer click callback is not raised
                    // here.
                    SelectEntry(e, true);
                    return;
                }
            }
        }

        public void ResetTab(DealsTabControlEntry.Type t)
        {
            m_DealsTabControl.SelectTab(t);
        }

        private void _OnEntryClicked(BestDealsShopEntry obj)
        {
            SelectEntry(obj);

            if (m_OnShopEntryPressedCallback != null)
            {
                m_OnShopEntryPressedCallback(obj);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_DealsTabControl.OnTabPressed -= _OnTabChanged;
        }
    }
}
