/*
 * Allows another single shot this turn either while none has been taken yet, or when the latest
 * single shot in the turn's record landed on a ship or a decoy. A run of hits can therefore keep
 * allowing further shots.
 */
using Battleship.Data;
using Battleship.Data.Action;

namespace Battleship.GameLogic.Rules
{
    class HasNotReachedShotLimitOrPreviousWasHitTransitionRule : HasNotReachedShotLimitTransitionRule
    {
		public override bool Check(Game game, GamePlayer player, object[] args)
        {
			bool baseRuleCheck = base.Check(game, player, args);
			if (!baseRuleCheck)
			{
				GameTurn turn = game.history.GetGameTurn(game.currentTurn);
				if (turn != null)
				{
					// Walks backwards and stops at the first single shot found, so only the latest
					// one decides. A turn without any single shot fails.
					for (int i = turn.actions.Count - 1; i >= 0; i--)
					{
						if (turn.actions[i].GetType() == typeof(ActionSingleShot))
						{
							ActionSingleShot singleShot = ((ActionSingleShot)turn.actions[i]);
							Coord coord = singleShot.m_TargetCoord;
							Cell cell = game.GetOpponentForPlayer(game.GetPlayerById(player.playerId).playerId).grid[coord];
							return ((cell.state == Cell.State.HIT) || (cell.state == Cell.State.HIT_DECOY));
						}
					}
				}
				return false;
			}
			else
				return true;
		}

		public override EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasNotReachedShotLimitOrPreviousWasHitTransitionRule;
		}
	}
}
