/*
 * Abstract base for entries shown in a NavbarScrollView. It holds the entry's data and index,
 * finds the Thumb, Button and Lock children, and keeps a set of selected and locked flags.
 * SetSelected, SetLocked, SetFlag and UnsetFlag change those flags and then call the subclass's
 * UpdateState to redraw. Init has to run before Size is set or any flag changes, since those use
 * components it looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System;

namespace Battleship.UI
{
	public abstract class ScrollItem<T> : MonoBehaviour, IControlState, IScrollItem
	{
		#region Enums

		/// <summary>
		/// SetSelected and SetLocked combine bits 1 and 2, so an entry both selected and locked has
		/// value 3.
		/// </summary>
		[System.Flags]
		public enum StateFlags
		{
			Default = 0,
			Selected = 1,
			Locked = 2,
			SelectedAndLocked = 4
		}

		#endregion

		[SerializeField]
		protected Sprite m_ActiveSprite;

		[SerializeField]
		protected Sprite m_DefaultSprite;

		[SerializeField]
		protected Sprite m_LockedSprite;



		protected StateFlags m_State;

		/// <summary>
		/// Collected in Init, including inactive children; each one is handed the MaskArea rect.
		/// </summary>
		protected SoftMaskScript[] m_SoftMasks;

		protected T m_Item;
		protected Button m_Button;
		protected Image m_ItemTex;
		protected Image m_LockIcon;
		private LayoutElement m_LayoutElement;
		private RectTransform m_MaskArea;
		private Vector2 m_Size;

		private int m_Index;

		public T Item
		{
			get { return m_Item; }
			set { m_Item = value; }
		}

		public Vector2 Size
		{
			get { return m_Size; }
			set
			{
				m_Size = value;
				_UpdateSize();
			}
		}

		/// <summary>
		/// A value set before Init is only stored, because the soft masks are not yet gathered, and
		/// Init then replaces it with its mask argument.
		/// </summary>
		public RectTransform MaskArea
		{
			get { return m_MaskArea; }
			set
			{
				m_MaskArea = value;
				_UpdateElementsMask();
			}
		}

		public Button Button { get { return m_Button; } }

		public bool Selected { get { return (m_State & StateFlags.Selected) != 0; } }

		public bool Locked { get { return (m_State & StateFlags.Locked) != 0; } }

		public int Index { get { return m_Index; } }

		/// <summary>
		/// Init this instance.
		/// </summary>
		public virtual void Init(int index, T item, RectTransform mask)
		{
			m_Index = index;
			m_Item = item;
			m_MaskArea = mask;

			m_LayoutElement = GetComponent<LayoutElement>();
			// The prefab must have direct children named Thumb, Button and Lock carrying an Image,
			// a Button and an Image.
			m_ItemTex = transform.Find("Thumb").GetComponent<Image>();
			m_Button = transform.Find("Button").GetComponent<Button>();
			m_LockIcon = transform.Find("Lock").GetComponent<Image>();

			m_SoftMasks = GetComponentsInChildren<SoftMaskScript>(true);
			_UpdateElementsMask();
		}

		public abstract string GetItemId();

		#region IControlState implementation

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

		public void SetLocked(bool state)
		{
			if (state)
			{
				SetFlag((int)StateFlags.Locked);
			}
			else
			{
				UnsetFlag((int)StateFlags.Locked);
			}
		}

		protected abstract void UpdateState();

		protected abstract void SetGrayscale(float amount);

		private void _UpdateSize()
		{
			// Uses the LayoutElement found in Init, so setting Size earlier fails.
			m_LayoutElement.preferredWidth = m_Size.x;
			m_LayoutElement.preferredHeight = m_Size.y;
		}

		private void _UpdateElementsMask()
		{
			if (m_SoftMasks != null)
			{
				foreach (var ms in m_SoftMasks)
				{
					ms.MaskArea = m_MaskArea;
				}
			}
		}

		public void SetFlag(int enumIndex)
		{
			StateFlags flag = (StateFlags)enumIndex;
			m_State |= flag;

			UpdateState();
		}

		public void UnsetFlag(int enumIndex)
		{
			StateFlags flag = (StateFlags)enumIndex;
			// Clearing a bit that is not set leaves the state unchanged but still redraws.
			m_State &= ~flag;

			UpdateState();
		}

		#endregion
	}
}
