using Battleship.Data;
using Battleship.GameLogic.Player;

namespace Battleship.GameLogic.Rules
{
	class AIRadarRules : IStateTransitionRule
	{
		public bool Check(Game game, GamePlayer player, params object[] args)
		{
			if (player.logicType != GamePlayer.ELogicType.AI)
				return true;
			AIPlayerLogic AILogic = (AIPlayerLogic)player.Logic;
			
			// Normal and Hard AIs skip radar while they still have known enemy cells to follow; an
			// Easy AI may always use it.
			if (AILogic.aiDiff != AIPlayerLogic.EAIDifficulty.Easy && AILogic.reasoning.enemyCells.Count > 0)
			{
				return false;
			}
			return true;
		}
		public EStateTransitionErrorCode GetErrorCode()
		{
			return EStateTransitionErrorCode.AIRadarRules;
		}
	}
}
