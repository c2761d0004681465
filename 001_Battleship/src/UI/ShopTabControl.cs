/*
 * Shop tab strip that can pick a tab by its Type value.
 */
using UnityEngine;

namespace  Battleship.UI
{
    public class ShopTabControl : TabControl<ShopTabControlEntry>
    {
        /// <summary>
        /// Entries without that type are deselected, so with no match no tab stays selected.
        /// </summary>
        public void SelectTab(ShopTabControlEntry.Type tabType)
        {
            foreach (var e in entries)
            {
                SetSelected(e, e.TabType == tabType);
            }
        }

        protected override void SetSelected(ShopTabControlEntry entry, bool isSelected)
        {
            base.SetSelected(entry, isSelected);
        }
    }
}
