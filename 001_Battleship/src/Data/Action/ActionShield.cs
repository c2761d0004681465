/*
 * Shields cells of the acting player's own fleet. BuildRules requires every target cell on the
 * player's own grid to hold an intact ship compartment. It caps the allowed target count at the
 * smaller of the ability's accuracy and the number of intact compartments. Do spends the cost and
 * sets each target cell's state to SHIELD. Undo writes the saved states back and refunds the cost.
 * The saved states live only in memory, so they exist only on the instance whose Do ran.
 */
using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
    [Serializable]
    public class ActionShield : GameAction
    {
        [NonSerialized]
        public static string TYPE_ID = "SH";

        [UnityEngine.SerializeField]
        public Ability m_Ability;
        [UnityEngine.SerializeField]
        public Coord[] m_TargetCoords;

        [NonSerialized]
        private Cell.State[] m_PreviousStates;

        public ActionShield()
        {
        }

        public ActionShield(string pid, Ability ability, Coord[] targets)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoords = targets;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return UnityEngine.JsonUtility.FromJson<ActionShield>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return UnityEngine.JsonUtility.ToJson(action as ActionShield);
        }

        public static GameAction CreateInstance(string pid, params object[] args)
        {
            // args[0] must be an Ability and args[1] a Coord[]; other types throw
            // InvalidCastException.
            return new ActionShield(pid, (Ability)args[0], (Coord[])args[1]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));

            // The limit is the smaller of accuracy and intact compartments: accuracy 3 with only 2
            // intact compartments gives a limit of 2, so a fleet with few compartments left is not
            // asked for more targets than it can have.
            int limitAmount = m_Ability.accuracy;
            int numIntactCompartments = game.GetPlayerById(playerId).GetNumIntactCompartments(false);

            if (limitAmount > numIntactCompartments)
            {
                limitAmount = numIntactCompartments;
            }

            // Unlike the attack actions, the rules and Do use the acting player's own grid, not
            // the opponent's.
            Grid grid = game.GetPlayerById(playerId).grid;

            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                m_Rules.Add(new GameRule(new CellMustHaveIntactShipCompartmentRule(), m_TargetCoords[i], grid));
            }

            m_Rules.Add(new GameRule(new CoordLimitMatchedRule(), m_TargetCoords, limitAmount));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));

            // In a replay the usage-limit rule is omitted; the clamped count check still applies.
            if (!game.GameModifiers.IsReplay)
            {
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
            }
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode res = CanDo(game);

            if (res == EActionErrorCode.NoError)
            {
                // Spend energy
                GamePlayer player = game.GetPlayerById(playerId);
                player.Energy -= player.GetCostForAbility(m_Ability);

                // Reallocated on every Do, so a second Do replaces the states saved by the first.
                m_PreviousStates = new Cell.State[m_TargetCoords.Length];
                for (int i = 0; i < m_TargetCoords.Length; i++)
                {
                    Cell cell = game.GetPlayerById(playerId).grid[m_TargetCoords[i]];
                    // The old cell state is stored so that Undo can restore it.
                    m_PreviousStates[i] = cell.state;
                    cell.state = Cell.State.SHIELD;
                }

                base.Do(game, triggerChainedActions);
            }
            else
            {
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), res.ToString());
            }
        }

        public override void Undo(Game game)
        {
            // Cells are set back to the state stored by the Do step, or to UNATTACKED if
            // none was stored.
            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                Cell cell = game.GetPlayerById(playerId).grid[m_TargetCoords[i]];
                cell.state = (m_PreviousStates != null && i < m_PreviousStates.Length) ? m_PreviousStates[i] : Cell.State.UNATTACKED;
            }

            GamePlayer player = game.GetPlayerById(playerId);
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            return "placed a shield";
        }
    }
}
