/*
 * Attacks a caller-chosen set of opponent cells with the Corvus ability. BuildRules caps the
 * required number of targets at the opponent's count of hit compartments and checks that each
 * target is attackable, alongside the turn, energy, fleet and usage checks. Do pays the cost and
 * attacks each coordinate, recording no previous states and adding no feedback entry. Undo
 * reverses each attack through UndoAttack and refunds the cost.
 */
using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using UnityEngine;

namespace Battleship.Data.Action
{
    [System.Serializable]
    public class ActionCorvus : GameAction
    {
        [System.NonSerialized]
        static public new string TYPE_ID = "CV";

        [SerializeField]
        public Ability m_Ability;
        [SerializeField]
        public Coord[] m_TargetCoords;

        public ActionCorvus()
        {
        }

        public ActionCorvus(string pid, Ability ability, Coord[] coords)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoords = coords;
        }

        // Serialising and deserialising.
        public new static GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionCorvus>(json);
        }

        public new static string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionCorvus);
        }

        // Static constructor.
        public new static GameAction CreateInstance(string pid, params object[] args)
        {
            // args must hold an Ability and then a Coord array; a missing entry or a wrong type
            // throws.
            return new ActionCorvus(pid, (Ability)args[0], (Coord[])args[1]);
        }

        public override void BuildRules(Game game) 
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));

            // Example: accuracy 3 while the opponent has 2 hit compartments gives a limit of 2;
            // with 5 hit compartments it stays 3.
            int numTargets = m_Ability.accuracy;
            int currentTargets = game.GetOpponentForPlayer(playerId).GetNumHitCompartments();
            if(numTargets > currentTargets)
            {
                numTargets = currentTargets;
            }

            for (int i = 0; i < m_TargetCoords.Length; i++)
            {
                m_Rules.Add(new GameRule(new OpponentsCellMustBeAttackableRule(), m_TargetCoords[i]));
            }
            // The target list is compared against the capped count, not against the raw accuracy.
            m_Rules.Add(new GameRule(new CoordLimitMatchedRule(), m_TargetCoords, numTargets));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
            if (!game.GameModifiers.IsReplay)
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode code = base.CanDo(game);
			if(code == EActionErrorCode.NoError)
			{
                GamePlayer player = game.GetPlayerById(playerId);

                // Pay for ability.
                player.Energy -= player.GetCostForAbility(m_Ability);

                // Apply the attack to the cells.
                for(int i = 0; i < m_TargetCoords.Length; i++)
                {
                    // Each coordinate is attacked in array order, tagged with the Corvus state.
                    ActionUtils.AttackCell(game, this, playerId, m_TargetCoords[i], triggerChainedActions, GamePlayer.EState.Corvus);
                }
                
                // base.Do runs only after payment and all attacks.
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

            for(int i = 0; i < m_TargetCoords.Length; i ++)
            {
                // Reverts each target through UndoAttack, mirroring Do's loop.
                grid[m_TargetCoords[i]].UndoAttack();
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
            // Fixed English text; unlike the other attack actions, no translation key is used.
            return "used a corvus attack";
        }
    }
}
