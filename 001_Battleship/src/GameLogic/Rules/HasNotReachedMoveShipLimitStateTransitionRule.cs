namespace Battleship.GameLogic.Rules
{
	using Battleship.Data;
	using Battleship.Data.Action;

	/// <summary>
	/// Represents the rule to validate that the max number of game action has not been completed.
	/// </summary>
	internal class HasNotReachedMoveShipLimitStateTransitionRule : HasNotReachedActionLimitStateTransitionRule
	{
		public HasNotReachedMoveShipLimitStateTransitionRule() : base()
		{
		}

		public override bool Check(Data.Game game, GamePlayer player, object[] args)
		{
			// Ignores the caller's args and always checks the move-ship action type with a second
			// argument of zero, so callers need not pass anything.
			return base.Check(game, player, new object[] { ActionMoveShip.TYPE_ID , 0 });
		}

		public override EStateTransitionErrorCode GetErrorCode()
		{
			return EStateTransitionErrorCode.HasNotReachedMoveShipLimitStateTransitionRule;
		}
	}
}
