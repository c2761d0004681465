/*
 * Allows a transition only while the player still has at least one intact ship, as the player's
 * own count reports.
 */
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class HasIntactShipRule : IStateTransitionRule
    {
        public bool Check(Game game, GamePlayer player, params object[] args)
        {
            return player.GetNumIntactShips() > 0;    
        }
        public EStateTransitionErrorCode GetErrorCode()
        {
            return EStateTransitionErrorCode.HasIntactShipRule;
        }
    }
}
