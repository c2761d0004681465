/*
 * Turns the local player's interface on or off in a single step that finishes at once.
 */
using Battleship.Data;
using Battleship.GameLogic.Player;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Feedback;

namespace Battleship
{
    public class FeedbackShowPlayerInterface : IFeedback
    {
        private Game m_Game;
        private bool m_Show;

        public FeedbackShowPlayerInterface(Game game, bool show)
        {
            m_Game = game;
            m_Show = show;
        }

        public bool IsFinished()
        {
            return true;
        }

        public void OnEnd()
        {
        }

        public void OnStart()
        {
            HumanPlayerLogic logic = m_Game.GetLocalPlayer().Logic as HumanPlayerLogic;
            // If the local player's logic is not HumanPlayerLogic, nothing changes.
            if (logic != null)
            {
                logic.SetInterfaceState(m_Show);
            }
        }

        public void OnUpdate()
        {
        }
    }
}
