/*
 * Allows a transition when the player holds the ability named at construction and has at least its
 * cost in energy. The cost is asked of the player, not read from the ability.
 */
using UnityEngine;
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class HasEnergyForAbilityTransitionRule : IStateTransitionRule
    {
        string m_AbilityId;
        public HasEnergyForAbilityTransitionRule(string abilityId)
        {
            m_AbilityId = abilityId;
        }
		public bool Check(Game game, GamePlayer player, params object[] args)
        {
            Ability ability = player.FindAbility(m_AbilityId);
            // A player without the ability fails before any cost is computed.
            if (ability == null)
                return false;
            int num = player.GetCostForAbility(ability);
            return num <= player.Energy;
		}
		public EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasEnergyForAbilityTransitionRule;
		}
	}
}
