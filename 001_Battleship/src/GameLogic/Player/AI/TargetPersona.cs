/*
 * Chooses the cell the AI fires at once an attack action has been picked. TargetPersona holds the
 * shared AIReasoning, the ability persona and the difficulty, and GetTargetCellAux picks by
 * difficulty. The subclasses pick by strategy: FocusedTargeter takes the best-scoring neighbour of
 * a known hit, and ScattergunTargeter hunts while fewer hits are known than the opponent has ships
 * afloat. UnpredictableTargeter flips a coin between those two.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Battleship.Data;

namespace Battleship.GameLogic.Player.AI {
    public abstract class TargetPersona {
        protected AIReasoning m_Reasoning;
        protected AbilityPersona m_AbilityPersona;
        protected AIPlayerLogic.EAIDifficulty m_Diff;

        public abstract Cell GetTargetCell(GamePlayer.EState state);

        public TargetPersona(AIReasoning reasoning, AbilityPersona ab, AIPlayerLogic.EAIDifficulty diff) {
            m_Reasoning = reasoning;
            m_AbilityPersona = ab;
            m_Diff = diff;
        }

        /// <summary>
        /// Easy and Normal follow up a random known hit with a 0.6 or 0.3 forced-miss chance, Hard
        /// takes the highest-scoring cell, and any other value, such as HumanPlayer, gives null. A
        /// pick that cannot be attacked triggers another full attempt, which draws new random
        /// numbers.
        /// </summary>
        protected Cell GetTargetCellAux(AIPlayerLogic.EAIDifficulty diff, GamePlayer.EState state) {
            Cell c = null;
            switch (diff) {
                case AIPlayerLogic.EAIDifficulty.Easy:
                    c = TargetEasyTarget(state, .6f);
                    break;
                case AIPlayerLogic.EAIDifficulty.Normal:
                    c = TargetEasyTarget(state, 0.3f);
                    break;
                case AIPlayerLogic.EAIDifficulty.Hard:
                    c = TargetHardTarget(state);
                    break;                
                default:
                    return null;
            }
            if (c != null && !c.IsAttackable()) {
                return GetTargetCellAux(diff, state);
            }
            return c;
        }               
            
        /// <summary>
        /// Requires at least one known enemy hit cell, since an empty list makes the index out of
        /// range.
        /// </summary>
        private Cell TargetEasyTarget(GamePlayer.EState state, float forceMissPercentage) {
            FENLEREN.Debugging.M.Log("AI.TargetPersona", "TargetEasyTarget");
            // randomly select an enemy cell to decide on a type of behaviour.              
            Cell cell = m_Reasoning.enemyCells[UnityEngine.Random.Range(0, m_Reasoning.enemyCells.Count)];
            List<Cell> outAttackable;
            Cell targetingTarget = m_Reasoning.GetAttackableNeighbour(cell, out outAttackable);
            // check forced misses: only in ruled game mode.            
            float rand = UnityEngine.Random.Range(0f, 1f);
            // This applies only in Commanders mode and only when the aimed cell holds a ship. With
            // Normal's 0.3, a draw of 0.2 swaps the cell for a random attackable neighbour of the
            // hit, which may be the same cell, while a draw of 0.5 keeps it.
            if (m_Reasoning.game.GameModifiers.GameMode == EGameMode.Commanders && targetingTarget != null && targetingTarget.ship != null &&
                rand < forceMissPercentage) {
                // forcing user to miss
                // this occasionally changes an aimed shot with a random adjacent cell.
                targetingTarget = outAttackable[UnityEngine.Random.Range(0, outAttackable.Count)];
            }
            return targetingTarget;
        }

        // chooses strictly the calculated shot
        private Cell TargetHardTarget(GamePlayer.EState state) {
            FENLEREN.Debugging.M.Log("AI.TargetPersona", "TargetHardTarget");
            int dummy;
            return m_Reasoning.GetHighestProbCell(out dummy);
        }


        public GamePlayer.EState ChooseTargetAction() {
            GamePlayer.EState act = m_AbilityPersona.ChoosePersonaAction(false);
            return act;
        }


    }

    // targets current enemy cells
    public class FocusedTargeter : TargetPersona {
        public FocusedTargeter(AIReasoning reasoning, AbilityPersona ab, AIPlayerLogic.EAIDifficulty diff) : base(reasoning, ab, diff) {}

        public override Cell GetTargetCell(GamePlayer.EState state) {
            FENLEREN.Debugging.M.Log("AI.TargetPersona", "GTC FocusedTargeter");
            Cell targetCell = null;
            // Because bestScore starts at 0, a neighbour must score above 0 to be chosen. With no
            // hits or no positive neighbour the result is null, and ties keep the earlier hit's
            // neighbour.
            int bestScore = 0;
            foreach (Cell cell in m_Reasoning.enemyCells) {                
                int score;
                Cell attainableNeighbour = m_Reasoning.GetHighestProbNeighbour(cell, out score);
                if (attainableNeighbour != null && score > bestScore) {                    
                    bestScore = score;
                    targetCell = attainableNeighbour;
                }
            }
            return targetCell;
        }
    }

    // makes attacks scattezed (avoiding hitting the same ship)
    public class ScattergunTargeter : TargetPersona {
        public ScattergunTargeter(AIReasoning reasoning, AbilityPersona ab, AIPlayerLogic.EAIDifficulty diff) : base(reasoning, ab, diff) {}

        public override Cell GetTargetCell(GamePlayer.EState state) {
            FENLEREN.Debugging.M.Log("AI.TargetPersona", "GTC ScattergunTargeter " + _ShouldLookForMoreShips());
            if(_ShouldLookForMoreShips()) {
                HuntPersona h = new MethodicalHunter(m_Reasoning, m_AbilityPersona, m_Diff);
                return h.GetTargetCell(state);
            } else {
                TargetPersona persona = new FocusedTargeter(m_Reasoning, m_AbilityPersona, m_Diff);
                return persona.GetTargetCell(state);
            }                      
        }

        /// <summary>
        /// Hunts while fewer hit cells are known than the opponent has ships afloat: 2 hits against
        /// 4 active ships means hunt, and 4 hits against 3 ships means focus.
        /// </summary>
        private bool _ShouldLookForMoreShips() {
            int numEnemyFlag = m_Reasoning.enemyCells.Count;
            GamePlayer active = m_Reasoning.game.GetOpponentForPlayer(m_Reasoning.player.playerId);
            int numActiveShips = active.GetActiveShips().Count;
            return numEnemyFlag < numActiveShips;
        }

    }


    public class UnpredictableTargeter : TargetPersona {
        public UnpredictableTargeter(AIReasoning reasoning, AbilityPersona ab, AIPlayerLogic.EAIDifficulty diff) : base(reasoning, ab, diff) {}

        public override Cell GetTargetCell(GamePlayer.EState state) {
            // Unity's integer Range excludes the maximum, so this is 0 or 1, an even split between
            // focused and scattergun targeting.
            int skeem = UnityEngine.Random.Range(0, 2);
            if (skeem == 0) {
                TargetPersona _newPersona = new FocusedTargeter(m_Reasoning, m_AbilityPersona, m_Diff);
                return _newPersona.GetTargetCell(state);
            } else {
                TargetPersona _newPersona = new ScattergunTargeter(m_Reasoning, m_AbilityPersona, m_Diff);
                return _newPersona.GetTargetCell(state);
            }
        }
    }

}
