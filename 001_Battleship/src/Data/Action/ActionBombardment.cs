/*
 * Launches a bombardment at a random subset of cells inside the ability's area on the opponent's
 * grid. GetRandomCellsFromLocation picks and stores m_TargetCoords and m_CenterCoord before the
 * action is checked. BuildRules then adds an attackable check per stored cell, and Do pays the
 * cost, records each target's state and attacks it. Undo reverses the attacks on those stored
 * targets and refunds the cost. Keeping the picks in the action lets the same cells be checked and
 * replayed without shuffling again.
 */
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using FENLEREN.Analytics;
using UnityEngine;

namespace Battleship.Data.Action
{
    [System.Serializable]
    public class ActionBombardment : GameAction
    {
        [System.NonSerialized]
        static public new string TYPE_ID = "BM";

        [SerializeField]
        public Ability m_Ability;
        /// <summary>
        /// Stays null until GetRandomCellsFromLocation or JSON sets it; BuildRules, Do and Undo all
        /// index it.
        /// </summary>
        [SerializeField]
        public Coord[] m_TargetCoords;  // These coords will be determined on the client and serialised for game verification.
        [SerializeField]
        public Coord m_CenterCoord;     // The center of the area of effect.
        /// <summary>
        /// Parallel to m_TargetCoords: entry i is that cell's state before Do attacked it.
        /// </summary>
        [SerializeField]
        public Cell.State[] m_PreviousCellStates;


        public ActionBombardment()
        {
        }

        /// <summary>
        /// Targets are not passed in; GetRandomCellsFromLocation fills them afterwards.
        /// </summary>
        public ActionBombardment(string pid, Ability ability)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
        }

        // Serialising and deserialising.
        static public new GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionBombardment>(json);
        }

        static public new string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionBombardment);
        }

        // Static constructor.
        static public new GameAction CreateInstance(string pid, params object[] args)
        {
            // args[0] must be an Ability; any further entries are ignored.
            return new ActionBombardment(pid, (Ability)args[0]);
        }

        /// <summary>
        /// Rebuilds m_Rules each call; the usage limit rule is left out in replays.
        /// </summary>
        public override void BuildRules(Game game) 
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            // One OpponentsCellMustBeAttackableRule is added per stored target.
            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                m_Rules.Add(new GameRule(new OpponentsCellMustBeAttackableRule(), m_TargetCoords[i]));
            }
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
            if (!game.GameModifiers.IsReplay)
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
        }

        // Randomly pick cells from this area.
        public void GetRandomCellsFromLocation(Game game, Coord coord, Coord.Rotation rotation)
        {
            // The area is laid over the opponent's grid.
            Grid grid = game.GetOpponentForPlayer(playerId).grid;
            List<Coord> cellCoords = new List<Coord>();

            // Populate the list with all cells covered by the ability so they can be shuffled later
            for (int x = 0; x < m_Ability.area[0]; x++)
            {
                for (int y = 0; y < m_Ability.area[1]; y++)
                {
                    // Each local offset is first rotated by rotation and then shifted by coord,
                    // anchoring the area at coord.
                    Coord cellCoord = (new Coord(x, y) * rotation) + coord;
                    // Coordinates whose lookup is null and cells failing IsAttackable(false, true)
                    // are skipped, so the pool can be smaller than the area.
                    if (grid[cellCoord] != null && grid[cellCoord].IsAttackable(false, true))
                    {
                        cellCoords.Add(cellCoord);
                    }
                }
            }

            // Shuffle them
            Utils.Shuffle<Coord>(cellCoords);

            // Trim the list to the number of cells the ability can hit randomly 
            if (cellCoords.Count > m_Ability.accuracy)
            {
                // Example: 9 eligible cells with accuracy 5 keep the first 5 shuffled cells; 3
                // eligible cells all stay. No particular cell is guaranteed to be hit.
                cellCoords = cellCoords.GetRange(0, m_Ability.accuracy);
            }

            // Integer halves of the area with no rotation: a 3x3 area at (4,2) gives (5,3).
            m_CenterCoord = coord + new Coord((int)m_Ability.area[0] / 2, (int)m_Ability.area[1] / 2);
            m_TargetCoords = cellCoords.ToArray();
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            // All rules are checked before any state changes.
            EActionErrorCode code = base.CanDo(game);
            List<Cell.State> previousCellStates = new List<Cell.State>();
            Grid grid = game.GetOpponentForPlayer(playerId).grid;

            if (code == EActionErrorCode.NoError)
			{
                GamePlayer player = game.GetPlayerById(playerId);
                GamePlayer opponent = game.GetOpponentForPlayer(playerId);

                // Both energies are captured before payment, for the feedback entry.
                int playerEnergy = player.Energy;
                int opponentEnergy = opponent.Energy;
                int costForAbility = player.GetCostForAbility(m_Ability);

                // Pay for ability.
                player.Energy -= costForAbility;

                // Apply the attack to the cells.
                for (int i = 0; i < m_TargetCoords.Length; i++)
                {
                    // Read before AttackCell runs on the cell, so it is the pre-attack state.
                    Cell.State previousState = grid[m_TargetCoords[i]].state;
                    previousCellStates.Add(previousState);
                    ActionUtils.AttackCell(game, this, playerId, m_TargetCoords[i], triggerChainedActions, GamePlayer.EState.Bombardment);
                }

                // Stored in the same order as m_TargetCoords.
                m_PreviousCellStates = previousCellStates.ToArray();

                // Do a GUI feedback element for the action;
                FeedbackController.Instance.Append(new FeedbackBombardment(game, this, playerEnergy, opponentEnergy, costForAbility));

                base.Do(game, triggerChainedActions);
			}
			else
			{
				// On failure, nothing is paid or attacked; only the code is logged.
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), code.ToString());
			}
        }

        public override void Undo(Game game)
        {
            Grid grid = game.GetOpponentForPlayer(playerId).grid;

            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                // Reverts each stored target through UndoAttack.
                grid[m_TargetCoords[i]].UndoAttack();
            }

            // Refund the energy cost for the ability.
            GamePlayer player = game.GetPlayerById(playerId);
            // The refund uses the cost as computed now, which matches the payment only if it is
            // unchanged.
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            // Translated text, independent of the action's fields.
            return Utils.GetTranslation("Battle/EnemyFeedback/Bombardment", false);
        }
    }
}
