/*
 * Tab control for the deals screen with pack and bundle tabs. Selecting a tab also raises its
 * button canvas above the container's sort order, and deselecting drops a tab below it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    [Serializable]
    public class DealsTabControlEntry : TabControlEntry
    {
        public enum Type
        {
            Packs = 0,
            Bundles = 1
        }

        [SerializeField] private Type m_TabType;
        private Canvas m_TabButtonCanvas;

        public Type TabType
        {
            get { return m_TabType; }
        }

        public void SetSortOrder(int order)
        {
            // The Canvas is looked up lazily and cached. If the tab button has none, the lookup
            // repeats on each call and the sort order is left unchanged.
            if (m_TabButtonCanvas == null)
            {
                m_TabButtonCanvas = m_TabButton.transform.GetComponent<Canvas>();
            }

            if (m_TabButtonCanvas != null)
            {
                m_TabButtonCanvas.sortingOrder = order;
            }
        }
    }

    public class DealsTabControl : TabControl<DealsTabControlEntry>
    {
        [SerializeField] private int m_ContainerSortOrder;

        public void SelectTab(DealsTabControlEntry.Type tabType)
        {
            foreach (DealsTabControlEntry entry in entries)
            {
                // Every tab is visited, so the tabs of the given type end up selected and all
                // others deselected.
                SetSelected(entry, entry.TabType == tabType);
            }
        }

        protected override void SetSelected(DealsTabControlEntry entry, bool isSelected)
        {
            base.SetSelected(entry, isSelected);
            // With m_ContainerSortOrder 5, the selected tab gets 6 and the others get 4.
            entry.SetSortOrder(isSelected ? m_ContainerSortOrder + 1 : m_ContainerSortOrder - 1);
        }
    }
}
