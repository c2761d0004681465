/*
 * Builds the feedback that plays when a turn begins. A queue optionally fades the gameplay menu
 * out, shows the opponent's grid, switches both player banners, shows or hides the player
 * interface, plays the turn banner and fades the menu back in. That queue is grouped in a list
 * with an optional energy reward feedback. Tutorial lessons may follow the list.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.UI.MenuSystem;
using FENLEREN;

namespace Battleship
{
	public class FeedbackStartTurn : FeedbackQueue
	{
		private Game								m_Game;

		private Menu								m_GameplayMenuInstance;

		public FeedbackStartTurn(Game game, GamePlayer player, bool menuFadeOut)
		{
			m_Game = game;

			m_GameplayMenuInstance = MenuManager.Instance.GetMenu<GameplayMenu>();
			
			string playerId = player.playerId;
			string opponentId = m_Game.GetOpponentForPlayer(playerId).playerId;
			
			FeedbackList list = new FeedbackList();
			FeedbackQueue queue = new FeedbackQueue();
			
			if (menuFadeOut)
			{
				queue.Add (new FeedbackMenuFade(m_GameplayMenuInstance, 1f, 0f, 0.25f));
			}

			queue.Add(new FeedbackSwitchGrid(m_Game, opponentId, false));
			queue.Add(new FeedbackSwitchPlayerBanner(m_Game, playerId, true));
			queue.Add(new FeedbackSwitchPlayerBanner(m_Game, opponentId, false));
			// The interface is shown only when the player whose turn starts is the local player.
			queue.Add(new FeedbackShowPlayerInterface(game, game.GetLocalPlayer().playerId == player.playerId));

			// The energy reward exists only in Commanders mode for the local player. The same
			// instance is handed to the banner, which starts it, and is also added to the list so
			// its own updates run.
			FeedbackRewardEnergyTurn energyRewardfeedback = null;
			if(game.GameModifiers.GameMode == EGameMode.Commanders)
			{
				if(game.GetLocalPlayer() == player)
				{
					energyRewardfeedback = new FeedbackRewardEnergyTurn(player.Energy);
				}
			}
			
			// This flag comes from game.currentPlayerTurn, not from the player argument, so the
			// banner depends on the game state already pointing at the new turn.
			FeedbackTurnBanner banner = new FeedbackTurnBanner(m_Game.currentPlayerTurn == m_Game.GetLocalPlayer().playerId, energyRewardfeedback, this.m_Game.GameModifiers.GameMode);
			queue.Add(banner);
			queue.Add(new FeedbackMenuFade(m_GameplayMenuInstance, 0f, 1f, 0.25f));


			list.Add(queue);

			if(energyRewardfeedback!= null)
			{
				list.Add(energyRewardfeedback);
			}

			// The list goes into this queue before any lessons, so lessons are added after the
			// whole turn-start animation.
			Add(list);

			if (game.currentPlayerTurn == game.GetLocalPlayer().playerId)
			{
				if (game.GameModifiers.Variation == EVariation.VsAI &&
				    m_Game.currentTurn > 0)
				{
					if (m_Game.GameModifiers.GameMode == EGameMode.Commanders)
					{
						this.Add(new FeedbackFTUELesson(FTUE.EFTUEIds.Abilities));
						this.Add(new FeedbackFTUELesson(FTUE.EFTUEIds.Energy));

						// This requires the fleet to hold at least five ships and the fifth ship
						// to have at least one ability.
						if (player.Energy >= player.GetCostForAbility(player.fleet[4].abilities[0]))
						{
							this.Add(new FeedbackFTUELesson(FTUE.EFTUEIds.UniqueAbility));
						}
					}
				}
			}
		}
	}
}
