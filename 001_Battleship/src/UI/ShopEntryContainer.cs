/*
 * Base for a shop list that holds a set of entries, marks one as selected and reports picks
 * through m_OnShopEntryPressedCallback. Init does nothing here, so m_Entries must be filled before
 * GetEntry, SelectEntry or RefreshEntries, which all loop over it. SetEvents(true) subscribes to
 * the purchase controller's results. A successful purchase refreshes the current selection and
 * sends it to the callback again.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Purchasing;
using UnityEngine;

namespace Battleship.UI
{
    public abstract class ShopEntryContainer<T> : MonoBehaviour where T : ShopEntry<T>
    {
        public Action<T> m_OnShopEntryPressedCallback;

        [SerializeField]
        protected Transform m_Container;

        protected List<T> m_Entries;

        protected T m_CurrentSelectedEntry;

        public T CurrentSelectedEntry => m_CurrentSelectedEntry;

        public virtual void Init(string[] ids, Action<T> cb)
        {
        }

        /// <summary>
        /// Returns the argument itself when it is one of m_Entries, otherwise null.
        /// </summary>
        public T GetEntry(T entry)
        {
            foreach (var e in m_Entries)
            {
                if (e == entry)
                    return e;
            }

            return null;
        }

        /// <summary>
        /// Every entry is told whether it is the match, so the old selection is cleared in the same
        /// pass. When nothing matches, all entries are deselected and CurrentSelectedEntry keeps
        /// its old value. The callback fires only when updateDetails is true, and that is not the
        /// default for this overload.
        /// </summary>
        public virtual void SelectEntry(T entry, bool updateDetails = false)
        {
            foreach (var e in m_Entries)
            {
                e.SetSelected(e == entry);

                if (e == entry)
                {
                    m_CurrentSelectedEntry = e;

                    if (updateDetails && m_OnShopEntryPressedCallback != null)
                        m_OnShopEntryPressedCallback(e);
                }
            }
        }

        /// <summary>
        /// Same as the entry overload but by position, and it notifies by default. An index outside
        /// 0..Count-1 deselects every entry. For example, index 2 of 4 selects the third entry.
        /// </summary>
        public virtual void SelectEntry(int index, bool updateDetails = true)
        {
            for (int i = 0; i < m_Entries.Count; i++)
            {
                m_Entries[i].SetSelected(i == index);

                if (i == index)
                {
                    m_CurrentSelectedEntry = m_Entries[i];

                    if (updateDetails && m_OnShopEntryPressedCallback != null)
                        m_OnShopEntryPressedCallback(m_Entries[i]);
                }
            }
        }

        public void RefreshEntries()
        {
            for (int i = 0; i < m_Entries.Count; i++)
            {
                m_Entries[i].Refresh();
            }
        }

        /// <summary>
        /// Each true call should be matched by a false call or by OnDestroy, since both remove the
        /// same two handlers.
        /// </summary>
        public void SetEvents(bool active)
        {
            if (active)
            {
                IAPController.Instance.OnPurchaseFailed += OnPurchaseFailed;
                IAPController.Instance.OnPurchaseSucceeded += OnPurchaseSucceeded;
            }
            else
            {
                IAPController.Instance.OnPurchaseFailed -= OnPurchaseFailed;
                IAPController.Instance.OnPurchaseSucceeded -= OnPurchaseSucceeded;
            }
        }

        protected virtual void OnDestroy()
        {
            IAPController.Instance.OnPurchaseFailed -= OnPurchaseFailed;
            IAPController.Instance.OnPurchaseSucceeded -= OnPurchaseSucceeded;
        }

        protected virtual void OnPurchaseFailed(ProductMetadata pData, string reason)
        {
            FENLEREN.Debugging.M.LogWarningF("UI.ShopMenu", "Failed to purchase shop entry {0}", pData.product_id);
        }

        /// <summary>
        /// Both purchase results are logged at warning level. On success the selected entry is
        /// redrawn and passed to the callback so a details view can show its new state.
        /// </summary>
        protected virtual void OnPurchaseSucceeded(ProductMetadata pData, bool b)
        {
            FENLEREN.Debugging.M.LogWarningF("UI.ShopMenu", "Purchased {0} shop entry successfully", pData.product_id);

            CurrentSelectedEntry.Refresh();
            m_OnShopEntryPressedCallback(CurrentSelectedEntry);
        }
    }
}
