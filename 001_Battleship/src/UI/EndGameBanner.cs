/*
 * Shows the victory or defeat banner at the end of a match, with its translated text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FENLEREN;

namespace Battleship.UI {
    public class EndGameBanner : MonoBehaviour {
        [SerializeField]
        private Transform m_VictoryBanner;
        [SerializeField]
        private Transform m_DefeatBanner;

        private bool m_PlayerWin;

        /// <summary>
        /// Follows the flag from the latest Init, so it returns the banner that Init activated.
        /// </summary>
        public Transform Banner { get { return m_PlayerWin ? m_VictoryBanner : m_DefeatBanner; } }

        public void Init(bool playerWin) {
            m_PlayerWin = playerWin;
            // The first TextMeshProUGUI under the chosen banner gets the "YouWin" or "YouLost"
            // translation.
            var textLabel = playerWin ? m_VictoryBanner.GetComponentInChildren<TextMeshProUGUI>() : m_DefeatBanner.GetComponentInChildren<TextMeshProUGUI>();
            textLabel.text = Utils.GetTranslation("Battle/Text/" + (playerWin ? "YouWin" : "YouLost"));

            m_VictoryBanner.gameObject.SetActive(playerWin);
            m_DefeatBanner.gameObject.SetActive(!playerWin);
        }
    }
}
