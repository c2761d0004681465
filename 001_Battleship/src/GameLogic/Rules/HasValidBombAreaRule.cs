/*
 * Allows a transition when the bomb pattern built from the named ability fits at least one
 * location on the opponent's grid. ABombState's location search judges every opponent cell, and
 * the ability is looked up again on each check.
 */
using System.Collections.Generic;
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class HasValidBombAreaRule : IStateTransitionRule
    {
        string m_AbilityId;
        public HasValidBombAreaRule(string abilityId)
        {
            m_AbilityId = abilityId;
        }
		public bool Check(Game game, GamePlayer player, params object[] args)
        {
            Ability bombardmentAbility = player.FindAbility(m_AbilityId);
            Coord[] bombPattern = Utils.CreatePatternFromAbility(bombardmentAbility);
            Grid opponentGrid = game.GetOpponentForPlayer(player.playerId).grid; 
            // Any non-empty list of valid locations passes; the cells themselves are not used
            // here.
            List<Cell> validLocation = Player.States.ABombState.HasValidBombLocation(game, player,bombPattern, opponentGrid.cellList);
            return validLocation.Count > 0;
		}
		public EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasValidBombAreaRule;
		}
	}
}
