/*
 * Builds a feedback queue that pulses the state icon of the local player's UI, scaling it to 1.5
 * and back over 0.35 s each way. The queue stays empty when another player acted.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.UI;

namespace Battleship {
	public class FeedbackActionPlayerPanel : FeedbackQueue
	{
		public FeedbackActionPlayerPanel(Game game, Battleship.Data.Action.ActionSingleShot action)
		{
            GamePlayer localPlayer = game.GetLocalPlayer();
            GamePlayer actionPlayer = game.GetPlayerById(action.playerId);

            if (localPlayer == actionPlayer)
            {
                var sprite = localPlayer.Logic.GetUIPlayerInterface().stateIcon;
                Add(new FeedbackPulseImage(sprite, .35f, 1.5f));

            }

		}
	}
}
