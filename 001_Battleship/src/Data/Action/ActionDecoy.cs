/*
 * Turns chosen empty cells on the acting player's own grid into decoys. BuildRules caps the
 * required decoy count at the smaller of the accuracy value and the number of unattacked own
 * cells. It also requires each target to be unattacked and empty, plus the turn, energy, fleet and
 * usage checks. Do pays the cost and sets each target's state to DECOY. Undo sets the targets back
 * to UNATTACKED, which is the state the rules demanded before Do, and refunds the cost.
 */
using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using UnityEngine;

namespace Battleship.Data.Action
{
    [System.Serializable]
    public class ActionDecoy : GameAction
    {
        [System.NonSerialized]
        static public new string TYPE_ID = "DC";

        [SerializeField]
        public Ability m_Ability;
        [SerializeField]
        public Coord[] m_TargetCoords;

        public ActionDecoy()
        {
        }

        public ActionDecoy(string pid, Ability ability, Coord[] coords)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoords = coords;
        }

        // Serialising and deserialising.
        public new static GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionDecoy>(json);
        }

        public new static string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionDecoy);
        }

        // Static constructor.
        public new static GameAction CreateInstance(string pid, params object[] args)
        {
            // args must hold an Ability and then a Coord array; a missing entry or a wrong type
            // throws.
            return new ActionDecoy(pid, (Ability)args[0], (Coord[])args[1]);
        }

        public override void BuildRules(Game game) 
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            // Example: accuracy 3 with only 2 unattacked cells gives a limit of 2; with 10
            // unattacked cells it stays 3.
            int numTargets = m_Ability.accuracy;
            // The required number of decoys is capped by the number of unattacked cells left.
            int currentTargets = game.GetPlayerById(playerId).grid.GetNumCellsWithState(Cell.State.UNATTACKED);
            if(numTargets > currentTargets)
            {
                numTargets = currentTargets;
            }
            // The number of targets is compared against this capped count.
            m_Rules.Add(new GameRule(new CoordLimitMatchedRule(), m_TargetCoords, numTargets));
            
            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                // Both checks run for each target, so a restored cell returns to the UNATTACKED
                // state it had before Do.
                m_Rules.Add(new GameRule(new OwnCellMustBeUnattackedRule(), m_TargetCoords[i]));
                m_Rules.Add(new GameRule(new OwnCellMustBeEmptyRule(), m_TargetCoords[i]));
            }
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
            if (!game.GameModifiers.IsReplay)
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode code = base.CanDo(game);
			if(code == EActionErrorCode.NoError)
			{
                GamePlayer player = game.GetPlayerById(playerId);

                // Pay for ability.
                player.Energy -= player.GetCostForAbility(m_Ability);

                // Turn the target cells into decoys.
                for (int i = 0; i < m_TargetCoords.Length; i++)
                {
                    // The lookup uses the player's own grid, matching the rules above.
                    Cell cell = game.GetPlayerById(playerId).grid[m_TargetCoords[i]];
                    cell.state = Cell.State.DECOY;
                }
                
                base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), code.ToString());
			}
        }

        public override void Undo(Game game)
        {
            // The acting player's own grid, the same grid Do changed.
            Grid grid = game.GetPlayerById(playerId).grid;

            for (int i = 0; i < m_TargetCoords.Length; i ++)
            {
                // Restores UNATTACKED, which the rules required each target to have before Do.
                grid[m_TargetCoords[i]].state = Cell.State.UNATTACKED;
            }

            // Refund the energy cost for the ability.
            GamePlayer player = game.GetPlayerById(playerId);
            // The refund is recomputed at undo time, so it matches the payment only if the cost is
            // unchanged.
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            // Fixed English text, not translated.
            return "placed decoys";
        }
    }
}
