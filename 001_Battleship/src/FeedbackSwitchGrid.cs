/*
 * A one-shot feedback that asks the game view to show the grid of the given player id, passing the
 * force flag through.
 */
using Battleship.Data;

namespace Battleship
{
	public class FeedbackSwitchGrid : Feedback.IFeedback
	{
		private Game					m_Game;

		private string					m_DefensivePlayer;

		private bool					m_ForceDefensive;

		public FeedbackSwitchGrid(Game game, string defensivePlayerId, bool forceDefensive = false)
		{ 
			this.m_Game = game;
			this.m_DefensivePlayer = defensivePlayerId;
			this.m_ForceDefensive = forceDefensive;
		}

		public void OnStart()
		{
			this.m_Game.UIGameView.ShowGrid(this.m_DefensivePlayer, this.m_ForceDefensive);
		}

		public void OnEnd()
		{
			
		}

		public void OnUpdate()
		{
			
		}

		public bool IsFinished()
		{
			// Always finished, so a containing queue can move past it right after OnStart.
			return true;
		}
	}
}
