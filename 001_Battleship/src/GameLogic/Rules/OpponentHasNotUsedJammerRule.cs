/*
 * Blocks a transition when the previous turn's record holds an action whose type id matches the
 * string checked below. On turn 0 there is no previous turn, so the rule passes.
 */
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
    class OpponentHasNotUsedJammerRule : IStateTransitionRule
    {
        public bool Check(Game game, GamePlayer player, params object[] args)
        {
            if (game.currentTurn > 0)
            {
                GameTurn lastTurn = game.history.GetGameTurn(game.currentTurn - 1);
                for (int i = 0; i < lastTurn.actions.Count; i++)
                {
                    if (lastTurn.actions[i].type == "JM")
                        return false;
                }
            }
            return true;
        }
        public EStateTransitionErrorCode GetErrorCode()
        {
            return EStateTransitionErrorCode.OpponentHasNotUsedJammerRule;
        }
    }
}
