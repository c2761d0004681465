/*
 * Base class for shop list entries. It stores the product id, wires the entry's button to a click
 * callback that receives the concrete subclass, and keeps selection and ownership as bit flags.
 * Each flag change redraws the entry through UpdateState. Refresh lets the subclass read ownership
 * before redrawing. Subclasses supply CheckOwned and UpdateState.
 */
using FENLEREN;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public abstract class ShopEntry<T> : MonoBehaviour, IShopItem, IControlState where T : ShopEntry<T>
    {
        [Flags]
        public enum StateFlags
        {
            /// <summary>
            /// Selected and Owned are separate bits, so an entry that is both has the value 3; the
            /// subclasses' UpdateState switches on that combination.
            /// </summary>
            Default = 0, Selected = 1, Owned = 2, SelectedAndOwned = 4
        }

        [SerializeField] protected Image m_EntryFrame;
        [SerializeField] protected TextMeshProUGUI m_OwnedLabel;
        [SerializeField] protected Button m_Button;
        [SerializeField] protected Sprite m_DefaultSprite;
        [SerializeField] protected Sprite m_SelectedSprite;
        [SerializeField] protected Transform[] m_SelectedElements;
        [SerializeField] protected Sprite m_OwnedSprite;

        protected string m_Id;
        protected StateFlags m_State;
        protected bool m_Selected;
        protected Action<T> m_OnEntryClickedCallback;

        public string Id
        {
            get { return m_Id; }
        }
        public bool IsOwned
        {
            // True whenever the Owned bit is set, whether or not Selected is also set.
            get { return (m_State & StateFlags.Owned) == StateFlags.Owned; }
        }

        public virtual void Init(string id, Action<T> cb)
        {
            m_Id = id;

            if (m_Button != null)
            {
                // Old listeners are cleared first so that calling Init again does not stack click
                // handlers.
                m_Button.onClick.RemoveAllListeners();
                m_Button.onClick.AddListener(_OnEntryClicked);
            }

            m_OnEntryClickedCallback = cb;
            m_OwnedLabel.text = Utils.GetTranslation("Shop/Button/Owned");
        }

        protected void OnDestroy()
        {
            m_Id = null;
            m_OnEntryClickedCallback = null;
            m_Button.onClick.RemoveAllListeners();
        }

        public void OnEntryPressed()
        {
            _OnEntryClicked();
        }

        protected virtual void _OnEntryClicked()
        {
            if (m_OnEntryClickedCallback != null)
            {
                // Casting this to T hands the container's callback the concrete subclass it
                // expects.
                m_OnEntryClickedCallback(this as T);
            }
        }

        protected abstract void UpdateState();
        protected abstract void CheckOwned();

        public void Refresh()
        {
            // The shown subclasses already redraw inside CheckOwned through SetOwned. The second
            // UpdateState draws once more after ownership is known.
            CheckOwned();
            UpdateState();
        }

        public void SetSelected(bool state)
        {
            if (state)
            {
                SetFlag((int)StateFlags.Selected);
            }
            else
            {
                UnsetFlag((int)StateFlags.Selected);
            }
        }

        public void SetOwned(bool state)
        {
            if (state)
            {
                SetFlag((int)StateFlags.Owned);
            }
            else
            {
                UnsetFlag((int)StateFlags.Owned);
            }
        }

        public void SetFlag(int enumIndex)
        {
            StateFlags flag = (StateFlags)enumIndex;
            // OR sets the bit without touching the others: Owned (2) added to Selected (1) gives
            // 3.
            m_State |= flag;

            UpdateState();
        }

        public void UnsetFlag(int enumIndex)
        {
            StateFlags flag = (StateFlags)enumIndex;
            // AND with the complement clears only that bit: clearing Selected from 3 leaves 2.
            m_State &= ~flag;

            UpdateState();
        }
    }
}
