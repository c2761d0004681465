/*
 * A serialisable torpedo action spends the player's ability energy and then attacks opponent cells
 * one by one. It starts at a start coord and moves by a fixed step until the grid has no cell at
 * the next coord or the torpedo strikes something. Each visited coord and its prior state are
 * stored in parallel arrays, which Undo uses to revert changed cells and refund the cost. Unlike
 * the surgical strike, its rules check no target cell. base.Do runs last, so chained consequences
 * follow all the attacks.
 */
using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using UnityEngine;

namespace Battleship.Data.Action
{
    /// <summary>
    /// A torpedo launched from a border cell of the opponent's grid along a direction. It runs
    /// over every cell of the lane and stops at the first ship (or decoy) it strikes.
    /// </summary>
    [Serializable]
    public class ActionTorpedo : GameAction
    {
        /// <summary>
        /// Passed to the base constructor as the action's type string carried in the serialised
        /// JSON.
        /// </summary>
        [NonSerialized]
        public static string TYPE_ID = "TP";

        [SerializeField]
        public Ability m_Ability;
        [SerializeField]
        public Coord m_TargetCoord;         // Start cell, on the border.
        [SerializeField]
        public Coord m_Direction;           // Unit step of the run.
        [SerializeField]
        public Coord[] m_AttackedCoords;    // Cells the torpedo ran over, in travel order.
        [SerializeField]
        public Cell.State[] m_PreviousCellStates;

        public ActionTorpedo()
        {
        }

        public ActionTorpedo(string pid, Ability ability, Coord start, Coord direction)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoord = start;
            m_Direction = direction;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionTorpedo>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionTorpedo);
        }

        public static GameAction CreateInstance(string pid, params object[] args)
        {
            // The args must be the Ability, then the start Coord, then the direction Coord, in
            // that order.
            return new ActionTorpedo(pid, (Ability)args[0], (Coord)args[1], (Coord)args[2]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
            // During a replay the usage-limit rule is left out of the list, so CanDo does not
            // check it.
            if (!game.GameModifiers.IsReplay)
            {
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
            }
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode code = CanDo(game);

            if (code == EActionErrorCode.NoError)
            {
                GamePlayer player = game.GetPlayerById(playerId);
                GamePlayer opponent = game.GetOpponentForPlayer(playerId);
                Grid grid = opponent.grid;

                // Both energies are captured before the cost is deducted and are handed to the
                // feedback.
                int previousPlayerEnergy = player.Energy;
                int previousOpponentEnergy = opponent.Energy;
                int cost = player.GetCostForAbility(m_Ability);
                player.Energy -= cost;

                List<Coord> attackedCoords = new List<Coord>();
                List<Cell.State> previousCellStates = new List<Cell.State>();

                // The walk ends when the grid's indexer returns null for the next coord. Example:
                // starting at (0,3) with direction (1,0), the torpedo visits (0,3), (1,3), (2,3)
                // and so on along row 3.
                for (Coord coord = m_TargetCoord; grid[coord] != null; coord += m_Direction)
                {
                    // The state is recorded before the attack so Undo can tell whether this cell
                    // changed.
                    Cell.State previous = grid[coord].state;
                    attackedCoords.Add(coord);
                    previousCellStates.Add(previous);

                    Cell.State state = ActionUtils.AttackCell(game, this, playerId, coord, triggerChainedActions, GamePlayer.EState.Torpedo);
                    // The torpedo stops only when this attack newly produced a hit, a broken
                    // shield or a hit decoy. It continues past misses, exploded mines and cells
                    // AttackCell left alone, including cells that were already hit. Example: an
                    // unattacked ship at (2,3) becomes HIT, so the attacked coords are [(0,3),
                    // (1,3), (2,3)].
                    if (state != previous && (state == Cell.State.HIT || state == Cell.State.BROKEN_SHIELD || state == Cell.State.HIT_DECOY))
                    {
                        break;
                    }
                }

                // The arrays keep the travel order and also include the cell that stopped the
                // torpedo.
                m_AttackedCoords = attackedCoords.ToArray();
                m_PreviousCellStates = previousCellStates.ToArray();

                FeedbackController.Instance.Append(new FeedbackTorpedo(game, this, previousPlayerEnergy, previousOpponentEnergy, cost));

                base.Do(game, triggerChainedActions);
            }
            else
            {
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), code.ToString());
            }
        }

        public override void Undo(Game game)
        {
            Grid grid = game.GetOpponentForPlayer(playerId).grid;
            // A cell is reverted only if its state now differs from the recorded one.
            for (int i = 0; i < m_AttackedCoords.Length; i++)
            {
                if (grid[m_AttackedCoords[i]].state != m_PreviousCellStates[i])
                {
                    grid[m_AttackedCoords[i]].UndoAttack();
                }
            }

            GamePlayer player = game.GetPlayerById(playerId);
            // The refund is read again from the player's current cost for the ability.
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            return "fired a torpedo";
        }
    }
}
