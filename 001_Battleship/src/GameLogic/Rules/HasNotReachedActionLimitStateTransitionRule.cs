/*
 * Counts the current turn's recorded actions whose type id equals args[0] and allows the
 * transition while that count is below args[1]. A turn with no record counts as zero.
 */
using Battleship.Data;
using Battleship.Data.Action;

namespace Battleship.GameLogic.Rules
{
    class HasNotReachedActionLimitStateTransitionRule : IStateTransitionRule
    {
		public virtual bool Check(Game game, GamePlayer player, params object[] args)
        {
            string actionId = (string)args[0];
            int limit = (int)args[1];
            int num = 0;
            GameTurn gameTurn = game.history.GetGameTurn(game.currentTurn);
            if (gameTurn != null)
            {
                for (int i = 0; i < gameTurn.actions.Count; i++)
                {
                    // Matches on the string type id, unlike the action-side limit rules, which
                    // match on runtime type.
                    if (gameTurn.actions[i].type == actionId)
                        num++;
                }
            }
            return num < limit;
		}
		public virtual EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasNotReachedActionLimitStateTransitionRule;
		}
	}
}
