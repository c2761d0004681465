/*
 * Argument objects passed to Menu<T>.Open and read back in Setup by casting m_BaseArgs with as,
 * which gives null for a different subclass.
 */
namespace Battleship.UI.MenuSystem
{
	public abstract class Args
	{

	}
	public class PopupArgs : Args
	{
		public string header;
		public string body;

		public PopupArgs(string h, string b)
		{
			header = h;
			body = b;
		}
	}
	
	/// <summary>
	/// The defaults describe a Commanders game against the AI with nothing selected yet.
	/// </summary>
	public class MenuArgs : Args
	{
		public Data.EGameMode SelectedGameMode = Data.EGameMode.Commanders;
		public Data.EVariation SelectedVariation = Data.EVariation.VsAI;
		public string SelectedArenaId = null;
		public string SelectedCommanderId = null;
		public string SelectedOpponentCommanderId = null;
		public Data.OpponentInfo OpponentInfo = null;
		public string LobbyCode = null;
		public Data.Game Game = null;
        public float TurnTime = 0.0f;
        public bool IsRematch = false;
	}

	public class ResultsArgs : Args
	{
        public Data.Game game;
		public Data.OpponentInfo opponentInfo;

        public ResultsArgs(Data.Game g, Data.OpponentInfo oppInfo = null)
        {
            game = g;
			opponentInfo = oppInfo;
        }
	}
}
