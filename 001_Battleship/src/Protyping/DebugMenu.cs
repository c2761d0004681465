/*
 * Debug panel. On Start it hides its parent object, and its EndGame action ends the current game
 * through GameController only when a game exists.
 */
using UnityEngine;
using UnityEngine.UI;

using FENLEREN;
using FENLEREN.UI;

using Battleship.Data;
using Battleship.UI;

namespace Battleship.Protyping
{
    public class DebugMenu : MonoBehaviour
    {
        public GameObject m_SetupMenu;

        [SerializeField]
        private Button m_EndGameButton;

        private void Start()
        {
            transform.parent.gameObject.SetActive(false);
        }

        public void EndGame()
        {
            if (GameController.Instance.GetGame() != null)
            {
                GameController.Instance.EndGame();
            }
        }
    }
}
