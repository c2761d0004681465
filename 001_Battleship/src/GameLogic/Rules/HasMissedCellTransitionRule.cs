/*
 * Allows a transition when any opponent cell is MISS, NEAR_MISS or EXPLODED_MINE. These are the
 * same three states CellMustBeMissedOrExplodedMineRule accepts for a single target, and the scan
 * stops at the first match.
 */
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class HasMissedCellTransitionRule : IStateTransitionRule
    {
		public bool Check(Game game, GamePlayer player, params object[] args)
        {
			Grid opponentGrid = game.GetOpponentForPlayer(player.playerId).grid;
			for (int i = 0; i < opponentGrid.cellList.Length; i++)
			{
				if (opponentGrid.cellList[i].state == Cell.State.MISS ||
					opponentGrid.cellList[i].state == Cell.State.NEAR_MISS ||
					opponentGrid.cellList[i].state == Cell.State.EXPLODED_MINE)
					return true;
			}
			return false;
		}
		public EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasMissedCellTransitionRule;
		}
	}
}
