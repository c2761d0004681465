using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
	/// <summary>
	/// A condition a player must meet to enter a state; GetErrorCode tells which rule refused.
	/// </summary>
	public interface IStateTransitionRule
	{
		bool Check(Game game, GamePlayer player, params object[] args);
		EStateTransitionErrorCode GetErrorCode();
	}
}
