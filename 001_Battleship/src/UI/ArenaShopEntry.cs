/*
 * Shows one arena in the shop list and switches its look by ownership and selection. Init stores
 * the arena id, fills the translated name and thumbnail, then calls the base class's Refresh.
 * CheckOwned asks Utils.CheckIapOwned about the product "arena_" plus the lower-cased id and
 * passes the answer to SetOwned. UpdateState turns the m_State flag combination into visibility of
 * the selection elements, a white or gray tint, the owned label and the button sprite.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using FENLEREN.Purchasing;

namespace Battleship.UI
{
	public class ArenaShopEntry : ShopEntry<ArenaShopEntry>
    {
        [SerializeField]
        private Image m_Arena = null;

        [SerializeField]
        private TextMeshProUGUI m_ArenaNameLabel = null;

        /// <summary>
        /// Arena id exactly as passed to Init; lower-cased only when a product id is built from it.
        /// </summary>
        string m_ArenaId;

        public string ArenaId
        {
            get
            {
                return m_ArenaId;
            }
        }

        public override void Init(string id, System.Action<ArenaShopEntry> cb)
        {
            base.Init(id, cb);

            m_ArenaId = id;
            // Translation key built from the raw id, e.g. id "X" gives "General/Arena/X".
            m_ArenaNameLabel.text = Utils.GetTranslation(string.Format("General/Arena/{0}", m_ArenaId));

            // Thumbnail sprite is looked up by "BgThumb" plus the id, not the plain id used by the
            // details panel.
            m_Arena.sprite = ResourceManager.LoadArenaTexture(string.Format("BgThumb{0}", m_ArenaId));

			// Runs last, after the id, label and sprite are set.
			Refresh();
        }

        protected override void CheckOwned()
		{
			bool owned = true;

            // Product id is lower-cased, so id "Abc" checks "arena_abc", the same form the
            // container and details panel use.
            owned = Utils.CheckIapOwned(string.Format("arena_{0}", m_ArenaId.ToLower()));

            SetOwned(owned);
        }

		protected override void UpdateState()
		{
			switch (m_State)
			{
				case StateFlags.Default :
				{
					foreach (var selectedItem in m_SelectedElements)
					{
						selectedItem.gameObject.SetActive(false);
					}

                    m_Arena.color = Color.white;
                    m_EntryFrame.color = Color.white;

                    m_OwnedLabel.gameObject.SetActive(false);
					m_Button.image.sprite = m_DefaultSprite;
					break;
				}

				case StateFlags.Selected :
				{
					foreach (var selectedItem in m_SelectedElements)
					{
						selectedItem.gameObject.SetActive(true);
					}

                    m_Arena.color = Color.white;
                    m_EntryFrame.color = Color.white;

                    m_OwnedLabel.gameObject.SetActive(false);
					m_Button.image.sprite = m_SelectedSprite;
					break;
				}

				case StateFlags.Owned :
				{
					foreach (var selectedItem in m_SelectedElements)
					{
						selectedItem.gameObject.SetActive(false);
					}

                    m_Arena.color = Color.gray;
                    m_EntryFrame.color = Color.gray;

                    m_OwnedLabel.gameObject.SetActive(true);
                    m_Button.image.sprite = m_OwnedSprite;
					break;
				}

				// Both flags at once keep the gray tint and owned label of Owned but use the
				// selected sprite, not the owned one.
				case StateFlags.Selected | StateFlags.Owned :
				{
					foreach (var selectedItem in m_SelectedElements)
					{
						selectedItem.gameObject.SetActive(true);
					}

                    m_Arena.color = Color.gray;
                    m_EntryFrame.color = Color.gray;

                    m_OwnedLabel.gameObject.SetActive(true);
					m_Button.image.sprite = m_SelectedSprite;
					break;
				}

                // Any other flag combination leaves the current visuals as they are.
                default :
                {
                    break;
                }
			}
		}
    }
}
