/*
 * Drops a bomb on a square of the opponent's grid whose top-left corner is m_TargetCoord.
 * BuildRules checks that square, using m_Size as its side, with a clear-square rule and an
 * unattacked-cell rule, plus the turn, energy, fleet and usage checks. Do pays the ability cost
 * and collects the square's coordinates whose cells exist. It records each one's state, attacks
 * it, and keeps those coordinates in m_AttackedCoords so Undo can reverse exactly them.
 */
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using FENLEREN.Analytics;
using UnityEngine;

namespace Battleship.Data.Action
{
    [System.Serializable]
    public class ActionBomb : GameAction
    {
        [System.NonSerialized]
        static public new string TYPE_ID = "BB";

        [SerializeField]
        public Ability m_Ability;
        [SerializeField]
        public Coord m_TargetCoord;     // Top left coord of 2x2 square.
        [SerializeField]
        public Coord[] m_AttackedCoords;    // Coords on which attacks were successful.
        /// <summary>
        /// Parallel to m_AttackedCoords: entry i is that cell's state before the bomb hit.
        /// </summary>
        [SerializeField]
        public Cell.State[] m_PreviousCellStates;

        /// <summary>
        /// Side length of the square, read by both square rules and by Do. It is private without
        /// SerializeField, so JsonUtility does not write it.
        /// </summary>
        private int m_Size = 2;


        public ActionBomb()
        {
        }

        /// <summary>
        /// Sets only the inputs; the result arrays stay unset until Do.
        /// </summary>
        public ActionBomb(string pid, Ability ability, Coord target)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoord = target;
        }

        // Serialising and deserialising.
        static public new GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionBomb>(json);
        }

        static public new string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionBomb);
        }

        // Static constructor.
        static public new GameAction CreateInstance(string pid, params object[] args)
        {
            // args must hold an Ability and then a Coord; anything else throws.
            return new ActionBomb(pid, (Ability)args[0], (Coord)args[1]);
        }

        /// <summary>
        /// Rebuilds m_Rules on each call; the usage limit rule is left out in replays.
        /// </summary>
        public override void BuildRules(Game game) 
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            // Both square rules take the same corner and size that Do uses, so the check and the
            // attack cover the same cells.
            m_Rules.Add(new GameRule(new CellMustHaveClearSquareRule(), m_TargetCoord, m_Size));
            m_Rules.Add(new GameRule(new MustHaveOneUnattackedCellInSquare(), m_TargetCoord, m_Size));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
            if (!game.GameModifiers.IsReplay)
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode code = base.CanDo(game);
            List<Coord> attackedCoords = new List<Coord>();
            List<Cell.State> previousCellStates = new List<Cell.State>();
            Grid grid = game.GetOpponentForPlayer(playerId).grid;

            if (code == EActionErrorCode.NoError)
            {
                GamePlayer player = game.GetPlayerById(playerId);
                GamePlayer opponent = game.GetOpponentForPlayer(playerId);

                // Both energies are captured before payment so the feedback shows values from
                // before the bomb.
                int previousPlayerEnergy = player.Energy;
                int previousOpponentEnergy = opponent.Energy;
                int costForAbility = player.GetCostForAbility(m_Ability);

                // Pay for ability.
                player.Energy -= costForAbility;

                // Example: with the corner at (3,4) and size 2, the loops visit (3,4), (3,5),
                // (4,4) and (4,5), with x in the outer loop.
                for (int x = 0; x < m_Size; x++)
                {
                    for (int y = 0; y < m_Size; y++)
                    {
                        Coord coord = m_TargetCoord + new Coord(x, y);
                        // A null lookup drops that coordinate, so fewer than four cells can be
                        // attacked.
                        if (grid[coord] != null)
                        {
                            attackedCoords.Add(coord);
                        }
                    }
                }

                // Stored before the attack loop so Undo reads exactly these coordinates.
                m_AttackedCoords = attackedCoords.ToArray();

                // Apply the attack to the cells.
                for (int i = 0; i < m_AttackedCoords.Length; i++)
                {
                    Coord coord = m_AttackedCoords[i];

                    // Store the previous cell state (for potential undo).
                    previousCellStates.Add(grid[coord].state);

                    // The cell's state was recorded just before this call, giving the pre-attack
                    // value.
                    ActionUtils.AttackCell(game, this, playerId, coord, triggerChainedActions, GamePlayer.EState.Bomb);
                }

                m_PreviousCellStates = previousCellStates.ToArray();

                // Do a GUI feedback element for the action;
                FeedbackController.Instance.Append(new FeedbackBomb(game, this, previousPlayerEnergy, previousOpponentEnergy, costForAbility));
                
                base.Do(game, triggerChainedActions);
			}
			else
			{
				// On failure, nothing is paid or changed; only the error code is logged.
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), code.ToString());
			}
        }

        public override void Undo(Game game)
        {
            Grid grid = game.GetOpponentForPlayer(playerId).grid;

            // Reverts through UndoAttack, using the coordinates kept by Do.
            for (int i = 0; i < m_AttackedCoords.Length; i++)
            {
                grid[m_AttackedCoords[i]].UndoAttack();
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
            // Translated text, independent of the action's fields.
            return Utils.GetTranslation("Battle/EnemyFeedback/Bomb", false);
        }
    }
}
