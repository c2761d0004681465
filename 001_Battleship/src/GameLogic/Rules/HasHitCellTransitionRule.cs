/*
 * Allows a transition when any cell of the opponent's grid is in the HIT state, stopping at the
 * first one found. HIT_DECOY cells don't count.
 */
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class HasHitCellTransitionRule : IStateTransitionRule
    {
		public bool Check(Game game, GamePlayer player, params object[] args)
        {
			Grid opponentGrid = game.GetOpponentForPlayer(player.playerId).grid;
			for (int i = 0; i < opponentGrid.cellList.Length; i++)
			{
				if (opponentGrid.cellList[i].state == Cell.State.HIT)
					return true;
			}
			return false;
		}
		public EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasHitCellTransitionRule;
		}
	}
}
