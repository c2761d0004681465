/*
 * Shows one end-of-game statistic row: fills three text labels with the statistic's name, the
 * player's value and the opponent's value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.Prototyping
{
    public class EndGameStat : MonoBehaviour
    {

        [SerializeField]
        private Text m_Stat;

        [SerializeField]
        private Text m_You;

        [SerializeField]
        private Text m_Opponent;

        public void Show(string stat, string you, string opponent)
        {
            m_Stat.text = stat;

            m_You.text = you;

            m_Opponent.text = opponent;
        }
    }
}
