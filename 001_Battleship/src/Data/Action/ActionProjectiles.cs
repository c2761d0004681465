/*
 * Fires the projectiles ability at the opponent. GenerateProjectiles picks random shootable cells
 * on the opponent's grid and stores their coordinates. BuildRules turns those coordinates into
 * per-cell and ability checks. Do spends the ability cost, attacks each cell through
 * ActionUtils.AttackCell and queues feedback. Do throws when no coordinates exist and BuildRules
 * reads the same array, so GenerateProjectiles has to run before either of them. Undo reverses
 * each attack and refunds the cost. The coordinates and previous states are serialised fields, so
 * a JSON copy carries the chosen cells with it.
 */
using System;
using System.Collections.Generic;
using Battleship.Data.Logic;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
    [Serializable]
    public class ActionProjectiles : GameAction
    {
        [NonSerialized]
        public static string TYPE_ID = "PS";

        [UnityEngine.SerializeField]
        public Coord[] m_TargetCoords;
        [UnityEngine.SerializeField]
        public Cell.State[] m_PreviousCellStates;
        [UnityEngine.SerializeField]
        public bool m_Horizontal;
        [UnityEngine.SerializeField]
        public Ability m_Ability;

        public ActionProjectiles()
        {
        }

        public ActionProjectiles(string pid, Ability ability)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return UnityEngine.JsonUtility.FromJson<ActionProjectiles>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return UnityEngine.JsonUtility.ToJson(action as ActionProjectiles);
        }

        /// <summary>
        /// Args are read by position: args[0] must be an Ability, otherwise the cast throws.
        /// </summary>
        public static GameAction CreateInstance(string pid, params object[] args)
        {
            return new ActionProjectiles(pid, (Ability)args[0]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));

            // One attackable-cell rule is added per target, so three coordinates add three such
            // rules; this loop throws if GenerateProjectiles has not filled the array.
            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                m_Rules.Add(new GameRule(new OpponentsCellMustBeAttackableRule(), m_TargetCoords[i]));
            }

            m_Rules.Add(new GameRule(new CoordLimitMatchedRule(), m_TargetCoords, m_Ability.accuracy));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));

            // During a replay the usage-limit rule is left out; every other rule still applies.
            if (!game.GameModifiers.IsReplay)
            {
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
            }
        }

        public void GenerateProjectiles(Game game)
        {
            Grid opponentsGrid = game.GetOpponentForPlayer(playerId).grid;
            // Random cells come from the opponent's grid with the ability's accuracy passed in;
            // the array length equals the returned count, not the accuracy value.
            List<Cell> cells = GridLogic.GetRandomShootableCells(opponentsGrid, true, m_Ability.accuracy, null);
            m_TargetCoords = new Coord[cells.Count];

            for (int i = 0; i < cells.Count; i++)
            {
                m_TargetCoords[i] = cells[i].id;
            }
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            if (m_TargetCoords == null)
            {
                throw new Exception("GenerateProjectiles needs to be called first!");
            }

            List<Cell.State> oldPreviousCellStates = new List<Cell.State>();
            EActionErrorCode res = CanDo(game);

            if (res == EActionErrorCode.NoError)
            {
                GamePlayer player = game.GetPlayerById(playerId);
                GamePlayer opponent = game.GetOpponentForPlayer(playerId);
                // Energy is read before the cost is deducted below, so the feedback receives the
                // pre-spend value together with abilityCost.
                int playerNewEnergy = player.Energy;
                int opponentEnergy = opponent.Energy;

                int abilityCost = player.GetCostForAbility(m_Ability);
                player.Energy -= abilityCost;

                Grid opponentsGrid = opponent.grid;

                for (int i = 0; i < m_TargetCoords.Length; ++i)
                {
                    // The state is read before AttackCell changes it.
                    Cell.State oldState = opponentsGrid[m_TargetCoords[i]].state;
                    oldPreviousCellStates.Add(oldState);

                    ActionUtils.AttackCell(game, this, playerId, m_TargetCoords[i], triggerChainedActions, GamePlayer.EState.Projectiles);
                }

                m_PreviousCellStates = oldPreviousCellStates.ToArray();

                FeedbackController.Instance.Append(new FeedbackProjectiles(game, this, playerNewEnergy, opponentEnergy, abilityCost));

                base.Do(game, triggerChainedActions);
            }
            else
            {
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), res.ToString());
            }
        }

        public override void Undo(Game game)
        {
            Grid opponentGrid = game.GetOpponentForPlayer(playerId).grid;

            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                opponentGrid[m_TargetCoords[i]].UndoAttack();
            }

            GamePlayer player = game.GetPlayerById(playerId);
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        public override string ToString()
        {
            return Utils.GetTranslation("Battle/EnemyFeedback/Projectiles", false);
        }
    }
}
