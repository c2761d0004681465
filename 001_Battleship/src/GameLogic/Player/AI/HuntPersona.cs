/*
 * Picks the AI's ability and shot cell while it is hunting, meaning no enemy ship cell is known
 * yet. The base class takes the ability from the shared AbilityPersona with isHunt set to true. It
 * maps difficulty to a cell strategy: Easy picks a random cell with positive probability and
 * usually avoids cells holding a ship, Normal picks a random checkerboard cell, and Hard takes
 * AIReasoning's highest-probability cell. MethodicalHunter always uses its own difficulty, while
 * UnpredictableHunter drops one level 20% of the time above Easy. Every strategy reads the
 * probability map and the opponent grid through AIReasoning.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Audio;

namespace Battleship.GameLogic.Player.AI
{
    public abstract class HuntPersona
    {
        public abstract Battleship.Data.Cell GetTargetCell(GamePlayer.EState state);

        protected AIReasoning m_Reasoning;
        protected AbilityPersona m_AbilityPersona;
        protected AIPlayerLogic.EAIDifficulty m_Diff;

        public HuntPersona(AIReasoning reasoning, AbilityPersona persona, AIPlayerLogic.EAIDifficulty diff)
        {
            m_Reasoning = reasoning;
            m_AbilityPersona = persona;
            m_Diff = diff;
        }

        public GamePlayer.EState ChooseHuntAction()
        {
            GamePlayer.EState ret = m_AbilityPersona.ChoosePersonaAction(true);
            return ret;
        }

        protected Cell GetTargetCellAux(AIPlayerLogic.EAIDifficulty diff)
        {            
            M.Log("AI.HuntPersona", "GTC " + diff);
            Cell rc = null;
            // Any difficulty other than Easy, Normal or Hard yields null.
            switch (diff)
            {
                case AIPlayerLogic.EAIDifficulty.Easy:
                    rc = HuntEasyTarget(true);
                break;
                case AIPlayerLogic.EAIDifficulty.Normal:
                    rc = HuntMediumTarget();
                break;
                case AIPlayerLogic.EAIDifficulty.Hard:
                    rc = HuntHardTarget();
                break;
                default:
                    return null;
            }
            return rc;
        }

        /// <summary>
        /// With isEasy false, this returns a uniform pick among cells with positive probability.
        /// With isEasy true, a first pick is kept when it holds no ship or when the roll is above
        /// 0.7. Otherwise, a cell without a ship is chosen from the same set. So an Easy AI that
        /// first lands on a ship cell is steered away from it 70% of the time.
        /// </summary>
        private Cell HuntEasyTarget(bool isEasy)
        {
            M.Log("AI.HuntPersona", "HuntEasyTarget isEasy: " + isEasy);
            //random
            List<Cell> validCells;
            if(!isEasy)
            {
                return GetValidMapCell(out validCells);
            }

            float randAttacked = UnityEngine.Random.Range(0.0f, 1.0f);
            Cell notAttacked = GetValidMapCell(out validCells);
            if(notAttacked.ship == null || randAttacked > 0.7f)
                return notAttacked;

            List<Cell> attackedCells = new List<Cell>();
            int num = validCells.Count;
            for(int i = 0; i < num; ++i)
            {
                Cell c = validCells[i];
                if(c.ship == null)
                    attackedCells.Add(c);
            }

            if(attackedCells.Count < 1)
                return notAttacked;

            return attackedCells[UnityEngine.Random.Range(0, attackedCells.Count)];

        }

        /// <summary>
        /// Collects the opponent grid cell at every position whose probability is above 0, sized by
        /// the map's dimensions. validCells is always set, and null is returned when no position
        /// qualifies.
        /// </summary>
        private Cell GetValidMapCell(out List<Cell> validCells)
        {
            List<Cell> cells = new List<Cell>();
            int[,] probMap = m_Reasoning.probMap;
            int r = probMap.GetLength(0);
            int c = probMap.GetLength(1);
            Grid g = m_Reasoning.game.GetOpponentForPlayer(m_Reasoning.player.playerId).grid;

            for (int i = 0; i < r; ++i)
            {
                for (int j = 0; j < c; ++j)
                {
                    if (probMap[i, j] > 0)
                    {
                        Cell cell = g[i, j];
                        cells.Add(cell);
                    }
                }
            }
            
            validCells = cells;
            if (cells.Count > 0)
            {
                Cell randCell = cells[UnityEngine.Random.Range(0, cells.Count)];
                M.Log("HuntPersona", "cell chosen prob: " + randCell.id + "#" + probMap[randCell.id.row, randCell.id.col]);
                return randCell;
            }
            return null;
        }


        private Cell HuntMediumTarget()
        {
            M.Log("AI.HuntPersona", "HuntMediumTarget");

            List<Cell> validCells;
            GetValidMapCell(out validCells);

            // If no checkerboard cell qualifies, the fallback is a plain uniform pick from cells
            // with positive probability.
            Cell randCell = _GetMidDiffRandomCell(validCells);
            if(randCell == null)
                randCell = HuntEasyTarget(false);
            
            return randCell;
        }

        private Cell HuntHardTarget()
        {
            M.Log("AI.HuntPersona", "HuntHardTarget");
            int highest;
            // Only the cell is used; the highest probability value is discarded.
            Cell highestProbCell = m_Reasoning.GetHighestProbCell(out highest);
            return highestProbCell;
        }


        //returns a random attackable cell on the checkerboard pattern
        private Cell _GetMidDiffRandomCell(List<Cell> availableCells)
        {
            int[,] probMap = m_Reasoning.probMap;
            List<Cell> validCells = new List<Cell>();

            for (int i = 0; i < availableCells.Count; ++i)
            {
                Cell cell = availableCells[i];
                if (cell != null && cell.IsAttackable())
                {
                    // Keeps cells where row and column share parity, that is, where row + col is
                    // even: (2,4) and (3,5) are kept, (2,3) is not. Any ship lying across two
                    // adjacent cells covers one such cell, so searching half the grid can still
                    // find it.
                    bool rowIsEven = (cell.id.row % 2 == 0);
                    bool colIsEven = (cell.id.col % 2 == 0);
                    bool xoredEvens = (rowIsEven == colIsEven);
                    int prob = probMap[cell.id.row, cell.id.col];
                    bool isGettable = prob > 0;
                    if(xoredEvens)
                        validCells.Add(cell);
                }
            }

            if(validCells.Count > 0)
            {
                return (validCells[UnityEngine.Random.Range(0, validCells.Count)]);
            }
            return null;
        }
    }

    public class MethodicalHunter : HuntPersona
    {
        public MethodicalHunter(AIReasoning reasoning, AbilityPersona persona, AIPlayerLogic.EAIDifficulty diff) : base(reasoning, persona, diff)
        {
        }

        public override Battleship.Data.Cell GetTargetCell(GamePlayer.EState state)
        {
            M.Log("AI.HuntPersona", "MethodicalHunter GTC");
            return GetTargetCellAux(m_Diff);
        }
    }

    public class UnpredictableHunter : HuntPersona
    {
        public UnpredictableHunter(AIReasoning reasoning, AbilityPersona persona, AIPlayerLogic.EAIDifficulty diff) : base(reasoning, persona, diff)
        {
        }

        public override Battleship.Data.Cell GetTargetCell(GamePlayer.EState state)
        {
            M.Log("AI.HuntPersona", "UnpredictableHunter GTC");
            float rand = 1.0f;
            //if normal or hard, random between that AND lower
            if(m_Diff > AIPlayerLogic.EAIDifficulty.Easy)
            {
                rand = UnityEngine.Random.Range(0.0f, 1.0f);
                if(rand < 0.2f)
                    return GetTargetCellAux(m_Diff - 1);
            }
            return GetTargetCellAux(m_Diff);
        }
    }
}
