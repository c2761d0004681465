/*
 * Lets an AI player pass only when its highest cell score is at least the number of the opponent's
 * active ships; human players always pass.
 */
using Battleship.Data;
using Battleship.GameLogic.Player;

namespace Battleship.GameLogic.Rules
{
	class AISurgicalStrikeRules : IStateTransitionRule
	{
		public bool Check(Game game, GamePlayer player, params object[] args)
		{
			if (player.logicType != GamePlayer.ELogicType.AI)
				return true;
			GamePlayer opponent = game.GetOpponentForPlayer(player.playerId);
			AIPlayerLogic AILogic = (AIPlayerLogic)player.Logic;
			AIPlayerLogic.EAIDifficulty lvl = AILogic.aiDiff;
			int AIHighestProb;
			AILogic.reasoning.GetHighestProbCell(out AIHighestProb);
			int numIntactShip = opponent.GetActiveShips().Count; 
			// For example, with 3 active enemy ships the AI needs a highest score of 3 or more.
			if (AIHighestProb >= numIntactShip)
				return true;

			return false;
		}
		public EStateTransitionErrorCode GetErrorCode()
		{
			return EStateTransitionErrorCode.AISurgicalStrikeRules;
		}
	}
}
