/*
 * One display row for an ability: name, icon and regular cost, plus a calculated cost and an arrow
 * that appear only when the calculated cost differs from the regular one.
 */
using FENLEREN.Debugging;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Battleship.UI
{
    public class AbilityCost : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_NameLabel;

        [SerializeField]
        private TextMeshProUGUI m_RegularCostLabel;

        [SerializeField]
        private TextMeshProUGUI m_CalculatedCostLabel;

        [SerializeField]
        private Image m_AbilityIcon;

        [SerializeField]
        private Image m_ArrowIcon;

        private string m_AbilityId;

        private string m_RegularCost;

        public string AbilityId
        {
            get { return m_AbilityId; }
        }

        /// <summary>
        /// Stores the regular cost string for later comparison, and starts with the calculated
        /// label empty and the arrow hidden.
        /// </summary>
        public void Init(string abilityId, string name, Sprite icon, string initialCost)
        {
            m_AbilityId = abilityId;

            m_NameLabel.text = name;

            m_RegularCost = initialCost;
            m_RegularCostLabel.text = initialCost;

            m_AbilityIcon.sprite = icon;

            m_CalculatedCostLabel.text = string.Empty;
            m_ArrowIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Compares strings, not numbers. Example: with regular cost "5", UpdateCost("3") shows "3"
        /// and the arrow, while UpdateCost("5") blanks the label and hides the arrow.
        /// </summary>
        public void UpdateCost(string calculatedCost)
        {
            m_CalculatedCostLabel.text = (calculatedCost == m_RegularCost) ? string.Empty : calculatedCost;
            m_ArrowIcon.gameObject.SetActive(calculatedCost != m_RegularCost);
        }
    }
}
