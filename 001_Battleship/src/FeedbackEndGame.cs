/*
 * Runs the end-of-match sequence according to whether the local player won. A loser waits, sees
 * the HUD removed, the grid switched to the opponent and the opponent's ships revealed. A winner
 * only waits one second. Both then fade the gameplay menu out and show the end banner; on end the
 * game controller ends the game and the banner object is destroyed.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Feedback;
using UnityEngine;
using Battleship.UI;
using Battleship.UI.MenuSystem;
using FENLEREN;
using Battleship.View;

namespace Battleship
{
	public class FeedbackEndGame : FeedbackQueue
	{
		private Game m_Game;
		private ActionEndGame m_Action;
		
		private FeedbackEndGameBanner m_FeedbackEndGameBanner;
		
		public FeedbackEndGame( Game game, ActionEndGame action )
		{
			m_Game = game;
			m_Action = action;
			
			Menu gameplayMenu = MenuManager.Instance.GetMenu<GameplayMenu>();
			// Any winnerId other than the local player's takes the longer reveal path.
			bool playerWon = m_Game.winnerId == m_Game.GetLocalPlayer().playerId; 

			//The winner isnt in need of this feedback
			if ( !playerWon )
			{
				Add(new FeedbackWait(2f));
				// The menu fades out for 0.25 s around the UI removal and grid switch and fades
				// back in before the ships are revealed.
				Add(new FeedbackMenuFade(gameplayMenu, 1.0f, 0.0f, 0.25f));
				Add( new FeedbackEndGameRemoveUI( m_Game ) );
				
				//Cache the opponent
				string opponentPlayerId = m_Game.GetOpponentForPlayer(m_Game.GetLocalPlayer().playerId).playerId;
				
				Add(new FeedbackSwitchGrid( m_Game, opponentPlayerId, true ));
				Add(new FeedbackMenuFade(gameplayMenu, 0.0f, 1.0f, 0.25f));
				Add(new FeedbackRevealShips( m_Game, opponentPlayerId ));
				
				Add(new FeedbackWait( 4f ));
			}
			else
			{
				Add(new FeedbackWait(1f));
			}
			
			Add(new FeedbackMenuFade(gameplayMenu, 1.0f, 0.0f, 0.25f));
			
			m_FeedbackEndGameBanner = new FeedbackEndGameBanner( playerWon );
			Add(m_FeedbackEndGameBanner);
		}

		public override void OnStart()
		{
			// Music fades to zero over one second; the end banner brings the frontend music back
			// later.
			AudioSystem.Instance.FadeMusicToValue(0f, 1f);
			
			m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage( m_Action, false );

			base.OnStart();
		}
		
		public override void OnEnd()
		{
		    GameController.Instance.EndGame();
		    
			// The banner object outlives its feedback step, so it is destroyed here and the
			// reference cleared.
			if ( m_FeedbackEndGameBanner != null )
			{
				Object.Destroy( m_FeedbackEndGameBanner.EndGameBanner.gameObject );
				m_FeedbackEndGameBanner = null;
			}
		}
		
		private class FeedbackEndGameRemoveUI : IFeedback
		{
			private bool m_Finished;
			private Game m_Game;
			
			public FeedbackEndGameRemoveUI( Game game )
			{
				m_Game = game;
			}
			
			public bool IsFinished()
			{
				return m_Finished;
			}

			public void OnEnd() {}

			/// <summary>
			/// Runs instantly: it hides the ability buttons, makes the action panel transparent and
			/// hides every menu part but the grid.
			/// </summary>
			public void OnStart()
			{
				UIPlayerInterface uiPlayerInterface = m_Game.GetLocalPlayer().Logic.GetUIPlayerInterface();

				//Remove Ability buttons (Right side ui)
				uiPlayerInterface.SetAbilityButtonsState(false);
				
				// Fade the HUD
				uiPlayerInterface.actionPanelCanvasGroup.alpha = 0;
				
				GameplayMenu gameplayMenu = MenuManager.Instance.GetMenu<GameplayMenu>();
				gameplayMenu.HideAllButGrid();
				
				m_Finished = true;
			}
			
			public void OnUpdate() {}
		}
	}
}
