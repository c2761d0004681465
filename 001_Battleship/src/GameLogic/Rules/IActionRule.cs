using Battleship.Data;
using Battleship.Data.Action;

namespace Battleship.GameLogic.Rules
{
	/// <summary>
	/// A condition an action must meet before it runs; GetCode tells which rule refused.
	/// </summary>
	public interface IActionRule
	{
		bool Check(GameAction action, Game game, params object[] args);
		EActionErrorCode GetCode();
	}
}
