/*
 * Drives a computer player's surgical strike: each Update takes the AI reasoning's
 * highest-probability cell as the target and at once tries to fire on it. The strike goes ahead
 * only when that cell's probability is at least the opponent's count of active ships; otherwise
 * the state exits without acting. A successful ExecuteAction, a cancel or an empty selection ends
 * the state through Exit, which clears the cell so Update returns true, while an action error
 * leaves it active to try again on the next Update.
 */
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using FENLEREN;
using UnityEngine;
using Grid = Battleship.Data.Grid;

namespace Battleship.GameLogic.Player.States
{
	public class ASurgicalStrikeState : PlayerState
	{
		private Cell m_SelectedCell = null;
		private bool m_Exit = false;

		public ASurgicalStrikeState(Game game, GamePlayer player) : base(game, player) {}

		public override void Enter()
		{
			base.Enter();
			
			m_Exit = false;
			Grid oppGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
		}

		private bool _DoStrike()
		{
			return true;
		}

		private void _GetStrikeCell()
		{
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_SelectedCell = GridLogic.GetRandomShootableCell(grid);

			// The cast throws unless m_Player.Logic is an AIPlayerLogic, so this state only works
			// for a computer-controlled player.
			AIPlayerLogic aiLogic = (AIPlayerLogic)m_Player.Logic;
			AIPlayerLogic.EAIDifficulty diff = aiLogic.aiDiff;
			//just go for the cell with the highest probability for now;

			int prob;
			Cell highestProbCell = aiLogic.reasoning.GetHighestProbCell(out prob);
			int numEnemyShipsActive = m_Game.GetOpponentForPlayer(m_Player.playerId).GetActiveShips().Count;
			
			// Example: with 3 active enemy ships, a top probability of 3 selects that cell, while
			// 2 calls Exit, which clears m_SelectedCell so Accept then finds null and leaves
			// without firing.
			if(prob >= numEnemyShipsActive)
			{
				m_SelectedCell = highestProbCell;
			}
			else
			{
				this.Exit();
			}

		
		}

		public override bool Update()
		{
			
			if(_DoStrike())
			{
				_GetStrikeCell();
				this.Accept();
			}
			
			return m_Exit;
		}

		public override void Accept()
		{
			if (m_SelectedCell == null)
			{
				Exit();
				return;
			}

			Ability ability = m_Player.FindAbility(ActionSurgicalStrike.TYPE_ID);
			ActionSurgicalStrike action = new ActionSurgicalStrike(m_Player.playerId, ability, m_SelectedCell.id);
			EActionErrorCode result = m_Game.ExecuteAction(action);
			if (result == EActionErrorCode.NoError)
			{
				Exit();
			}

		}

		public override bool IsAcceptAvailable() {
			return m_SelectedCell != null;
		}

		public override bool IsCancelAvailable() {
			return true;
		}

		public override void Cancel() {
			Exit();
		}

		public override void Exit() {
			m_SelectedCell = null;
			m_Exit = true;
		}

		public override string GetInstructions() {
			return "Surgical Strike: Fire on a cell. If you hit a ship, the entire ship is destroyed.";
		}

	}
}
