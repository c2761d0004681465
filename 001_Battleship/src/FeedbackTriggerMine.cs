/*
 * Plays the result of a mine triggered on the acting player's own grid. The queue switches to that
 * grid with a sound and a 1 s wait, plays the reaction and banner, and runs attack feedback for
 * each mine location credited to the opponent. It then applies hit point loss, waits 1 s and
 * switches back. OnStart disables the local controls while this runs when the local player is
 * current, and OnEnd enables them again.
 */
using Battleship.Audio;
using Battleship.View;
using Battleship.Data;
using Battleship.Data.Action;
using FENLEREN.Debugging;

namespace Battleship
{
	public class FeedbackTriggerMine : FeedbackList
	{
		private Game 						m_Game;
		
		private ActionTriggerMine	 		m_Action;

		public FeedbackTriggerMine(Game game, ActionTriggerMine action, int playerEnergyBeforeAction) 
		{
			m_Game = game;
			m_Action = action;

			string playerId = action.playerId;
			string opponentId = game.GetOpponentForPlayer(playerId).playerId;
			string current = game.GetCurrentPlayer().playerId;

			M.Log ("FeedbackTriggerMine", playerId + " " + opponentId + " " + current);

			// Mine damage is read from the acting player's grid, while each cell is reported as
			// attacked by opponentId.
			Grid localGrid = game.GetPlayerById(action.playerId).grid;
			
			FeedbackQueue queue = new FeedbackQueue();
			queue.Add(new FeedbackSwitchGrid(game, playerId, false));
			queue.Add(new FeedbackSoundEffect(EAudioFile.SoundOpponentsGridSwitching, true));
			queue.Add(new FeedbackWait(1));

			int shipHits = 0;

			// The running total starts from the acting player's energy before the action and rises
			// by one per HIT location.
			int cumulativeEnergy = playerEnergyBeforeAction;

			for (int i = 0; i < action.m_Locations.Length; i ++)
			{
				Cell.State state = localGrid[m_Action.m_Locations[i]].state;
				
				if (state == Cell.State.HIT)
				{
					cumulativeEnergy += 1;
					shipHits += 1;
				}
				
				// The reaction and banner are added just before the last location's attack
				// feedback, using the hit count of all locations.
				if (i == action.m_Locations.Length - 1)
				{
					queue.Add(new FeedbackReaction(m_Game, shipHits > 0, 0.25f, 1));
					queue.Add(new FeedbackShotBanner(m_Game, shipHits > 0, 0.25f, opponentId));
				}

				queue.Add(new FeedbackCellAttacked(game, opponentId,
				                                   	m_Action.m_Locations[i],
                                                   m_Action.m_PreviousCellStates [i], cumulativeEnergy));
			}
			
			if (shipHits > 0)
			{
				// The opponent of opponentId is the acting player, whose ships lose the hit
				// points.
				queue.Add(new FeedbackLoseHitPoints(m_Game, game.GetOpponentForPlayer(opponentId), shipHits));
			}
			queue.Add(new FeedbackWait(1));
			queue.Add(new FeedbackSwitchGrid(game, opponentId, false));
			
			Add(queue);
		}

		public override void OnEnd()
		{
			M.Log("FeedbackTriggerMine", "OnEnd");

			GamePlayer player = m_Game.GetLocalPlayer();
			
			// Controls are restored only when the local player is current and has a Logic object,
			// mirroring the check in OnStart.
			if (player == m_Game.GetCurrentPlayer() && player.Logic != null)
			{
				UIPlayerInterface ui = player.Logic.GetUIPlayerInterface();
				ui.SetAbilityButtonsState(true);
				ui.ForceEndTurnButtonState(true);
				ui.SetActionPanelState(true);
			}

			base.OnEnd ();
		}

		public override void OnStart()
		{
			GamePlayer player = m_Game.GetLocalPlayer();

            if (player == m_Game.GetCurrentPlayer() && player.Logic != null)
            {
                UIPlayerInterface ui = player.Logic.GetUIPlayerInterface();
                ui.SetAbilityButtonsState(false);
                ui.ForceEndTurnButtonState(false);
                ui.SetActionPanelState(false);
            }

			base.OnStart ();
		}


	}
}
