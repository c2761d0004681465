/*
 * One row in a friend invite list. It shows a name and avatar, labels its button as invite or
 * sent, and passes its id to the callback given to Init when the button is clicked.
 */
using System;
using UnityEngine;
using FENLEREN;
using UnityEngine.UI;
using TMPro;

namespace Battleship.UI {
    public class FBFriendEntry : MonoBehaviour {
        [SerializeField]
        private Image m_Avatar;
        [SerializeField]
        private TextMeshProUGUI m_NameLabel;

        private Action<string> m_OnEntryClicked;
        private Button m_InviteButton;

        private string m_Id;
        private bool m_WasInvited;

        void Awake() {
            // The first Button among the children is the invite button. Awake must run before
            // Init, which reads it.
            m_InviteButton = GetComponentInChildren<Button>();
            m_InviteButton.onClick.AddListener(_OnEntryClicked);
        }

        public void Init(string id, string name, Sprite avatar, Action<string> cb, bool wasInvited = false) {
            m_Id = id;
            m_Avatar.sprite = avatar;
            m_NameLabel.text = Utils.StandardizeFBDisplayName(name, 15);
            m_OnEntryClicked = cb;
            m_WasInvited = wasInvited;

            _Setup();
        }

        void _Setup() {
            var inviteLabel = m_InviteButton.GetComponentInChildren<TextMeshProUGUI>();
            inviteLabel.text = Utils.GetTranslation("Invite Friends/Button/" + (m_WasInvited ? "Sent" : "Invite"));
        }

        private void _OnEntryClicked() {
            if(m_OnEntryClicked != null) {
                m_OnEntryClicked(m_Id);
            }
        }

        /// <summary>
        /// Drops the callback and the button's listeners so the destroyed row no longer reaches its
        /// owner.
        /// </summary>
        void OnDestroy() {
            m_OnEntryClicked = null;
            m_InviteButton.onClick.RemoveAllListeners();
            m_InviteButton = null;
        }
    }
}
