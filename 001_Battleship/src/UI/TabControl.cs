/*
 * Generic tab strip: each serialized entry's button selects that entry, the chosen one becomes
 * CurrentTab, and OnTabPressed reports it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public abstract class TabControl<T> : MonoBehaviour where T : TabControlEntry
    {
        [SerializeField]
        protected System.Collections.Generic.List<T> entries;

        protected T m_CurrentTab;

        public event Action<T> OnTabPressed;
        
        public T CurrentTab => m_CurrentTab;

        /// <summary>
        /// Click listeners are attached only here, so entries passed to AddEntry after Start get no
        /// handler unless AddButtonListener is called for them.
        /// </summary>
        protected virtual void Start()
        {
            foreach (var tc in entries)
            {
                AddButtonListener(tc);
            }
        }

        public void AddEntry(T entry)
        {
            entries.Add(entry);
        }

        protected void AddButtonListener(T entry)
        {
            entry.TabButton.onClick.AddListener(() =>
            {
                SelectTab(entry);
            });
        }

        protected void SelectTab(T selectedEntry)
        {
            foreach (var tc in entries)
            {
                SetSelected(tc, tc == selectedEntry);
            }
        }

        /// <summary>
        /// Called for every entry on each selection, which deselects the others. The event fires
        /// once for each entry passed in as selected.
        /// </summary>
        protected virtual void SetSelected(T entry, bool isSelected)
        {
            entry.SetSelected(isSelected);

            if (isSelected)
            {
                m_CurrentTab = entry;

                OnTabPressed?.Invoke(entry);
            }
        }
    }
}
