/*
 * Holds the AI's reasoning over the opponent's grid and routes each decision to a strategy: with
 * no entries in enemyCells the hunt persona decides, otherwise the target persona does. Init must
 * run first, because it creates enemyCells, the ProbabilityMap and both personas, which share one
 * AbilityPersona and the difficulty taken from AIPlayerLogic. DeliberateAction rebuilds the
 * probability map before choosing an ability, and GetTargetCell first drops enemy cells whose ship
 * is no longer active before choosing a cell. The remaining public members are queries the
 * personas use: emptiness counts per row or column, highest-probability cells and neighbours, and
 * random neighbours filtered by nearby sonar results.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.GameLogic.Rules;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.AI
{
    public class AIReasoning
    {
        public enum AISstate
        {
            Hunt,
            Target,
        }

        public enum EHuntPersona
        {
            Methodical,
            Unpredictable,
            Count
        }

        public enum ETargetPersona
        {
            Focused,
            Scattergun,
            Unpredictable,
            Count
        }

        protected AIPlayerLogic m_Logic;
        protected Game m_Game;
        protected GamePlayer m_Player;
        protected HuntPersona m_HuntPersona;
        protected TargetPersona m_TargetPersona;
        protected ProbabilityMap m_Map;

        public Cell targetCell { get; private set; }
        public GamePlayer player { get { return m_Player; } }
        public Game game { get { return m_Game; } }
        /// <summary>
        /// Known cells of enemy ships; as long as it is non-empty, both the ability choice and the
        /// cell choice go to the target persona. Filtering reads each entry's ship, so entries are
        /// expected to have one.
        /// </summary>
        public List<Cell> enemyCells { get; private set; }
        /// <summary>
        /// Indexed [row, col], matching the opponent grid's g[row, col] indexer as the hunt
        /// personas use it.
        /// </summary>
        public int[,] probMap { get { return m_Map.map; } }

        /// <summary>
        /// For the opponent grid, counts attackable cells in each row and in each column, keeping
        /// at most h/2 rows and w/2 columns with the highest counts as (index, count) pairs. The
        /// lists keep insertion order and are not sorted by count. For example, a 10 by 10 grid
        /// keeps up to 5 rows and 5 columns.
        /// </summary>
        internal void GetSortedEmptyLines(  out List<KeyValuePair<int, int>> emptyInRow,
                                            out List<KeyValuePair<int, int>> emptyInCol)
        {
            emptyInRow = new List<KeyValuePair<int, int>>();
            emptyInCol = new List<KeyValuePair<int, int>>();

            GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Player.playerId);
            Grid g = opponent.grid;
            int r = g.bounds.h;
            int c = g.bounds.w;

            int outer = r;
            int inner = c;
            int maxRow = r / 2;
            int maxCol = c / 2;

            for(int i = 0; i < outer; ++i)
            {
                int numEmpty = 0;
                for(int j = 0; j < inner; ++j)
                {
                    int x = i;
                    int y = j;
                    // Null cells lie outside the playable shape and are not counted.
                    Cell cell = g[x, y];
                    if(cell == null)
                        continue;
                    if(cell.IsAttackable())
                        ++numEmpty;
                }
                _AddToKVList(i, numEmpty, maxRow, emptyInRow);
            }

            outer = c;
            inner = r;
            for(int i = 0; i < outer; ++i)
            {
                int numEmpty = 0;
                for(int j = 0; j < inner; ++j)
                {
                    int x = j;
                    int y = i;
                    Cell cell = g[x, y];
                    if(cell == null)
                        continue;
                    if(cell.IsAttackable())
                        ++numEmpty;
                }
                _AddToKVList(i, numEmpty, maxCol, emptyInCol);
            }
        }

        /// <summary>
        /// Fills the list up to max entries; after that, a new pair replaces the entry with the
        /// smallest value only if that value is strictly below v. With max 2 and {(0,3),(1,5)},
        /// adding (2,4) gives {(1,5),(2,4)}, while adding (3,3) changes nothing. With max 0,
        /// nothing is ever added.
        /// </summary>
        private void _AddToKVList(int k, int v, int max, List<KeyValuePair<int, int>> lst)
        {

            if(lst.Count < max)
            {
                lst.Add(new KeyValuePair<int, int>(k, v));
                return;
            }

            int indexMin = -1;
            int localMin = v;
            for(int q = 0; q < lst.Count; ++q)
            {
                if(lst[q].Value < localMin)
                {
                    indexMin = q;
                    localMin = lst[q].Value;
                }
            }
            if(indexMin >= 0)
            {
                lst.RemoveAt(indexMin);
                lst.Add(new KeyValuePair<int, int>(k, v));
            }
        }

        /// <summary>
        /// Checks the four orthogonal neighbours only; IsHighTarget updates highest and rc by
        /// reference, so rc stays null and highest stays -1 unless one of the calls sets them.
        /// </summary>
        public Cell GetHighestProbNeighbour(Cell cell, out int highest)
        {
            M.Log("AI.Reasoning", "GetHighestProbNeighbour of " + cell.id);
            Cell rc = null;
            highest = -1;
            m_Map.IsHighTarget(-1, 0, cell, ref highest, ref rc);
            m_Map.IsHighTarget( 1, 0, cell, ref highest, ref rc);
            m_Map.IsHighTarget( 0,-1, cell, ref highest, ref rc);
            m_Map.IsHighTarget( 0, 1, cell, ref highest, ref rc);
            return rc;
        }

        public int GetMostValuableRow(bool reverse, bool allowHoles, out int numEmpty)
        {
            return m_Map.GetMostValuableRow(reverse, allowHoles, out numEmpty);
        }

        public int GetMostValuableCol(bool reverse, bool allowHoles, out int numEmpty)
        {
            return m_Map.GetMostValuableCol(reverse, allowHoles, out numEmpty);
        }

        public int GetMostEmptyRow(bool reverse, bool allowHoles, out int numEmpty)
        {
            return _GetMostEmptyLine(true, reverse, allowHoles, out numEmpty);
        }

        public int GetMostEmptyCol(bool reverse, bool allowHoles, out int numEmpty)
        {
            return _GetMostEmptyLine(false, reverse, allowHoles, out numEmpty);
        }

        /// <summary>
        /// Counts attackable cells per line. When allowHoles is false, a null cell met after at
        /// least one counted cell stops that line's count. A higher count always wins, and a tie
        /// replaces the current best on a coin flip. For example, row counts 3, 5, 5 pick row 1
        /// first, then row 2 with 50% chance. Because numEmpty starts at -1, the first line is
        /// always taken, and an empty grid returns -1.
        /// </summary>
        private int _GetMostEmptyLine(bool horizontal, bool reverse, bool allowHoles, out int numEmpty)
        {
            GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Player.playerId);
            Grid g = opponent.grid;
            int r = g.bounds.h;
            int c = g.bounds.w;

            int outer = horizontal ? r : c;
            int inner = horizontal ? c : r;
            int index = -1;
            numEmpty = -1;

            for(int i = 0; i < outer; ++i)
            {
                int numLocalEmpty = 0;
                for(int j = 0; j < inner; ++j)
                {
                    int x = horizontal ? i : j;
                    int y = horizontal ? j : i;
                    x = reverse ? outer - x - 1 : x;
                    y = reverse ? inner - y - 1 : y;
                    // Rows use the grid's first index and columns its second, the same layout as
                    // GetSortedEmptyLines.
                    Cell cell = horizontal ? g[i, j] : g[j, i];

                    if(cell != null && cell.IsAttackable())
                    {
                        ++numLocalEmpty;
                    }
                    else if(cell == null && numLocalEmpty > 0 && !allowHoles)
                    {
                        break;
                    }
                }
                if(numLocalEmpty > numEmpty || (numLocalEmpty == numEmpty && UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f))
                {
                    numEmpty = numLocalEmpty;
                    index = i;
                }
            }
            return index;
        }

       
        /// <summary>
        /// Both personas receive the same AbilityPersona instance and the difficulty read from the
        /// logic; a Count value matches no case and leaves that persona field unassigned.
        /// </summary>
        public void Init(AIPlayerLogic logic, Game game, GamePlayer player, EHuntPersona huntPersona, ETargetPersona targetPersona, AbilityPersona.EAbilityPersona abilityPersona, GamePlayer.EState prefAbility)
        {
            m_Logic  = logic;
            m_Game   = game;
            m_Player = player;
            enemyCells = new List<Cell>();
            m_Map = new ProbabilityMap(this);

            AIPlayerLogic.EAIDifficulty diff = m_Logic.aiDiff;
            AbilityPersona persona = new AbilityPersona(abilityPersona, m_Logic, prefAbility);
            M.Log("AI.AIReasoning", "diff: " + diff + " personas: " + huntPersona + "," + targetPersona + "," + abilityPersona + "," + prefAbility);
            switch (huntPersona)
            {
                case EHuntPersona.Methodical:
                    m_HuntPersona = new MethodicalHunter(this, persona, diff);
                break;
                case EHuntPersona.Unpredictable:
                    m_HuntPersona = new UnpredictableHunter(this, persona, diff);
                break;
            }

            switch (targetPersona)
            {
                case ETargetPersona.Focused:
                    m_TargetPersona = new FocusedTargeter(this, persona, diff);
                break;
                case ETargetPersona.Scattergun:
                    m_TargetPersona = new ScattergunTargeter(this, persona, diff);
                break;
                case ETargetPersona.Unpredictable:
                    m_TargetPersona = new UnpredictableTargeter(this, persona, diff);
                break;
            }
        }

        public GamePlayer.EState DeliberateAction()
        {
            M.Log("AI.AIReasoning", "DeliberateAction");

            // The map is rebuilt on every decision so the personas read the grid's current state.
            m_Map.BuildProbabilityMap(null);

            if (enemyCells.Count == 0)
            {
                return m_HuntPersona.ChooseHuntAction();
            }
            else
            {
                return m_TargetPersona.ChooseTargetAction();
            }
        }

        public Cell GetTargetCell(GamePlayer.EState state)
        {
            M.Log("AI.AIReasoning", "GTC enemy cells: " + enemyCells.Count);

            // Cells of ships that are no longer active are removed first, so a sunk ship cannot
            // keep the AI in targeting mode.
            _FilterEnemyCells();

            if (enemyCells.Count == 0)
            {
                return m_HuntPersona.GetTargetCell(state);
            }
            else
            {
                return m_TargetPersona.GetTargetCell(state);
            }
        }

        private void _FilterEnemyCells()
        {
            M.Log("AI.AIReasoning", "_FilterEnemyCells before: " + enemyCells.Count);
            var count = enemyCells.Count;
            // Cells are collected first and removed afterwards, because removing while indexing by
            // position would shift the remaining entries.
            List<Cell> toRemove = new List<Cell>();

            for (int i = 0; i < count; ++i)
            {
                if (!enemyCells[i].ship.IsActive())
                {
                    toRemove.Add(enemyCells[i]);
                }
            }

            count = toRemove.Count;
            for (int i = 0; i < count; ++i)
            {
                enemyCells.Remove(toRemove[i]);
            }
            M.Log("AI.AIReasoning", "_FilterEnemyCells after: " + enemyCells.Count);
        }

        public Cell GetHighestProbCell(out int highest)
        {
            M.Log("AI.AIReasoning", "GetHighestProbCell");
            return m_Map.GetHighestProbCell(out highest);
        }

        /// <summary>
        /// Picks a random valid cell from the eight surrounding cells. Returns null when there is
        /// no valid neighbour.
        /// </summary>
        public Cell GetAttackableNeighbour(Cell target, out List<Cell> allNeighbours)
        {
            int row = target.id.row;
            int col = target.id.col;
            Grid g = game.GetOpponentForPlayer(player.playerId).grid;
            List<Cell> neighbours = new List<Cell>();

            for (int i = -1; i < 2; ++i)
            {
                for (int j = -1; j < 2; ++j)
                {
                    if (i == 0 && j == 0)
                        continue;
                    Cell n = g[row + i, col + j];
                    if(CellIsValidTarget(n))
                    {
                        neighbours.Add(n);
                    }
                }
            }

            // The integer form of Random.Range excludes its maximum, so rand is a valid index
            // whenever the list is non-empty; allNeighbours is always set, even when it is empty.
            int rand = UnityEngine.Random.Range(0, neighbours.Count);

            allNeighbours = neighbours;
            return neighbours.Count > 0 ? neighbours[rand] : null;
        }

        /// <summary>
        /// A cell qualifies when it is non-null and attackable. If one or more sonar cells lie
        /// within distance 1 of it, the cell is rejected when any of those sonar cells has zero
        /// intact compartments within distance 1 of itself.
        /// </summary>
        public bool CellIsValidTarget(Cell c)
        {
            if(c != null && c.IsAttackable())
            {
                Grid g = game.GetOpponentForPlayer(player.playerId).grid;
                List<Cell> nearSonar;
                if( GridLogic.IsSonarNearby(g, c.id, 1, out nearSonar) )
                {
                    foreach(Cell s in nearSonar)
                    {
                        int numInnerComps = GridLogic.GetNumIntactCompartmentsNearLocation(g, s.id, 1);
                        if(numInnerComps == 0)
                        {
                            return false;
                        }
                    }

                    return true;
                }

                return true;
            }
            return false;
        }
    }
}
