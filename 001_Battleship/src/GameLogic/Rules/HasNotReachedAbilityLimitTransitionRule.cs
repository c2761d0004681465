/*
 * Allows a transition while the named ability has been used fewer times this turn than its limit.
 * The limit is 1 without dynamic costs. With them, it is 1 if the fleet descriptor has the ability
 * and otherwise 0, which always fails.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.Data.Action;

namespace Battleship.GameLogic.Rules
{
    class HasNotReachedAbilityLimitTransitionRule : HasNotReachedActionLimitStateTransitionRule
    {
        string m_Ability = "SR";
        public HasNotReachedAbilityLimitTransitionRule(string ability)
        {
            m_Ability = ability;    
        }
        public override bool Check(Game game, GamePlayer player, object[] args)
        {
            int maxThisTurn = 0;
            if (!game.GameModifiers.DynamicAbilityCosts)
                maxThisTurn = 1;
            else
                maxThisTurn = player.GetFleetDescriptor().HasAbility(m_Ability) ? 1 : 0;
            // The ability id goes to the base rule as the action type id it counts, and any args
            // given are replaced.
            return base.Check(game, player, new object[] { m_Ability, maxThisTurn});
        }
		public override EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasNotReachedAbilityLimitTransitionRule;
		}
	}
}
