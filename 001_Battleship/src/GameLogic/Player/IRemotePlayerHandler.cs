using Battleship.Data.Action;

namespace Battleship.GameLogic.Player
{
	/// <summary>
	/// Carries action chains between this game and a remote opponent.
	/// </summary>
	public interface IRemotePlayerHandler
	{
		void Init(params object[] args);
		void OnAction(System.Action<GameAction[]> callback);
		void Notify(GameAction[] actionChain);
	}
}
