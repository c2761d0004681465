/*
 * Popup that wires its continue and end buttons to caller callbacks, each called with the game it
 * was shown for. Every Show call adds another listener to each button.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;
using Battleship.Data.Action;
using System;

namespace Battleship.Prototyping
{
    public class OpponentForfeitedPopup : MonoBehaviour
    {

        [SerializeField]
        private Button m_ContinueButton;

        [SerializeField]
        private Button m_EndGameButton;


        public void Show(Game game, Action<Game> continueGame, Action<Game> endGame)
        { 
            m_ContinueButton.onClick.AddListener(() => { continueGame(game); });

            m_EndGameButton.onClick.AddListener(() => { endGame(game); });
        }

    }
}
