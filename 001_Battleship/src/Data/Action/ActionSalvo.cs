/*
 * Attacks a player-chosen set of opponent cells at once. The coordinates come in through the
 * constructor. BuildRules adds one attackable-cell rule per coordinate, a count check against the
 * ability's accuracy, and energy, fleet and usage checks. Do spends the cost once for the whole
 * salvo, then calls ActionUtils.AttackCell on each cell in order. Undo calls UndoAttack on every
 * target and refunds the cost. It works like the projectiles action, except that targets are
 * supplied rather than generated, so no generation step has to run first.
 */
using System;
using System.Collections.Generic;
using Battleship.Data.Logic;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
    [Serializable]
    public class ActionSalvo : GameAction
    {
        [NonSerialized]
        public static string TYPE_ID = "SV";

        [UnityEngine.SerializeField]
        public Coord[] m_TargetCoords;
        [UnityEngine.SerializeField]
        public Ability m_Ability;
        [UnityEngine.SerializeField]
        public Cell.State[] m_PreviousCellStates;

        public ActionSalvo()
        {
        }

        public ActionSalvo(string pid, Ability ability, Coord[] targets)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoords = targets;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return UnityEngine.JsonUtility.FromJson<ActionSalvo>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return UnityEngine.JsonUtility.ToJson(action as ActionSalvo);
        }

        public static GameAction CreateInstance(string pid, params object[] args)
        {
            // args[1] must be a Coord[]; passing a List<Coord> or a single Coord throws
            // InvalidCastException.
            return new ActionSalvo(pid, (Ability)args[0], (Coord[])args[1]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));

            // A null m_TargetCoords throws here, since the constructor stores targets as given.
            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                m_Rules.Add(new GameRule(new OpponentsCellMustBeAttackableRule(), m_TargetCoords[i]));
            }

            // The whole array and the ability's accuracy go to a single rule, unlike the
            // per-coordinate attackable checks above.
            m_Rules.Add(new GameRule(new CoordLimitMatchedRule(), m_TargetCoords, m_Ability.accuracy));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));

            if (!game.GameModifiers.IsReplay)
            {
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
            }
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            List<Cell.State> oldPreviousCellStates = new List<Cell.State>();
            EActionErrorCode res = CanDo(game);

            if (res == EActionErrorCode.NoError)
            {
                GamePlayer player = game.GetPlayerById(playerId);
                GamePlayer opponent = game.GetOpponentForPlayer(playerId);
                int playerNewEnergy = player.Energy;
                int opponentEnergy = opponent.Energy;

                int abilityCost = player.GetCostForAbility(m_Ability);
                // Cost is charged once per salvo, not per target; for cost 2 and four targets
                // energy drops by 2.
                player.Energy -= abilityCost;

                Grid opponentsGrid = opponent.grid;

                // States are recorded inside the loop, so each entry reflects the cell at the
                // moment just before its own attack, after any earlier attacks in the same salvo.
                for (int i = 0; i < m_TargetCoords.Length; ++i)
                {
                    Cell.State oldState = opponentsGrid[m_TargetCoords[i]].state;
                    oldPreviousCellStates.Add(oldState);

                    ActionUtils.AttackCell(game, this, playerId, m_TargetCoords[i], triggerChainedActions, GamePlayer.EState.Salvo);
                }

                m_PreviousCellStates = oldPreviousCellStates.ToArray();

                FeedbackController.Instance.Append(new FeedbackSalvo(game, this, playerNewEnergy, opponentEnergy, abilityCost));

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
            return Utils.GetTranslation("Battle/EnemyFeedback/Salvo", false);
        }
    }
}
