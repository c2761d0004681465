/*
 * Launches an archer volley at a random subset of cells inside the ability's rectangular area on
 * the opponent's grid. GetRandomCellsFromLocation must run first to choose m_TargetCoords and
 * m_CenterCoord. BuildRules then adds one attackable check per chosen cell, and Do pays the cost,
 * records each cell's state and attacks it. Undo reverses the attacks on the same stored targets
 * and refunds the cost. Because the targets live in the action, checking or replaying it hits the
 * same cells without shuffling again.
 */
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using FENLEREN.Analytics;
using UnityEngine;

namespace Battleship.Data.Action
{
    [System.Serializable]
    public class ActionArchers : GameAction
    {
        [System.NonSerialized]
        static public new string TYPE_ID = "AC";

        [SerializeField]
        public Ability m_Ability;
        /// <summary>
        /// Stays null until GetRandomCellsFromLocation or JSON sets it; BuildRules, Do and Undo all
        /// index it, so it must be filled first.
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


        public ActionArchers()
        {
        }

        /// <summary>
        /// Targets are not passed in here; GetRandomCellsFromLocation fills them afterwards.
        /// </summary>
        public ActionArchers(string pid, Ability ability)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
        }

        // Serialising and deserialising.
        static public new GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionArchers>(json);
        }

        static public new string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionArchers);
        }

        // Static constructor.
        static public new GameAction CreateInstance(string pid, params object[] args)
        {
            // args[0] must be an Ability; any further entries are ignored.
            return new ActionArchers(pid, (Ability)args[0]);
        }

        public override void BuildRules(Game game) 
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            // One OpponentsCellMustBeAttackableRule is added per chosen cell.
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
            // The area is laid over the opponent's grid, not the acting player's.
            Grid grid = game.GetOpponentForPlayer(playerId).grid;
            List<Coord> cellCoords = new List<Coord>();
            Coord centerCoord = Coord.UNINITIALISED;

            // Populate the list with all cells covered by the ability so they can be shuffled later
            for (int x = 0; x < m_Ability.area[0]; x++)
            {
                for (int y = 0; y < m_Ability.area[1]; y++)
                {
                    // Each local offset (x,y) is first rotated by rotation and then shifted by
                    // coord, so the area is anchored at coord.
                    Coord cellCoord = (new Coord(x, y) * rotation) + coord;
                    // Coordinates whose lookup is null and cells failing IsAttackable(false, true)
                    // are left out, so the pool can be smaller than the area.
                    if (grid[cellCoord] != null && grid[cellCoord].IsAttackable(false, true))
                    {
                        // Local offset (1,1) counts as the center; it is recorded only when that
                        // cell entered the pool.
                        if(x == 1 && y == 1)
                        {
                            centerCoord = cellCoord;
                        }
                        cellCoords.Add(cellCoord);
                    }
                }
            }

            // Shuffle them
            Utils.Shuffle<Coord>(cellCoords);

            // Trim the list to the number of cells the ability can hit randomly 
            if (cellCoords.Count > m_Ability.accuracy)
            {
                // Example: a 3x3 area with 9 eligible cells and accuracy 4 keeps the first 4
                // shuffled cells; with only 3 eligible cells, all 3 stay.
                cellCoords = cellCoords.GetRange(0, m_Ability.accuracy);
            }

            // Make sure the center cell is always among the targets.
            if (!cellCoords.Contains(centerCoord) && centerCoord != Coord.UNINITIALISED)
            {
                // Entry 0 is overwritten rather than added, so the count stays at the trimmed size
                // (still 4 in the example above) while the center is included.
                cellCoords[0] = centerCoord;
            }

            // Uses integer halves of the area and applies no rotation: a 3x3 area anchored at
            // (4,2) gives (5,3).
            m_CenterCoord = coord + new Coord((int)m_Ability.area[0] / 2, (int)m_Ability.area[1] / 2);
            m_TargetCoords = cellCoords.ToArray();
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            // All rules are checked before anything changes; the grid below is the opponent's.
            EActionErrorCode code = base.CanDo(game);
            List<Cell.State> previousCellStates = new List<Cell.State>();
            Grid grid = game.GetOpponentForPlayer(playerId).grid;

            if(code == EActionErrorCode.NoError)
			{
                GamePlayer player = game.GetPlayerById(playerId);
                GamePlayer opponent = game.GetOpponentForPlayer(playerId);

                // Both energies are taken before payment, for the feedback entry.
                int playerEnergy = player.Energy;
                int opponentEnergy = opponent.Energy;
                int costForAbility = player.GetCostForAbility(m_Ability);

                // Pay for ability.
                player.Energy -= costForAbility;

                // Apply the attack to the cells.
                for (int i = 0; i < m_TargetCoords.Length; i++)
                {
                    // Each state is read before AttackCell runs on that cell, so it is the
                    // pre-attack value.
                    Cell.State previousState = grid[m_TargetCoords[i]].state;
                    previousCellStates.Add(previousState);
                    ActionUtils.AttackCell(game, this, playerId, m_TargetCoords[i], triggerChainedActions, GamePlayer.EState.Archers);
                }

                m_PreviousCellStates = previousCellStates.ToArray();

                // Do a GUI feedback element for the action;
                FeedbackController.Instance.Append(new FeedbackArchers(game, this, playerEnergy, opponentEnergy, costForAbility));

                base.Do(game, triggerChainedActions);
			}
			else
			{
				// On failure, no energy is paid and no cell changes; only the code is logged.
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), code.ToString());
			}
        }

        public override void Undo(Game game)
        {
            Grid grid = game.GetOpponentForPlayer(playerId).grid;

            // Walks the same m_TargetCoords that Do attacked.
            for(int i = 0; i < m_TargetCoords.Length; i ++)
            {
                grid[m_TargetCoords[i]].UndoAttack();
            }

            // Refund the energy cost for the ability.
            GamePlayer player = game.GetPlayerById(playerId);
            // The refund uses the cost as computed now, which matches the payment only if the cost
            // has not changed since Do.
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            // Translated text, independent of the action's fields.
            return Utils.GetTranslation("Battle/EnemyFeedback/Archers", false);
        }
    }
}
