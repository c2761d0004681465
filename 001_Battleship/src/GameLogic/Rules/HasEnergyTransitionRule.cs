/*
 * Allows a transition while the player's energy is at least the fixed amount given at
 * construction. For example, a requirement of 2 passes with exactly 2 energy.
 */
using UnityEngine;
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class HasEnergyTransitionRule : IStateTransitionRule
    {
        int m_Required;
        public HasEnergyTransitionRule(int required)
        {
            m_Required = required;    
        }
		public bool Check(Game game, GamePlayer player, params object[] args)
        {
            return player.Energy >= m_Required;
		}
		public EStateTransitionErrorCode GetErrorCode()
        {
			return EStateTransitionErrorCode.HasEnergyTransitionRule;
		}
	}
}
