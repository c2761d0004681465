/*
 * A one-shot feedback that shows or hides a player's banner. It picks the local player's view or
 * the opponent view by comparing ids.
 */
using Battleship.Data;

namespace Battleship
{
	public class FeedbackSwitchPlayerBanner : Feedback.IFeedback
	{
		private Game 				m_Game;

		private string 				m_PlayerId;

		private bool 				m_State;

		public FeedbackSwitchPlayerBanner(Game game, string playerId, bool state)
		{
			this.m_Game = game;
			this.m_PlayerId = playerId;
			this.m_State = state;
		}

		public bool IsFinished()
		{
			return true;
		}

		public void OnEnd()
		{

		}

		public void OnStart()
		{
			// Any id other than the local player's goes to the opponent view, including an id that
			// matches neither player.
			if (this.m_PlayerId == this.m_Game.GetLocalPlayer ().playerId) 
			{
				this.m_Game.UIGameView.PlayerView.ShowBanner (this.m_State);
			} 
			else 
			{
				
				this.m_Game.UIGameView.OpponentView.ShowBanner (this.m_State);
			}
		}

		public void OnUpdate()
		{

		}
	}
}
