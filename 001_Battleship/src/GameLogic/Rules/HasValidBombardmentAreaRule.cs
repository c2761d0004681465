/*
 * Allows a transition when the bombardment pattern built from the named ability fits at least one
 * spot on the opponent's grid. ABombardmentState's location search judges every opponent cell, and
 * the ability is looked up again on each check.
 */
using System.Collections.Generic;
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class HasValidBombardmentAreaRule : IStateTransitionRule
    {
        string m_AbilityId;
        public HasValidBombardmentAreaRule(string abilityId)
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
            List<Cell> validLocation = Player.States.ABombardmentState.HasValidBombardmentLocation(game, player, bombPattern, opponentGrid.cellList);
            return validLocation.Count > 0;
		}
		public EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasValidBombardmentAreaRule;
		}
	}
}
