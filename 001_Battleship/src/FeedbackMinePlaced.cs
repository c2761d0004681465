/*
 * Feedback for a mine placement. It shows the action message in the local player's UI, plays the
 * mine sound and then runs the base list, which holds the energy-spend child added in the
 * constructor. Only when the placing player is the local player does it create a mine attachment
 * on that player's grid view at the target cell.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View;
using Battleship.View.Grid;
using UnityEngine;

namespace Battleship
{
    public class FeedbackMinePlaced : FeedbackList
    {
        private Game m_Game;
        private ActionMine m_Action;
        private int m_PlayerEnergy;
        private int m_Cost;


        public FeedbackMinePlaced(Game game, ActionMine action, int playerEnergyBeforeAction, int cost)
        {
            m_Game = game;
            m_Action = action;
            m_PlayerEnergy = playerEnergyBeforeAction;
            m_Cost = cost;
            // The spend-energy feedback is added as a child of this list at construction, from the
            // energy before the action and the cost.
            Add(new FeedbackSpendEnergy(game, action.playerId, m_PlayerEnergy, m_Cost));
        }
        public override void OnStart()
        {
            m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action);
            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundPlacingMineAbility);
            base.OnStart();
            GamePlayer placingPlayer = m_Game.GetPlayerById(m_Action.playerId);
            // The attachment is created only for the local player's own mine; an opponent's
            // placement creates none.
            if (placingPlayer == m_Game.GetLocalPlayer())
            {
                IGridView view = placingPlayer.UIGridView;
                view.attachmentFactory.CreateMineAttachment(m_Action.m_TargetCoord);
            }
        }
    }
}
