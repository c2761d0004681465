/*
 * Scores each cell of the opponent's grid by how many placements of the opponent's still-active
 * ships could cover it, and the AI picks its shots from these scores. BuildProbabilityMap runs one
 * pass that refills the enemy hit-cell list it shares with AIReasoning and rescores the cells. The
 * same pass records sonar probes and collects every fitting placement. It then boosts cells on
 * placements that run through known hits and rescales cells around sonars, before invoking the
 * callback. The query methods only read the scores, so they reflect the last build. A score of -1
 * marks a cell that must not be targeted, and the array keeps its values between builds.
 */
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using FENLEREN.Debugging;
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace Battleship.GameLogic.Player.AI {
    public class ProbabilityMap {
        private Game m_Game;                                        // REF
        /// <summary>
        /// Keyed by probed cell; the value is the lowest count of intact compartments within one
        /// cell of the probe seen in any build. Entries are never removed, so every later build
        /// applies them again.
        /// </summary>
        private Dictionary<Cell,int> m_Sonars;                      // list of sonars                   
        private int[,] m_ProbMap;                                   // rows x cols. -1 for invalid postitions according to map. 0 or greater possible hits.
        /// <summary>
        /// The same list instance that AIReasoning exposes, so clearing and refilling it during a
        /// build changes what the reasoning and the target personas read.
        /// </summary>
        private List<Cell> m_EnemyCells;                            // REF obtained from reasoning
        private GamePlayer m_Player;                                // REF ai player

        public int[,] map { get { return m_ProbMap; } }             // return checked probmap.

        public ProbabilityMap(AIReasoning reasoning) {            
            m_Player = reasoning.player;
            m_Game = reasoning.game;
            m_EnemyCells = reasoning.enemyCells;
            m_Sonars = new Dictionary<Cell, int>();
            // init with max dimensions of grid
            Grid attackGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
            int rows = attackGrid.bounds.h;
            int cols = attackGrid.bounds.w;            
            // The array is sized once, from the opponent grid at construction; every build and
            // query indexes it with that grid's row and column coordinates.
            m_ProbMap = new int[rows, cols];
        }

        /// <summary>
        /// The build runs on the calling thread, and the callback is invoked before this method
        /// returns.
        /// </summary>
        public void BuildProbabilityMap(Action callback) {
            M.Log("AI.ProbabilityMap", "_BuildProbabilityMap");
            ProbMapThread(callback);
        }

        /// <summary>
        /// One candidate placement: a ship, a rotation and an origin to which each rotated
        /// compartment offset is added. As a struct it is compared by field values, so the HashSet
        /// keeps one entry per distinct placement even when several cells find it.
        /// </summary>
        private struct SRotAndShip {
            public Ship ship;
            public Coord.Rotation rotation;
            public Coord origin;
        }

        private void ProbMapThread(Action callback) {
            // clear hit cells
            m_EnemyCells.Clear();        
            // Filled by the scoring below with every placement that fits, then read by the second
            // pass to find the placements that run through known hits.
            HashSet<SRotAndShip> possibleCombinations = new HashSet<SRotAndShip>();
            Grid attackGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
            int rows = attackGrid.bounds.h;
            int cols = attackGrid.bounds.w;
            M.Log("AI.ProbabilityMap", "bounds: " + rows + " " + cols);
            List<Ship> activeShips = attackGrid.player.GetActiveShips();
            for (int r = 0; r < rows; r++) {                
                for (int c = 0; c < cols; c++) {
                    Cell cell = attackGrid[r,c];                                        
                    if (cell != null) {                        
                        // A hit on a ship still afloat becomes a lead for targeting and is scored
                        // -1 so it is not shot again; the -1 also makes the next check fail, so
                        // the cell ends in the final else.
                        if (cell.state == Cell.State.HIT && cell.ship.IsActive()) {
                            m_EnemyCells.Add(cell);                            
                            m_ProbMap[r, c] = -1;
                        }
                        // The stored value comes from the previous build (0 on the first), so a
                        // cell left at -1 by an earlier build, for example by the sonar pass, is
                        // not rescored.
                        if (cell.IsAttackable() && m_ProbMap[r, c] > -1) {
                            m_ProbMap[r, c] = _PossibleHits(cell, attackGrid, activeShips, possibleCombinations);                            
                        } else if (cell.state == Cell.State.PROBE) {
                            int numSurrounding = GridLogic.GetNumIntactCompartmentsNearLocation(attackGrid, cell.id, 1);
                            if (!m_Sonars.ContainsKey(cell)) {
                                m_Sonars.Add(cell, numSurrounding);
                            } else if (numSurrounding < m_Sonars[cell]) {
                                m_Sonars[cell] = numSurrounding;
                            }
                            m_ProbMap[r, c] = -1;
                        } else {
                            m_ProbMap[r, c] = -1;
                        }
                    } else {
                        m_ProbMap[r,c] = -1;
                    }
                }
            }

            // Boosts run before the sonar pass, so boosted values are also scaled by the sonar
            // multiplier.
            if (m_EnemyCells.Count > 0) {
                _ProbMapSecondPass(possibleCombinations);
            }

            // do sonar pass
            _SonarPass();

            // debug prob map
            string row = string.Empty;
            // In the debug dump each value is left-padded with zeros to two characters, so 5
            // prints as 05 while -1 and boosted values print unchanged; the last line numbers the
            // columns.
            for (int r = 0; r < rows; r++) {
                for (int c = 0; c < cols; c++) {                    
                    int j = m_ProbMap[r, c];
                    string s = j + string.Empty;
                    s = s.PadLeft(2, '0');
                    row += s + ",";
                }
                row += " : " + r + "\n";
            }
            row += "----------------------------------------\n";
            for (int c = 0; c < cols; c++) {
                string s = c + string.Empty;
                s = s.PadLeft(2, '0');
                row += s +",";
            }
            M.Log("AI.AIReasoning", "prob map:\n" + row);
            M.Log("AI.AIReasoning", "_BuildProbabilityMap end of scan. Enemy cells: " + m_EnemyCells.Count);
            if (callback != null)
                callback();
        }

        /// <summary>
        /// For every known hit cell, finds each placement that covers it and adds 100 to every
        /// unhit cell of that placement that still scores above 0. A cell gains 100 per pair of hit
        /// cell and placement, so a free cell on two placements through one hit rises by 200.
        /// </summary>
        private void _ProbMapSecondPass(HashSet<SRotAndShip> possibleCombinations) {
            int numCells = m_EnemyCells.Count;
            Grid attackGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
            for (int e = 0; e < numCells; e++) {
                Cell cell = m_EnemyCells[e];
                Coord cellCoord = cell.id;
                int numCombinations = possibleCombinations.Count;
                foreach (SRotAndShip s in possibleCombinations) {
                    ShipCompartment[] compartments = s.ship.compartmentList;
                    Coord origin = s.origin;
                    Coord.Rotation r = s.rotation;
                    int numCompartments = compartments.Length;
                    // check if cell from enemy cells is in the list of possible cells
                    for (int k = 0; k < numCompartments; k++) {
                        ShipCompartment compartment = compartments[k];
                        Coord current = origin + (r * compartment.id);
                        if (current == cellCoord) {
                            // found it
                            // boost combination in our prob map
                            for (int f = 0; f < numCompartments; f++) {
                                compartment = compartments[f];
                                // Hit compartments are skipped, and the value check leaves cells
                                // at -1 or 0 unboosted.
                                if (compartment.state == ShipCompartment.State.HIT) continue;
                                current = origin + (r * compartment.id);
                                int cVal = m_ProbMap[current.row, current.col];
                                if (cVal > 0) {
                                    // boost it by 100 points
                                    m_ProbMap[current.row, current.col] += 100;
                                }
                            }                            
                            // Scanning of this placement stops once it matches; a placement
                            // through two known hits still matches once per hit, adding 200 to its
                            // cells.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rescales the cells around each recorded sonar: a non-negative score becomes score *
        /// count * 10 - 1, and any result below 0 becomes -1. Score 6 with count 2 gives 119, while
        /// count 0 or score 0 gives -1 and excludes the cell. A cell next to two sonars is scaled
        /// twice.
        /// </summary>
        private void _SonarPass() {             
            IEnumerator enumerator = m_Sonars.GetEnumerator();
            while (enumerator.MoveNext()) {
                KeyValuePair<Cell,int> sonar = (KeyValuePair<Cell, int>) enumerator.Current;
                Cell[] neigh = GridLogic.CellNeighbours(sonar.Key);
                int len = neigh.Length;
                int numCompartmentsInside = sonar.Value;
                for (int n = 0; n < len; n++) {
                    Cell nn = neigh[n];
                    int val = m_ProbMap[nn.id.row, nn.id.col];
                    if (val >= 0) {
                        m_ProbMap[nn.id.row, nn.id.col] *= (numCompartmentsInside * 10);
                        m_ProbMap[nn.id.row, nn.id.col]--;
                    }
                    if (m_ProbMap[nn.id.row, nn.id.col] < 0 || val < 0) {
                        // set to negative so that the cell is not considered attackable.
                        m_ProbMap[nn.id.row, nn.id.col] = -1;
                    }
                }
            }            
        }

        public int GetMostValuableRow(bool reverse, bool allowHoles, out int lineValue) {
            return _GetMostValuableLine(true, reverse, allowHoles, out lineValue);            
        }

        public int GetMostValuableCol(bool reverse, bool allowHoles, out int lineValue) {
            return _GetMostValuableLine(false, reverse, allowHoles, out lineValue);
        }

        /// <summary>
        /// Sums the non-negative scores along each row (horizontal) or column and returns the index
        /// of the line with the largest sum, with that sum in lineValue. With all cells attackable,
        /// rows [-1,3,5] and [4,4,0] give running sums 3,8 and 4,8,8, so row 0 wins with 8 because
        /// only a strictly larger sum replaces the best.
        /// </summary>
        private int _GetMostValuableLine(bool horizontal, bool reverse, bool allowHoles, out int lineValue) {
            Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;            
            int bestLine = 0;
            int rows = m_ProbMap.GetLength(0);
            int cols = m_ProbMap.GetLength(1);
            int numLines = horizontal ? rows : cols;
            int numCells = horizontal ? cols : rows;
            int highScore = -1;
            lineValue = -1;
            // the following is to prevent artifacts where entire lines with 0 cells to attack take the crown from rows with valid ones.
            bool found = false;
            for (int line = 0; line < numLines; line++) {
                int score = 0;
                for (int c = 0; c < numCells; c++) {
                    int cIndex = horizontal ? line : c;
                    int rIndex = horizontal ? c : line;
                    cIndex = reverse ? numLines - cIndex - 1 : cIndex;
                    rIndex = reverse ? numCells - rIndex - 1 : rIndex;
                    Cell cell = horizontal ? grid[line, c] : grid[c, line];
                    int localScore = horizontal ? m_ProbMap[line, c] : m_ProbMap[c, line];
                    if (localScore < 0)
                        continue;
                    if (!found && cell != null && cell.IsAttackable(false, true)) {
                        found = true;
                    }
                    if (found) {
                        score += localScore;
                        if (score > highScore) {
                            highScore = score;
                            bestLine = line;
                        }
                    }                                    
                }
            }
            lineValue = highScore;
            return bestLine;
        }

        /// <summary>
        /// Score of one cell: the number of ways the active ships, in all four rotations, can be
        /// laid over it, or -1 if the cell cannot be attacked.
        /// </summary>
        private int _PossibleHits(Cell c, Grid attackGrid, List<Ship> activeShips, HashSet<SRotAndShip> possibleCombinations) {
            if (c.IsAttackable()) {
                int hits = 0;
                int numShips = activeShips.Count;
                for (int i = 0; i < numShips; i++) {                    
                    hits += _ShipFitsCell(activeShips[i], c, possibleCombinations);
                }
                return hits;
            }
            return -1;
        }

        private int _ShipFitsCell(Ship s, Cell c, HashSet<SRotAndShip> possibleCombinations) {            
            int NUM_POSSIBLE_ROTATIONS = 4;
            int hits = 0;
            for (int r = 0; r < NUM_POSSIBLE_ROTATIONS; ++r) {
                Coord.Rotation rot = (Coord.Rotation) r;
                int check = _ShipFitsCellRotation(s, c, rot, possibleCombinations);
                hits += check;
            }            
            return hits;
        }        

        /// <summary>
        /// Counts the unhit compartments of s that can be anchored on c with rotation r while every
        /// compartment of the ship lands on a valid cell, and records each such placement. If two
        /// of three unhit compartments fit this way, it returns 2 and adds two placements.
        /// </summary>
        private int _ShipFitsCellRotation(Ship s, Cell c, Coord.Rotation r,  HashSet<SRotAndShip> possibleCombinations) {
            ShipCompartment[] compartments = s.compartmentList;
            Grid grid = c.grid;
            int count = 0;
            int maxCount = 0;
            int numComps = compartments.Length;
            for (int cmp = 0; cmp < numComps; cmp++) {
                if (compartments[cmp].IsHit()) continue;
                bool res = true;     
                // The start offset uses the rotation under test r, the same rotation the cells
                // below are laid out with.
                Coord start = c.id - (r * compartments[cmp].id);                
                for (int i = 0; i < numComps; ++i) {
                    ShipCompartment comp = compartments[i];
                    Coord cell = start + r * comp.id;
                    if (!_IsValidShipCell(grid, cell)) {
                        res = false;
                        break;
                    }
                }
                if (res) {
                    count++;
                    // count only grows, so maxCount always equals count and the method returns the
                    // number of fitting anchors.
                    if (count > maxCount) {
                        maxCount = count;
                    }
                    // add to combinations
                    _AddToPossibleCombinations(s, r, start, possibleCombinations);
                }                
            }
            return maxCount;
        }

        private void _AddToPossibleCombinations(Ship s, Coord.Rotation r, Coord origin, HashSet<SRotAndShip> possibleCombinations) {
            SRotAndShip sRS = new SRotAndShip {
                origin = origin,
                rotation = r,
                ship = s
            };
            possibleCombinations.Add(sRS);
        }

        /// <summary>
        /// A placement cell is valid if it exists and either is attackable with a score above -1 or
        /// is a hit on a ship still afloat, so placements may run through known hits. During the
        /// first pass, cells not yet reached in scan order are judged by the score left from the
        /// previous build.
        /// </summary>
        private bool _IsValidShipCell(Grid grid, Coord position) {
            Cell cell = grid[position];
            if (cell == null) {
                return false;
            }
            bool isActiveEnemyHitCell = cell.state == Cell.State.HIT && cell.ship.IsActive();
            bool check = m_ProbMap[cell.id.row, cell.id.col] > -1;
            return (check && cell.IsAttackable()) || isActiveEnemyHitCell;
        }        

        /// <summary>
        /// Checks the cell at the given offset from cell: if it lies in the grid, scores above
        /// highest and is attackable, updates highest and newTarget and returns true. Calling it
        /// for several offsets with the same refs leaves the best neighbour in newTarget.
        /// </summary>
        public bool IsHighTarget(int rowIncr, int colIncr, Cell cell, ref int highest, ref Cell newTarget) {
            int col = cell.id.col;
            int row = cell.id.row;
            int checkRow = row + rowIncr;
            int checkCol = col + colIncr;
            int rows = cell.grid.bounds.h;
            int cols = cell.grid.bounds.w;

            if (checkRow >= 0 && checkCol >= 0 && checkRow < rows && checkCol < cols) {
                int val = m_ProbMap[checkRow, checkCol];
                if (val > -1 && val > highest) {
                    Cell aux = cell.grid[cell.id.row + rowIncr, cell.id.col + colIncr];
                    if (aux.IsAttackable()) {
                        highest = val;
                        newTarget = aux;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans row by row and keeps the first cell with the highest score, so ties go to the
        /// lowest row, then the lowest column. Returns null with highest -1 when every score is -1;
        /// attackability is not rechecked here.
        /// </summary>
        public Cell GetHighestProbCell(out int highest) {
            M.Log("AI.ProbabilityMap", "GetHighestProbCell");
            highest = -1;
            int rows = m_ProbMap.GetLength(0);
            int cols = m_ProbMap.GetLength(1);
            Cell highestCell = null;
            Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
            for (int r = 0; r < rows; r++) {
                for (int c = 0; c < cols; c++) {
                    int val = m_ProbMap[r, c];
                    if (val > -1 && val > highest) {
                        Cell cell = grid[r,c];
                        highest = m_ProbMap[r, c];
                        highestCell = cell;
                    }
                }                
            }
            return highestCell;
        }
    }
}
