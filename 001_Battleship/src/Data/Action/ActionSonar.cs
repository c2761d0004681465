/*
 * Probes a cell of the opponent's grid. BuildRules requires the target to be a missed cell or
 * exploded mine, and adds turn, energy, fleet and usage checks. Do spends the cost, sets the cell
 * to PROBE and counts the intact ship compartments near it. That count feeds the player's in-game
 * detect total and mission stats, and, when a user is attached, one Detections increment per
 * compartment. Undo sets the cell to MISS and refunds the cost; it does not touch the counts.
 */
using System;
using System.Collections.Generic;
using Battleship.Data.Logic;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
    [Serializable]
    public class ActionSonar : GameAction
    {
        [NonSerialized]
        public static string TYPE_ID = "SR";

        /// <summary>
        /// Shared by all instances and, being static, not serialised with the action.
        /// </summary>
        public static int Range = 1;

        [UnityEngine.SerializeField]
        public Ability m_Ability;
        [UnityEngine.SerializeField]
        public Coord m_TargetCoord;

        public ActionSonar()
        {
        }

        public ActionSonar(string pid, Ability ability, Coord target)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoord = target;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return UnityEngine.JsonUtility.FromJson<ActionSonar>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return UnityEngine.JsonUtility.ToJson(action as ActionSonar);
        }

        public static GameAction CreateInstance(string pid, params object[] args)
        {
            return new ActionSonar(pid, (Ability)args[0], (Coord)args[1]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            m_Rules.Add(new GameRule(new CellMustBeMissedOrExplodedMineRule(), m_TargetCoord));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));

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

                // Energy before the deduction and the cost go to the feedback together, so for 10
                // energy and cost 3 it receives 10 and 3.
                int energyBefore = player.Energy;
                int sonarCost = player.GetCostForAbility(m_Ability);
                player.Energy -= sonarCost;

                Cell cell = game.GetOpponentForPlayer(playerId).grid[m_TargetCoord];
                cell.state = Cell.State.PROBE;

                GamePlayer gamePlayer = game.GetPlayerById(playerId);
                // Stats stay null when the player has no User; the in-game detect count and
                // mission stats still update.
                UserStats stats = (gamePlayer.User != null) ? gamePlayer.User.GetStats(game.GameModifiers.GameMode) : null;
                // Counted on the target cell's own grid, with 1 and false as the last two
                // arguments; the result drives all three stat updates below.
                int numIntactCompsAround = GridLogic.GetNumIntactCompartmentsNearLocation(cell.grid, cell.id, 1, false);
                gamePlayer.PlayerStats.Detects += numIntactCompsAround;
                gamePlayer.missionStats.AddDetections(numIntactCompsAround);

                if (stats != null)
                {
                    // Increment is called once per compartment: three nearby compartments give
                    // three calls.
                    for (int i = 0; i < numIntactCompsAround; i++)
                    {
                        stats.Increment(gamePlayer.commanderId, UserStats.EUserStat.Detections);
                    }
                }

                FeedbackController.Instance.Append(new FeedbackSonarPlaced(game, this, energyBefore, sonarCost));

                base.Do(game, triggerChainedActions);
            }
            else
            {
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), res.ToString());
            }
        }

        public override void Undo(Game game)
        {
            Cell cell = game.GetOpponentForPlayer(playerId).grid[m_TargetCoord];
            // Undo writes MISS for every probe, since no prior state is stored.
            cell.state = Cell.State.MISS;

            GamePlayer player = game.GetPlayerById(playerId);
            // The refund is recomputed from GetCostForAbility, not stored from Do.
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            return Utils.GetTranslation("Battle/EnemyFeedback/Sonar", false);
        }
    }
}
