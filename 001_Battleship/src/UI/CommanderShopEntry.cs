/*
 * Shows one commander in the shop list, using the entry id as the commander id for name, thumbnail
 * and ownership lookups. The name key and texture names use the id in upper case. The ownership
 * product id uses it in lower case with a "commander_" prefix. After Init fills the labels it
 * calls Refresh, and UpdateState turns the Selected and Owned bits into tint, owned label and
 * button sprite.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public class CommanderShopEntry : ShopEntry<CommanderShopEntry>
    {
        [SerializeField] private Image m_CommanderAvatar;
        [SerializeField] private TextMeshProUGUI m_CommanderNameLabel;

        private string m_CommanderId;

        public string CommanderId
        {
            get { return m_CommanderId; }
        }

        public override void Init(string id, Action<CommanderShopEntry> cb)
        {
            base.Init(id, cb);
            // Copied from m_Id, which base.Init has just set.
            m_CommanderId = m_Id;
            m_CommanderNameLabel.text = Utils.GetTranslation(string.Format("General/Commander/{0}", m_CommanderId.ToUpper()));
            // For the id "ab" this loads "AB_THUMB".
            m_CommanderAvatar.sprite = ResourceManager.LoadCommanderTexture(string.Format("{0}_THUMB", m_CommanderId.ToUpper()));
            Refresh();
        }

        protected override void CheckOwned()
        {
            bool isOwned = true;
            
            // Ownership is checked under "commander_" plus the lower-case id, such as
            // "commander_ab". This is the same product id the details panel buys.
            isOwned = Utils.CheckIapOwned(string.Format("commander_{0}", m_CommanderId.ToLower()));

            SetOwned(isOwned);
        }

        protected override void UpdateState()
        {
            switch (m_State)
            {
                // Unlike deal entries, commander entries have no discount badge. The four cases
                // cover flag values 0 to 3.
                case StateFlags.Default:
                    foreach (Transform tran in m_SelectedElements)
                        tran.gameObject.SetActive(false);

                    m_CommanderAvatar.color = Color.white;
                    m_EntryFrame.color = Color.white;
                    m_OwnedLabel.gameObject.SetActive(false);
                    m_Button.image.sprite = m_DefaultSprite;
                    break;
                case StateFlags.Selected:
                    foreach (Transform tran in m_SelectedElements)
                        tran.gameObject.SetActive(true);

                    m_CommanderAvatar.color = Color.white;
                    m_EntryFrame.color = Color.white;
                    m_OwnedLabel.gameObject.SetActive(false);
                    m_Button.image.sprite = m_SelectedSprite;
                    break;
                case StateFlags.Owned:
                    foreach (Transform tran in m_SelectedElements)
                        tran.gameObject.SetActive(false);

                    m_CommanderAvatar.color = Color.gray;
                    m_EntryFrame.color = Color.gray;
                    m_OwnedLabel.gameObject.SetActive(true);
                    m_Button.image.sprite = m_OwnedSprite;
                    break;
                case StateFlags.Selected | StateFlags.Owned:
                    foreach (Transform tran in m_SelectedElements)
                        tran.gameObject.SetActive(true);

                    m_CommanderAvatar.color = Color.gray;
                    m_EntryFrame.color = Color.gray;
                    m_OwnedLabel.gameObject.SetActive(true);
                    m_Button.image.sprite = m_SelectedSprite;
                    break;
            }
        }
    }
}
