/*
 * Fires an air strike along one whole row or column of the opponent's grid. BuildRules builds the
 * line of coordinates from m_TargetCoord and m_Horizontal and passes it, with a count of 1, to the
 * attackable-cells rule, alongside the turn, energy, fleet and usage checks. Do builds the same
 * line again and checks the rules through base.CanDo. It then pays the ability cost, keeps only
 * coordinates whose cell lookup is non-null, and records each cell's state before attacking it.
 * Undo walks m_AttackedCoords, as set by Do or read from JSON, to reverse each attack and refund
 * the cost.
 */
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using FENLEREN.Analytics;
using UnityEngine;

namespace Battleship.Data.Action
{
    /// <summary>
    /// Serializable so JsonUtility can write and read the public fields below; static members such
    /// as TYPE_ID are not part of the JSON.
    /// </summary>
    [System.Serializable]
    public class ActionAirStrike : GameAction
    {
        [System.NonSerialized]
        static public new string TYPE_ID = "AS";

        [SerializeField]
        public Coord m_TargetCoord;
        [SerializeField]
        public bool m_Horizontal;
        [SerializeField]
        public Ability m_Ability;
        [SerializeField]
        public Coord[] m_AttackedCoords;    // Coords on which attacks were successful.
        [SerializeField]
        public Cell.State[] m_PreviousCellStates;


        public ActionAirStrike()
        {
        }

        /// <summary>
        /// Sets only the inputs; m_AttackedCoords and m_PreviousCellStates stay unset until Do
        /// runs.
        /// </summary>
        public ActionAirStrike(string pid, Ability ability, Coord target, bool horizontal)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoord = target;
            m_Horizontal = horizontal;
        }

        // Serialising and deserialising.
        static public new GameAction DeserialiseJson(string json)
        {
            // Static members are not virtual, so callers must name ActionAirStrike to reach this
            // version instead of GameAction's.
            return JsonUtility.FromJson<ActionAirStrike>(json);
        }

        static public new string SerialiseJson(GameAction action)
        {
            // If action is not an ActionAirStrike, the 'as' cast yields null.
            return JsonUtility.ToJson(action as ActionAirStrike);
        }

        // Static constructor.
        static public new GameAction CreateInstance(string pid, params object[] args)
        {
            // args must hold, in order, an Ability, a Coord and a bool; a missing entry or a wrong
            // type throws before any action is created.
            return new ActionAirStrike(pid, (Ability)args[0], (Coord)args[1], (bool)args[2]);
        }

        /// <summary>
        /// Rebuilds m_Rules from scratch on every call. The energy rule takes the cost as it is
        /// computed now for this player, and the usage limit rule is left out in replays.
        /// </summary>
        public override void BuildRules(Game game) 
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            // The whole target line goes to this check, not only the cells Do will later hit.
            m_Rules.Add(new GameRule(new NumCellsMustBeAttackableRule(), GetAttackCoords(game).ToArray(), 1));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
            if (!game.GameModifiers.IsReplay)
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
        }

        // Creates collection of cell coordinates that would be attacked by this action.
        List<Coord> GetAttackCoords(Game game)
        {
            List<Coord> attackCoords = new List<Coord>();

            // Coordinates are for the opponent's grid, so the line spans that grid's bounds.
            Grid opponentGrid = game.GetOpponentForPlayer(playerId).grid;

            // Example: on a grid 10 wide, a horizontal strike at (3,5) yields (0,5) through (9,5);
            // on a grid 8 high, a vertical strike yields (3,0) through (3,7).
            Coord c = new Coord(m_TargetCoord.x, m_TargetCoord.y);
            if (m_Horizontal)
            {
                for (int x = 0; x < opponentGrid.bounds.w; x++)
                {
                    c.x = x;
                    attackCoords.Add(c);
                }
            }
            else
            {
                for (int y = 0; y < opponentGrid.bounds.h; y++)
                {
                    c.y = y;
                    attackCoords.Add(c);
                }
            }

            return attackCoords;
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            List<Coord> attackedCoords = new List<Coord>(); // Coords on which attacks were successful.
            List<Cell.State> previousCellStates = new List<Cell.State>();

            List<Coord> attackCoords = GetAttackCoords(game);

            GamePlayer opponent = game.GetOpponentForPlayer(playerId);
            GamePlayer player = game.GetPlayerById(playerId);
            Grid grid = opponent.grid;

            EActionErrorCode code = base.CanDo(game);
            if (code == EActionErrorCode.NoError)
            {
                // Both energies are captured before payment, so the feedback receives the values
                // from before the strike.
                int previousPlayerEnergy = player.Energy;
                int previousOpponentEnergy = opponent.Energy;
                int costForAbility = player.GetCostForAbility(m_Ability);

                // Pay for ability.
                player.Energy -= costForAbility;

                for (int i = 0; i < attackCoords.Count; i++)
                {
                    // Coordinates whose cell lookup is null are dropped, so m_AttackedCoords can
                    // be shorter than the line.
                    if (grid[attackCoords[i]] != null)
                    {
                        attackedCoords.Add(attackCoords[i]);
                    }
                }

                // Stored before the attack loop, so Undo later reads exactly the coordinates
                // attacked here.
                m_AttackedCoords = attackedCoords.ToArray();

                // Apply the attack to the cells.
                for (int i = 0; i < m_AttackedCoords.Length; i++)
                {
                    Coord coord = m_AttackedCoords[i];

                    // Store the previous cell state (for potential undo).
                    previousCellStates.Add(grid[coord].state);

                    // The cell's state is read just before this call, so the recorded value is the
                    // one from before the attack.
                    ActionUtils.AttackCell(game, this, playerId, coord, triggerChainedActions, GamePlayer.EState.AirStrike);
                }

                m_PreviousCellStates = previousCellStates.ToArray();

                // Do a GUI feedback element for the action;
                FeedbackController.Instance.Append(new FeedbackAirstrike(game, this, previousPlayerEnergy, previousOpponentEnergy, costForAbility));

                base.Do(game, triggerChainedActions);
            }
            else
            {
                // When a rule fails, no energy is paid and no cell changes; only the error code is
                // logged.
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), code.ToString());
            }
        }

        public override void Undo(Game game)
        {
            Grid grid = game.GetOpponentForPlayer(playerId).grid;

            // Cells are reverted through UndoAttack, not by writing back m_PreviousCellStates.
            for (int i = 0; i < m_AttackedCoords.Length; i++)
            {
                grid[m_AttackedCoords[i]].UndoAttack();
            }

            // Refund the energy cost for the ability.
            GamePlayer player = game.GetPlayerById(playerId);
            // The refund is recomputed at undo time, so it equals the payment only while
            // GetCostForAbility still returns the same cost.
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            // The text comes from a translation key and does not depend on the strike's fields.
            return Utils.GetTranslation("Battle/EnemyFeedback/Airstrike", false);
        }
    }
}
