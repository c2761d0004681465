/*
 * A serialisable surgical-strike action spends the player's ability energy, attacks the chosen
 * opponent cell and then attacks every other cell of the ship found there. CreateInstance builds
 * it from an argument array. CanDo runs the rules that BuildRules lists. Do makes each attack
 * through ActionUtils.AttackCell and records each struck coord with its prior state in two
 * parallel arrays. Undo uses those arrays to revert only the cells that changed and to refund the
 * cost. Do calls base.Do last, so the chained consequences of all the attacks run only after every
 * cell has been struck.
 */
using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using UnityEngine;

namespace Battleship.Data.Action
{
    /// <summary>
    /// Strikes one opponent cell; when it strikes a ship, every other cell of that ship is struck
    /// too. The target is always the first attacked coord.
    /// </summary>
    [Serializable]
    public class ActionSurgicalStrike : GameAction
    {
        /// <summary>
        /// Passed to the base constructor as the action's type string, so the serialised JSON
        /// identifies the action as a surgical strike.
        /// </summary>
        [NonSerialized]
        public static string TYPE_ID = "ST";

        [SerializeField]
        public Ability m_Ability;
        [SerializeField]
        public Coord m_TargetCoord;
        /// <summary>
        /// Parallel to m_PreviousCellStates: entry i of one belongs with entry i of the other. Do
        /// fills both and Undo reads both.
        /// </summary>
        [SerializeField]
        public Coord[] m_AttackedCoords;
        [SerializeField]
        public Cell.State[] m_PreviousCellStates;

        public ActionSurgicalStrike()
        {
        }

        public ActionSurgicalStrike(string pid, Ability ability, Coord target)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoord = target;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionSurgicalStrike>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionSurgicalStrike);
        }

        /// <summary>
        /// The args must be an Ability followed by a Coord. A different order or a missing element
        /// makes the cast or the index throw.
        /// </summary>
        public static GameAction CreateInstance(string pid, params object[] args)
        {
            return new ActionSurgicalStrike(pid, (Ability)args[0], (Coord)args[1]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            // CanDo stops at the first rule that fails, so this order sets which error is
            // reported. For example, a finished game reports the ended-game code and never reaches
            // the turn check.
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            m_Rules.Add(new GameRule(new OpponentsCellMustBeAttackableRule(), m_TargetCoord));
            // The cost is read here for the check and read again with the same call in Do and in
            // Undo.
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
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

                // Both energies are taken before the cost is spent, so the feedback can show the
                // values from before the strike.
                int previousPlayerEnergy = player.Energy;
                int previousOpponentEnergy = opponent.Energy;
                int cost = player.GetCostForAbility(m_Ability);
                player.Energy -= cost;

                List<Coord> attackedCoords = new List<Coord>();
                List<Cell.State> previousCellStates = new List<Cell.State>();

                // The coord and its state are recorded before the attack, so the stored state is
                // the one Undo must restore. If the cell cannot be attacked, AttackCell leaves it
                // unchanged, and Undo later skips it because its state still matches.
                attackedCoords.Add(m_TargetCoord);
                previousCellStates.Add(grid[m_TargetCoord].state);
                ActionUtils.AttackCell(game, this, playerId, m_TargetCoord, triggerChainedActions, GamePlayer.EState.SurgicalStrike);

                // The ship is read from the cell whatever the attack returned. The rest of the
                // ship is therefore struck whenever the target cell carries one.
                Ship ship = grid[m_TargetCoord].ship;
                if (ship != null)
                {
                    for (int i = 0; i < ship.compartmentList.Length; i++)
                    {
                        Coord coord = ship.compartmentList[i].GetGridCoord();
                        // Skipping the target keeps it from being recorded or attacked twice.
                        // Example: a ship on (2,4), (3,4) and (4,4) struck at (3,4) gives the
                        // attacked coords [(3,4), (2,4), (4,4)].
                        if (coord != m_TargetCoord)
                        {
                            attackedCoords.Add(coord);
                            previousCellStates.Add(grid[coord].state);
                            ActionUtils.AttackCell(game, this, playerId, coord, triggerChainedActions, GamePlayer.EState.SurgicalStrike);
                        }
                    }
                }

                m_AttackedCoords = attackedCoords.ToArray();
                m_PreviousCellStates = previousCellStates.ToArray();

                // Reads the two arrays filled just above, so it must follow them.
                FeedbackController.Instance.Append(new FeedbackSurgicalStrike(game, this, previousPlayerEnergy, previousOpponentEnergy, cost));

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
            // Only cells whose current state differs from the recorded one are reverted. Cells the
            // strike left unchanged keep their state.
            for (int i = 0; i < m_AttackedCoords.Length; i++)
            {
                if (grid[m_AttackedCoords[i]].state != m_PreviousCellStates[i])
                {
                    grid[m_AttackedCoords[i]].UndoAttack();
                }
            }

            GamePlayer player = game.GetPlayerById(playerId);
            // Refunds the same amount Do deducted, read again from the player's current cost for
            // the ability.
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            return "launched a surgical strike";
        }
    }
}
