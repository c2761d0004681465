/*
 * Scroll list entry for one commander, keyed by its commander id string, with a check icon that
 * marks the equipped commander. Init loads the thumbnail. UpdateState runs from the base class on
 * each selected or locked change; it swaps the button sprite, shows the lock icon and greys the
 * thumbnail, but never tints it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
	public class CommanderScrollItem : ScrollItem<string>
	{
		#region Member Variables

		private Image m_CheckIcon;

		#endregion



		#region ScrollItem<T> implementation

		public override string GetItemId()
		{
			return m_Item;
		}

		#endregion

		#region Public methods

		public override void Init(int index, string item, RectTransform mask)
		{
			base.Init(index, item, mask);

			// The prefab needs a direct child named Check with an Image; SetEquiped toggles it.
			m_CheckIcon = transform.Find("Check").GetComponent<Image>();
		
			Sprite sp = ResourceManager.LoadCommanderTexture(string.Format("{0}_THUMB", item));

			if(m_ItemTex != null)
			{
				m_ItemTex.sprite = sp != null ? sp : ResourceManager.LoadCommanderTexture(string.Format("{0}_THUMB", "ENG"));
			}

			// Locks the entry when no thumbnail of its own was found. CommanderScrollView.Init
			// calls SetLocked again right after Init, which replaces this with the purchase-based
			// lock.
			SetLocked(sp == null);
		}

		public void SetEquiped(bool state)
		{
			m_CheckIcon.gameObject.SetActive(state);
		}

		#endregion

		#region Protected methods

		protected override void SetGrayscale(float amount)
		{
			for (int i = 0, iLen = m_SoftMasks.Length; i < iLen; ++i)
			{
				if (m_SoftMasks[i].gameObject.name.Equals(m_ItemTex.gameObject.name))
				{
					m_SoftMasks[i].GrayscaleAmount = amount;
					break;
				}
			}
		}

		protected override void UpdateState()
		{
			switch (m_State)
			{
				case StateFlags.Default:
					m_Button.image.sprite = m_DefaultSprite;
					m_LockIcon.gameObject.SetActive(false);
					SetGrayscale(0.0f);
					break;
				case StateFlags.Selected:
					m_Button.image.sprite = m_ActiveSprite;
					m_LockIcon.gameObject.SetActive(false);
					SetGrayscale(0.0f);
					break;
				case StateFlags.Locked:
					m_Button.image.sprite = m_LockedSprite;
					m_LockIcon.gameObject.SetActive(true);
					SetGrayscale(1.0f);
					break;
				// With both flags set (value 3), the entry keeps the active sprite, shows the lock
				// and stays fully grey.
				case StateFlags.Selected | StateFlags.Locked:
					m_Button.image.sprite = m_ActiveSprite;
					m_LockIcon.gameObject.SetActive(true);
					SetGrayscale(1.0f);
					break;
				default:
					break;
			}
		}

		#endregion
	}
}
