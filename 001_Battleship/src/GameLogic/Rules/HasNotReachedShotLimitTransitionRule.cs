/*
 * Limits single shots to one per turn. It hands the single-shot type id and a limit of 1 to the
 * base counter and ignores any args given.
 */
using Battleship.Data;
using Battleship.Data.Action;

namespace Battleship.GameLogic.Rules
{
    class HasNotReachedShotLimitTransitionRule : HasNotReachedActionLimitStateTransitionRule
    {
		public override bool Check(Game game, GamePlayer player, object[] args)
        {
            return base.Check(game, player, new object[] { ActionSingleShot.TYPE_ID, 1});
		}
		public override EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasNotReachedShotLimitTransitionRule;
		}
	}
}
