/*
 * Makes child toggles, inactive ones included, act as one choice: a press turns on the toggle with
 * that name and turns the rest off.
 */
using UnityEngine;

namespace Battleship.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        private Toggle[] m_ToggleButtons;

        private void Awake()
        {
            m_ToggleButtons = GetComponentsInChildren<Toggle>(true);

            for (var i = 0; i < m_ToggleButtons.Length; i++)
            {
                m_ToggleButtons[i].OnValueChanged.AddListener(_OnToggleButtonPressed);
            }
        }

        /// <summary>
        /// Matching is by GameObject name. Pressing a toggle that is already on flips it off, and
        /// this handler then sets it back on.
        /// </summary>
        private void _OnToggleButtonPressed(string toggleName)
        {
            for (var i = 0; i < m_ToggleButtons.Length; i++)
            {
                m_ToggleButtons[i].IsOn = toggleName.Equals(m_ToggleButtons[i].name);
            }
        }
    }
}
