/*
 * Holds the Facebook button and switches its label between the connect and disconnect translations
 * according to the login state.
 */
using FENLEREN;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Battleship.UI {
    public class FacebookButton : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI m_BtnLabel;
        [SerializeField]
        private Button m_Button;

        public Button Button { get { return m_Button; } }

        public void SetLoginState(bool isLoggedIn) {
            m_BtnLabel.text = Utils.GetTranslation("General/Button/" + (!isLoggedIn ? "ConnectFacebook" : "DisconnectFacebook"));
        }
    }
}
