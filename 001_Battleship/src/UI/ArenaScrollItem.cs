/*
 * Scroll list entry for one arena, keyed by its arena id string. Init loads the arena's thumbnail.
 * UpdateState runs from the base class whenever the selected or locked flag changes; it swaps the
 * button sprite, tints the thumbnail, shows the lock icon and greys the thumbnail through its soft
 * mask.
 */
using UnityEngine;
using UnityEngine.UI;

using Battleship.Data.Descriptor;

namespace Battleship.UI
{
	public class ArenaScrollItem : ScrollItem<string>
	{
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

			Sprite sp = ResourceManager.LoadArenaTexture(string.Format("BgThumb{0}", item));

			// When no BgThumb texture loads for this id, the BgThumbMontevideo thumbnail is used
			// instead.
			m_ItemTex.sprite = sp != null ? sp : ResourceManager.LoadArenaTexture("BgThumbMontevideo");
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Only the first soft mask whose GameObject name equals the thumbnail's GameObject name is
		/// changed; any other masked children keep their grayscale.
		/// </summary>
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
					m_ItemTex.color = Color.white;
					m_LockIcon.gameObject.SetActive(false);
					SetGrayscale(0.0f);
					break;
				case StateFlags.Selected:
					m_Button.image.sprite = m_ActiveSprite;
					m_ItemTex.color = new Color(117.0f / 255.0f, 179.0f / 255.0f, 111.0f / 255.0f, 1);
					m_LockIcon.gameObject.SetActive(false);
					SetGrayscale(0.0f);
					break;
				case StateFlags.Locked:
					m_Button.image.sprite = m_LockedSprite;
					m_LockIcon.gameObject.SetActive(true);
					m_ItemTex.color = Color.white;
					SetGrayscale(1.0f);
					break;
				// Both flags set gives value 3: the lock icon shows, but the thumbnail keeps its
				// colour and the selected green tint. Any other value falls to default and leaves
				// the visuals as they were.
				case StateFlags.Selected | StateFlags.Locked:
					m_Button.image.sprite = m_ActiveSprite;
					m_ItemTex.color = new Color(117.0f / 255.0f, 179.0f / 255.0f, 111.0f / 255.0f, 1);
					m_LockIcon.gameObject.SetActive(true);
					SetGrayscale(0.0f);
					break;
				default:
					break;
			}
		}

		#endregion
	}
}
