/*
 * Allows a transition when the player's own grid still has a cell that is unattacked and has no
 * ship, stopping at the first match. A grid whose cells are all attacked or all hold ships fails.
 */
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class HasUnattackedAndEmptyCellTransitionRule : IStateTransitionRule
    {
		public bool Check(Game game, GamePlayer player, params object[] args)
        {
            Grid ownGrid = player.grid;
            for (int i = 0; i < ownGrid.cellList.Length; i++)
            {
                Cell cell = ownGrid.cellList[i];
                if (cell.state == Cell.State.UNATTACKED && cell.ship == null)
                    return true;
            }
            return false;
		}
		public EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasUnattackedAndEmptyCellTransitionRule;
		}
	}
}
