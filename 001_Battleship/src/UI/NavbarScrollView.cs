using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;

namespace Battleship.UI
{
	/// <summary>
	/// Horizontal ScrollRect base that tracks the current and previous selection and raises
	/// OnItemClicked.
	/// </summary>
	public abstract class NavbarScrollView<T> : ScrollRect where T : IScrollItem
	{
		public event Action<T> OnItemClicked;

		#region Protected Method Delegates

		/// <summary>
		/// Initialise the specified prefab, collection and initial index.
		/// </summary>
		/// <param name="prefab">Prefab.</param>
		/// <param name="collection">Collection.</param>
		/// <param name="start">Start index.</param>
		public abstract void Init(object prefab, IEnumerable collection, int start);

		#endregion

		#region Data Members

		protected T[] m_ScrollItems = null;

		public T CurrentScrollItem { get { return m_CurrentItem; } }

		private bool m_Dragging = false;

		protected T m_PrevItem = default(T);
		protected T m_CurrentItem = default(T);

		private float m_TargetNormalizedPosition = -1.0f;


		#endregion

		#region Public Methods

		public abstract void SetSelectedItem(T item);

		/// <summary>
		/// Sets the index of the selected item.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="instant">If set to <c>true</c> instant.</param>
		public void SetSelectedIndex(int index, bool instant = false)
		{
			// Both items are deselected and cleared, so the click below is never skipped as a
			// repeat selection.
			if (m_PrevItem != null)
			{
				m_PrevItem.SetSelected(false);
			}

			if (m_CurrentItem != null)
			{
				m_CurrentItem.SetSelected(false);
			}

			m_PrevItem = default(T);
			m_CurrentItem = default(T);

			ScrollToItemIndex(index, instant);
			// index must lie inside m_ScrollItems, or this throws.
			_OnItemClicked(m_ScrollItems[index]);
		}

		public abstract void Sort();

		/// <summary>
		/// Raises the item clicked callback for the given item.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="forceUpdate">If set to <c>true</c> the item is handled even if already selected.</param>
		protected virtual void _OnItemClicked(T item, bool forceUpdate = false)
		{
			if (OnItemClicked != null)
			{
				OnItemClicked(item);
			}
		}

		/// <summary>
		/// Scrolls to item at a given index.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="instant">If set to <c>true</c> instant.</param>
		public virtual void ScrollToItemIndex(int index, bool instant = false)
		{
			// Position is index divided by count, e.g. index 2 of 4 gives 0.5; the instant flag is
			// not used here.
			horizontalNormalizedPosition = (float)index / (float)m_ScrollItems.Length;
		}

		/// <summary>
		/// Unload this instance.
		/// </summary>
		public virtual void Unload()
		{
			// Only drops the selection; subclasses destroy the items themselves.
			m_CurrentItem = default(T);
			m_PrevItem = default(T);
		}

		/// <summary>
		/// Creates the spacer.
		/// </summary>
		/// <returns>The spacer.</returns>
		protected GameObject CreateSpacer(Vector2 size, Transform parent = null)
		{
			GameObject spacer = new GameObject("Spacer");
			spacer.AddComponent<RectTransform>();
			LayoutElement layoutElement = spacer.AddComponent<LayoutElement>();
			layoutElement.preferredHeight = size.y;
			layoutElement.preferredWidth = size.x;
			// Spacers are appended after existing children, so call order sets their place in the
			// layout.
			spacer.transform.SetParent(parent);

			return spacer;
		}

		#endregion
	}
}
