/*
 * Base class for one step of a player's turn. It holds the game and the player, and gives empty or
 * negative defaults for every hook, so a subclass overrides only what it needs. On entry it queues
 * a grid switch on the shared feedback controller, aimed at the player's own grid or the
 * opponent's.
 */
using UnityEngine;
using Battleship.Data;

namespace Battleship.GameLogic.Player.States
{
    public abstract class PlayerState
    {
        protected Game m_Game;
        protected GamePlayer m_Player;
        public PlayerState(Game game, GamePlayer player)
        {
            m_Game = game;
            m_Player = player;
        }
        public virtual void Enter()
        {
            // ShowOwnGrid picks the grid, so a subclass changes which grid appears on entry by
            // overriding it rather than Enter.
            if (ShowOwnGrid())
                FeedbackController.Instance.Append(new FeedbackSwitchGrid(m_Game, m_Player.playerId, 
                    false));
            else
                FeedbackController.Instance.Append(new FeedbackSwitchGrid(m_Game, 
                    m_Game.GetOpponentForPlayer(m_Player.playerId).playerId, false));
        }
        public virtual bool Update()
        {
            return true;
        }
        public virtual void Accept()
        {
        }
        public virtual void Cancel()
        {
        }
        public virtual Sprite GetIcon()
        {
            return null;
        }
        public virtual string GetInstructions()
        {
            return string.Empty;
        }
        public virtual bool IsAcceptAvailable()
        {
            return false;
        }
        public virtual bool IsCancelAvailable()
        {
            return false;
        }
        public virtual void Exit()
        {
        }

        /// <summary>
        /// The default is false, so a state that doesn't override this shows the opponent's grid.
        /// </summary>
        public virtual bool ShowOwnGrid()
        {
            return false;
        }
    }
}
