/*
 * Places ships on a Grid, queries the cells around a location, and picks target cells at random
 * for play. Placement goes through CanAttachShip, which checks every compartment's grid
 * coordinate, before AttachShip writes the ship into each Cell; DetachShip clears the cells again,
 * and RelocateShips chains detaching and attaching. The random placers sort ships by span, then
 * try random free cells and random rotations without replacement, either attaching for real or
 * checking collisions virtually against ships already positioned. Neighbourhood helpers scan a
 * square around a coordinate and treat a null cell from the grid indexer as off the grid. Results
 * that can fail are ints from ErrorCode, with NONE equal to 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FENLEREN.Debugging;

namespace Battleship.Data.Logic
{
    public static class GridLogic
    {
        /// <summary>
        /// Returned cast to int; NONE is the first member, so it is 0, which is why the placement
        /// code can also test results against a literal 0.
        /// </summary>
        public enum ErrorCode
        {
            NONE,
            ATTACH_OUT_OF_BOUNDS,
            ATTACH_NON_EMPTY_CELL,
            ATTACH_NON_UNATTACKED_CELL,
            DETACH_SHIP_WAS_HIT,
        }

        /// <summary>
        /// Checks each compartment at its current grid coordinate (ship location plus rotation
        /// applied to the compartment's relative id) and returns the first failure in compartment
        /// order; the grid is not changed. A ship with no compartments passes.
        /// </summary>
        public static int CanAttachShip(Grid grid, Ship ship)
        {
            for (int i = 0; i < ship.compartmentList.Length; ++i)
            {
                ShipCompartment compartment = ship.compartmentList[i];

                Coord coord = compartment.GetGridCoord();

                Cell cell = grid[coord];

                if (cell == null)
                {
                    // A null cell means the coordinate lies outside the grid.
                    return (int)ErrorCode.ATTACH_OUT_OF_BOUNDS;
                }

                // A cell already holding a ship with the same fleetIndex does not block, so a ship
                // can be checked against cells it already occupies.
                if (cell.ship != null && cell.ship.fleetIndex != ship.fleetIndex)
                {
                    return (int)ErrorCode.ATTACH_NON_EMPTY_CELL;
                }


                // Placement is refused on any cell whose state is not UNATTACKED, even if the cell
                // holds no ship.
                if (cell.state != Cell.State.UNATTACKED)
                {
                    return (int)ErrorCode.ATTACH_NON_UNATTACKED_CELL;
                }
            }
            return (int)ErrorCode.NONE;
        }

        /// <summary>
        /// Writes the ship into the grid only after CanAttachShip has passed for every compartment,
        /// so a failed call leaves the grid untouched; returns NONE (0) on success.
        /// </summary>
        public static int AttachShip(Grid grid, Ship ship)
        {
            int error = 0;
            if ((error = CanAttachShip(grid, ship)) != (int)ErrorCode.NONE)
            {
                return error;
            }

            for (int i = 0; i < ship.compartmentList.Length; ++i)
            {
                ShipCompartment compartment = ship.compartmentList[i];
                Coord coord = compartment.GetGridCoord();

                Cell cell = grid[coord];
                if (cell != null)
                {
                    // The cell receives the ship together with the index of the compartment lying
                    // on it.
                    cell.SetShip(ship, i);
                }
            }
            return error;
        }

        /// <summary>
        /// True for a ship that has taken at least one hit but still has an unhit compartment;
        /// false for empty cells, untouched ships and sunk ships.
        /// </summary>
        public static bool HasKnownButUnsunkShip(Cell c)
        {
            return c.ship != null && !IsShipDestroyed(c.ship) && ShipCompartmentsDestroyed(c.ship) > 0;
        }

        /// <summary>
        /// Refuses to detach a ship once any compartment is HIT, so damage already dealt stays on
        /// the grid.
        /// </summary>
        public static int CanDetachShip(Grid grid, Ship ship)
        {
            // do not detach if any of the ship parts have been hit
            for (int i = 0; i < ship.compartmentList.Length; ++i)
            {
                ShipCompartment compartment = ship.compartmentList[i];

                if (compartment.IsHit())
                {
                    return (int)ErrorCode.DETACH_SHIP_WAS_HIT;
                }
            }
            return (int)ErrorCode.NONE;
        }

        /// <summary>
        /// Clears the cells at the ship's current location and rotation, so it has to run before
        /// those are changed, or the old cells keep the ship. Nothing is cleared when CanDetachShip
        /// refuses.
        /// </summary>
        public static int DetachShip(Grid grid, Ship ship)
        {
            int error = 0;
            if ((error = CanDetachShip(grid, ship)) != (int)ErrorCode.NONE)
            {
                return error;
            }

            for (int i = 0; i < ship.compartmentList.Length; ++i)
            {
                ShipCompartment compartment = ship.compartmentList[i];
                Coord coord = compartment.GetGridCoord();

                Cell cell = grid[coord];
                cell.ClearShip();
            }
            return error;
        }

        /// <summary>
        /// Returns true only when every compartment is HIT; a ship with no compartments counts as
        /// destroyed.
        /// </summary>
        public static bool IsShipDestroyed(Ship ship)
        {
            for (int i = 0; i < ship.compartmentList.Length; ++i)
            {
                ShipCompartment compartment = ship.compartmentList[i];

                if (compartment.state != ShipCompartment.State.HIT)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects up to eight surrounding cells (four with includeDiagonals false): the two in
        /// the same row first, then the cells above and below for each column offset. Cells off the
        /// grid are skipped, so edge and corner cells return fewer.
        /// </summary>
        public static Cell[] CellNeighbours(Cell c, bool includeDiagonals = true)
        {
            List<Cell> neighbours = new List<Cell>();
            Coord rootCoord = c.id;
            Grid grid = c.grid;
            Cell test;

            Cell left = grid[rootCoord.row + 0, rootCoord.col + 1];
            if (left != null)
            {
                neighbours.Add(left);
            }

            Cell right = grid[rootCoord.row + 0, rootCoord.col - 1];
            if (right != null)
            {
                neighbours.Add(right);
            }

            // With diagonals, k runs -1, 0, 1 and each step adds a cell above and below; without,
            // only k = 0, giving the two cells straight above and below.
            int k = (includeDiagonals) ? -1 : 0;
            int end = (includeDiagonals) ? 2 : 1;

            for (; k < end; ++k)
            {
                test = grid[rootCoord.row - 1, rootCoord.col + k];
                if (test != null)
                {
                    neighbours.Add(test);
                }
                test = grid[rootCoord.row + 1, rootCoord.col + k];
                if (test != null)
                {
                    neighbours.Add(test);
                }
            }

            return neighbours.ToArray();
        }

        /// <summary>
        /// Counts cells in the (2·radius+1)-wide square around location, excluding location itself,
        /// whose state equals the given state. For radius 1 up to 8 cells are tested; radius 0 or
        /// less tests none and returns 0.
        /// </summary>
        public static int GetNumCellsNearLocation(Grid grid, Coord location, Cell.State state, int radius)
        {
            int count = 0;
            for (int i = -radius; i <= radius; i++)
            {
                for (int j = -radius; j <= radius; j++)
                {
                    if (i == 0 && j == 0)
                    {
                        continue;
                    }

                    // Coordinates outside the grid give a null cell and are not counted, so
                    // locations near the border see fewer cells.
                    Coord coord = location + new Coord(i, j);

                    Cell cell = grid[coord];
                    if (cell != null && cell.state == state)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same square scan as GetNumCellsNearLocation, counting ship compartments not yet HIT and,
        /// when includeMines is set, cells in the MINE state; the two tests add to the count
        /// independently for each cell.
        /// </summary>
        public static int GetNumIntactCompartmentsNearLocation(Grid grid, Coord location, int radius, bool includeMines = true)
        {
            int count = 0;
            for (int i = -radius; i <= radius; i++)
            {
                for (int j = -radius; j <= radius; j++)
                {
                    if (i == 0 && j == 0)
                    {
                        continue;
                    }

                    Coord coord = location + new Coord(i, j);

                    Cell cell = grid[coord];

                    if (cell != null)
                    {
                        if (cell.ship != null && cell.GetShipCompartment().state != ShipCompartment.State.HIT)
                        {
                            ++count;
                        }
                        if (includeMines && cell.state == Cell.State.MINE)
                        {
                            ++count;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Stops at the first cell in the square, centre excluded, that holds any ship, hit or not.
        /// </summary>
        public static bool IsShipNearby(Grid grid, Coord location, int radius)
        {
            for (int i = -radius; i <= radius; i++)
            {
                for (int j = -radius; j <= radius; j++)
                {
                    if (i == 0 && j == 0)
                    {
                        continue;
                    }

                    Coord coord = location + new Coord(i, j);

                    Cell cell = grid[coord];

                    if (cell != null)
                    {
                        if (cell.ship != null)
                        {
                            return true;
                        }
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// Fills sonars with every PROBE cell in the square around location, centre excluded; the
        /// list is always created and is empty when the result is false.
        /// </summary>
        public static bool IsSonarNearby(Grid grid, Coord location, int radius, out List<Cell> sonars)
        {
            sonars = new List<Cell>();
            for (int i = -radius; i <= radius; i++)
            {
                for (int j = -radius; j <= radius; j++)
                {
                    if (i == 0 && j == 0)
                    {
                        continue;
                    }

                    Coord coord = location + new Coord(i, j);

                    Cell cell = grid[coord];

                    if (cell != null)
                    {
                        if (cell.state == Cell.State.PROBE)
                        {
                            sonars.Add(cell);
                        }
                    }
                }
            }
            return (sonars.Count > 0);
        }

        /// <summary>
        /// True when the cell lies on the grid border, meaning at least one of its four orthogonal
        /// neighbours is off the grid.
        /// </summary>
        public static bool CellHasEdge(Cell cell)
        {
            Grid grid = cell.grid;

            for (int i = -1; i <= 1; ++i)
            {
                for (int j = -1; j <= 1; ++j)
                {
                    // Keeps only offsets where i or j is zero: the four orthogonal neighbours plus
                    // (0,0); the cell itself is on the grid, so (0,0) never reports an edge.
                    if ((i == 0 || j == 0))
                    {
                        if (grid[cell.id.y + j, cell.id.x + i] == null)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns, as (i, j) offsets, the orthogonal directions in which the cell has no
        /// neighbour; an interior cell gives an empty array and a corner cell gives two.
        /// </summary>
        public static Coord[] GetCellEdges(Cell cell)
        {
            List<Coord> edges = new List<Coord>();
            Grid grid = cell.grid;

            for (int i = -1; i <= 1; ++i)
            {
                for (int j = -1; j <= 1; ++j)
                {
                    if ((i == 0 || j == 0))
                    {
                        if (grid[cell.id.y + j, cell.id.x + i] == null)
                        {
                            edges.Add(new Coord(i, j));
                        }
                    }
                }
            }

            return edges.ToArray();
        }

        /// <summary>
        /// Picks a random offset in [-range, range] on each axis and retries until it is non-zero
        /// and lands on the grid, then returns the absolute coordinate.
        /// </summary>
        public static Coord GetRandomCoordNearCell(Cell cell, int range = 1)
        {
            Grid grid = cell.grid;

            // Random.Next(min, max) excludes max, so range + 1 makes range itself reachable.
            int col = GameController.s_Random.Next(-range, range + 1);
            int row = GameController.s_Random.Next(-range, range + 1);

            Coord location = new Coord(col, row);

            while ((col == 0 && row == 0) || grid[cell.id + location] == null)
            {
                col = GameController.s_Random.Next(-range, range + 1);
                row = GameController.s_Random.Next(-range, range + 1);
                location = new Coord(col, row);
            }

            return cell.id + location;
        }

        /// <summary>
        /// Scans the square of half-width range, including the cell itself, and returns false as
        /// soon as any cell on the grid passes IsAttackable(false, true).
        /// </summary>
        public static bool CellIsEnclosedByUnattackableCells(Cell cell, int range=1)
        {
            Grid grid = cell.grid;

            for (int i = -range; i <= range; ++i)
            {
                for (int j = -range; j <= range; ++j)
                {
                    Coord c = new Coord(cell.id.x + i, cell.id.y + j);

                    if (grid[c] != null && grid[c].IsAttackable(false, true))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rejection-samples nearby coordinates until one is attackable. The enclosure check runs
        /// first and returns null with a logged error when nothing around the cell is attackable.
        /// </summary>
        public static Cell GetRandomAttackableCellNearCell(Cell cell, int range = 1)
        {
            if (CellIsEnclosedByUnattackableCells(cell))
            {
                M.LogError("GridLogic", "GetRandomAttackableCellNearCell: Cell was enclosed by unattackable cells!");
                return null; 
            }

            Coord coord = GetRandomCoordNearCell(cell, range);

            // GetRandomCoordNearCell only returns coordinates on the grid, so the indexer here
            // does not give null.
            while (!cell.grid[coord].IsAttackable(false, true))
            {
                coord = GetRandomCoordNearCell(cell, range);
            }

            return cell.grid[coord];
        }

        /// <summary>
        /// Chooses uniformly among all cells that pass IsAttackable(false, allowMines); returns
        /// null when none do.
        /// </summary>
        public static Cell GetRandomShootableCell(Grid grid, bool allowMines = true)
        {
            List<Cell> shootableCells = new List<Cell>();

            for (int i = 0; i < grid.cellList.Length; ++i)
            {
                if (grid.cellList[i].IsAttackable(false, allowMines))
                {
                    shootableCells.Add(grid.cellList[i]);
                }
            }
            if (shootableCells.Count == 0)
            {
                return null;
            }

            int index = GameController.s_Random.Next(shootableCells.Count);

            return shootableCells[index];
        }

        /// <summary>
        /// Picks up to num distinct attackable cells, leaving out any whose id appears in exclude.
        /// When there are no more candidates than num, all of them are returned in grid order
        /// without shuffling.
        /// </summary>
        public static List<Cell> GetRandomShootableCells(Grid grid, bool allowMines = true, int num = 1, Coord[] exclude = null)
        {
            List<Cell> shootableCells = new List<Cell>();
            List<Cell> cells = new List<Cell>();

            for (int i = 0; i < grid.cellList.Length; ++i)
            {
                if (grid.cellList[i].IsAttackable(false, allowMines))
                {
                    bool doExclude = false;
                    if (exclude != null)
                    {
                        for (int j = 0; j < exclude.Length; ++j)
                        {
                            if (exclude[j] == grid.cellList[i].id)
                            {
                                doExclude = true;
                            }
                        }
                    }

                    if (!doExclude)
                    {
                        shootableCells.Add(grid.cellList[i]);
                    }
                }
            }

            if (shootableCells.Count <= num)
            {
                return shootableCells;
            }

            int bounds = shootableCells.Count;

            // Partial Fisher–Yates: each picked cell is swapped to the end and bounds shrinks, so
            // no cell is chosen twice. With 5 candidates and num 2: pick from indices 0–4, say 1,
            // swap it with index 4, then pick from 0–3.
            while (cells.Count < num)
            {
                int index = GameController.s_Random.Next(bounds);

                cells.Add(shootableCells[index]);

                bounds--;

                Cell swap = shootableCells[bounds];
                shootableCells[bounds] = shootableCells[index];
                shootableCells[index] = swap;
            }
            return cells;
        }

        /// <summary>
        /// Counts HIT compartments: 0 for an untouched ship, compartmentList.Length once it is
        /// destroyed.
        /// </summary>
        public static int ShipCompartmentsDestroyed(Ship ship)
        {
            ShipCompartment[] compartmentList = ship.compartmentList;
            int numCompartments = compartmentList.Length;

            int numHit = 0;
            for (int i = 0; i < numCompartments; ++i)
            {
                if (compartmentList[i].IsHit())
                {
                    ++numHit;
                }
            }
            return numHit;
        }

        /// <summary>
        /// A grid coordinate together with the directions from it that a torpedo can travel, as
        /// produced by GetTorpedoCells.
        /// </summary>
        public class CoordDirectionPair
        {
            public Coord coordinate;
            public Coord[] directions = new Coord[0];

            public CoordDirectionPair(Coord coordinate, Coord[] directions)
            {
                this.coordinate = coordinate;
                this.directions = directions;
            }
        }

        /// <summary>
        /// Compares ships by the MagnitudeSquared of their span (max minus min relative compartment
        /// coordinate), the same measure as _ShipSize; rotation and location play no part.
        /// </summary>
        public static bool _CompareShipSizes(Ship a, Ship b)
        {
            Coord aMin, aMax;
            a.CalculateMinMaxCoord(out aMin, out aMax);

            Coord bMin, bMax;
            b.CalculateMinMaxCoord(out bMin, out bMax);

            return (aMax - aMin).MagnitudeSquared() < (bMax - bMin).MagnitudeSquared();
        }

        /// <summary>
        /// Size measure used for ordering: a ship with compartments at relative x 0 to 3 on one row
        /// has span (3, 0), so the span is measured, not the compartment count.
        /// </summary>
        public static int _ShipSize(Ship a)
        {
            Coord aMin, aMax;
            a.CalculateMinMaxCoord(out aMin, out aMax);
            return (aMax - aMin).MagnitudeSquared();
        }

        /// <summary>
        /// Lists the ids of cells with no ship attached; cells taken by ships attached earlier in
        /// the same placement run are therefore not offered again.
        /// </summary>
        private static Coord[] _CreateCellList(Grid grid)
        {
            List<Coord> emptyCoords = new List<Coord>();
            for (int i = 0; i < grid.cellList.Length; ++i)
            {
                if (grid.cellList[i].ship == null)
                {
                    emptyCoords.Add(grid.cellList[i].id);
                }
            }
            return emptyCoords.ToArray();
        }

        /// <summary>
        /// Checks ships[i] without touching the grid: in bounds on UNATTACKED cells, and no overlap
        /// with ships[0..i-1], the ships already positioned earlier in the sorted order. Later
        /// ships in the array are not checked, since their positions are not final yet.
        /// </summary>
        private static int VirtualAttachShip(Grid grid, int i, Ship[] ships)
        {
            Ship ship = ships[i];
            int err = ShipPositionedInGrid(grid, ship);
            if (err != 0)
            {
                return err;
            }

            for (int j = 0; j < i; ++j)
            {
                err = ShipsNotColliding(ship, ships[j]);
                if (err != 0)
                {
                    return err;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same check as the indexed overload, but against every ship in shipsOnGrid.
        /// </summary>
        private static int VirtualAttachShip(Grid grid, List<Ship> shipsOnGrid, Ship ship)
        {
            int err = ShipPositionedInGrid(grid, ship);
            if (err != 0)
            {
                return err;
            }

            for (int j = 0; j < shipsOnGrid.Count; ++j)
            {
                err = ShipsNotColliding(ship, shipsOnGrid[j]);
                if (err != 0)
                {
                    return err;
                }
            }
            return 0;
        }

        /// <summary>
        /// Selection sort in descending _ShipSize order into a new array; the caller's array keeps
        /// its order, but both arrays refer to the same Ship objects.
        /// </summary>
        private static Ship[] SortShipsBySize(Ship[] ships)
        {
            Ship[] shipsCopy = new Ship[ships.Length];

            for (int i = 0; i < ships.Length; ++i)
            {
                shipsCopy[i] = ships[i];
            }

            for (int i = 0; i < shipsCopy.Length - 1; ++i)
            {
                int max = i;
                int shipSize = _ShipSize(shipsCopy[i]);

                for (int j = i + 1; j < shipsCopy.Length; ++j)
                {
                    int testShipSize = _ShipSize(shipsCopy[j]);

                    if (testShipSize > shipSize)
                    {
                        max = j;
                        shipSize = testShipSize;
                    }
                }

                Ship tmp = shipsCopy[i];
                shipsCopy[i] = shipsCopy[max];
                shipsCopy[max] = tmp;
            }

            return shipsCopy;
        }

        /// <summary>
        /// Gives each ship in shipsToPlaceRandomly a random location and rotation that fits with
        /// shipsOnGrid and with the ships placed before it, largest span first. Only the Ship
        /// objects are changed; nothing is attached to the grid.
        /// </summary>
        public static void FindRandomLocationForShips(Grid grid, Ship[] shipsOnGrid, Ship[] shipsToPlaceRandomly)
        {
            Ship[] shipsCopy = SortShipsBySize(shipsToPlaceRandomly);
            int i, j;

            // Starts from the fixed ships and grows as each new ship is placed, so later ships are
            // checked against earlier ones.
            List<Ship> placedShips = new List<Ship>(shipsOnGrid);

            for (i = 0; i < shipsCopy.Length; ++i)
            {
                // Rebuilt per ship from cells with no attached ship; since this method attaches
                // nothing, overlap with ships placed in this run is caught by VirtualAttachShip
                // rather than by this list.
                Coord[] cellList = _CreateCellList(grid);
                int totalCells = cellList.Length;

                bool located = false;

                for (; totalCells > 0 && !located; --totalCells)
                {
                    // get cell location for current ship 
                    int cellIndex = GameController.s_Random.Next(totalCells);
                    Coord cell = cellList[cellIndex];

                    // Holds the four rotation values 0–3; each try picks one at random and the
                    // last untried one is moved into its slot, so every rotation is tried at most
                    // once per cell.
                    Coord.Rotation[] shipRotations = new Coord.Rotation[4];

                    // set ship location, remove cell from list
                    shipsCopy[i].location = cell;

                    // setup possible rotations - rotate ship and 
                    // check it will fit on the grid
                    for (j = 0; j < shipRotations.Length; ++j)
                    {
                        shipRotations[j] = (Coord.Rotation)j;
                    }

                    for (j = shipRotations.Length; j > 0 && !located; --j)
                    {
                        int shipRotationIndex = GameController.s_Random.Next(j);
                        Coord.Rotation shipRotation = shipRotations[shipRotationIndex];

                        shipsCopy[i].rotation = shipRotation;

                        if (VirtualAttachShip(grid, placedShips, shipsCopy[i]) == (int)ErrorCode.NONE)
                        {
                            located = true;
                            placedShips.Add(shipsCopy[i]);
                        }

                        // remove rotation
                        shipRotations[shipRotationIndex] = shipRotations[j - 1];
                    }

                    // Moves the last untried cell into the used slot before totalCells is
                    // decremented, so cells are sampled without repeats.
                    cellList[cellIndex] = cellList[totalCells - 1];
                }

                // When no cell and rotation fit, the ship keeps the last location and rotation
                // tried.
                if (!located)
                {
                    M.LogErrorF("GridLogic", "unable to place ship in grid");
                }
            }
        }

        /// <summary>
        /// Attempt to position ships in the grid randomly - checks for collision and sets attached property of Grid
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="ships"></param>
        /// <param name="attach"></param>
        public static void RandomPlaceShips(Grid grid, Ship[] ships, bool attach = true)
        {
            Ship[] shipsCopy = new Ship[ships.Length];

            for (int i = 0; i < ships.Length; ++i)
            {
                shipsCopy[i] = ships[i];
            }

            // Same largest-span-first selection sort as SortShipsBySize.
            for (int i = 0; i < shipsCopy.Length - 1; ++i)
            {
                int max = i;
                int shipSize = _ShipSize(shipsCopy[i]);

                for (int j = i + 1; j < shipsCopy.Length; ++j)
                {
                    int testShipSize = _ShipSize(shipsCopy[j]);

                    if (testShipSize > shipSize)
                    {
                        max = j;
                        shipSize = testShipSize;
                    }
                }

                Ship tmp = shipsCopy[i];
                shipsCopy[i] = shipsCopy[max];
                shipsCopy[max] = tmp;
            }

            for (int i = 0; i < shipsCopy.Length; ++i)
            {
                // When attach is true, ships attached earlier in this loop are already missing
                // from this list; when false, nothing is attached and collisions are found by
                // VirtualAttachShip.
                Coord[] cellList = _CreateCellList(grid);
                int totalCells = cellList.Length;

                bool located = false;

                for (; totalCells > 0 && !located; --totalCells)
                {
                    // get cell location for current ship 
                    int cellIndex = GameController.s_Random.Next(totalCells);
                    Coord cell = cellList[cellIndex];

                    Coord.Rotation[] shipRotations = new Coord.Rotation[4];

                    // set ship location, remove cell from list
                    shipsCopy[i].location = cell;

                    // setup possible rotations - rotate ship and 
                    // check it will fit on the grid
                    for (int j = 0; j < shipRotations.Length; ++j)
                    {
                        shipRotations[j] = (Coord.Rotation)j;
                    }

                    for (int j = shipRotations.Length; j > 0 && !located; --j)
                    {
                        int shipRotationIndex = GameController.s_Random.Next(j);
                        Coord.Rotation shipRotation = shipRotations[shipRotationIndex];

                        shipsCopy[i].rotation = shipRotation;

                        // AttachShip validates and writes into the grid in one step, so a
                        // successful try is final.
                        if (attach == true)
                        {
                            if (GridLogic.AttachShip(grid, shipsCopy[i]) == (int)GridLogic.ErrorCode.NONE)
                            {
                                located = true;
                            }
                        }
                        else
                        {
                            // The indexed VirtualAttachShip checks only against shipsCopy[0..i-1],
                            // the ships already placed in this call.
                            if (VirtualAttachShip(grid, i, shipsCopy) == (int)ErrorCode.NONE)
                            {
                                located = true;
                            }
                        }

                        // remove rotation
                        shipRotations[shipRotationIndex] = shipRotations[j - 1];
                    }

                    cellList[cellIndex] = cellList[totalCells - 1];
                }

                if (!located)
                {
                    M.LogErrorF("GridLogic", "unable to place ship in grid");
                }
            }
        }

        /// <summary>
        /// Detaches every relocated ship before attaching any, so a ship may move onto cells
        /// another relocated ship is leaving. Each entry in relocatedShips supplies a new location
        /// and rotation for the fleet ship with the same fleetIndex.
        /// </summary>
        public static void RelocateShips(Grid grid, Ship[] originalFleet, Ship[] relocatedShips)
        {
            for (int i = 0; i < relocatedShips.Length; ++i)
            {
                // Detaching uses the fleet ship's current location, so this has to happen before
                // that location is overwritten below.
                DetachShip(grid, originalFleet[relocatedShips[i].fleetIndex]);
            }

            for (int i = 0; i < relocatedShips.Length; ++i)
            {
                // The fleet's own Ship object is moved and attached; the relocatedShips entry only
                // carries the new position.
                Ship s = originalFleet[relocatedShips[i].fleetIndex];

                s.location = relocatedShips[i].location;
                s.rotation = relocatedShips[i].rotation;

                AttachShip(grid, s);
            }
        }

        /// <summary>
        /// The bounds and UNATTACKED checks from CanAttachShip without the occupancy test, for
        /// ships that are not attached to the grid.
        /// </summary>
        public static int ShipPositionedInGrid(Grid grid, Ship ship)
        {
            ShipCompartment[] compartments = ship.compartmentList;

            // ensure ship compartments are within bounds of grid
            for (int i = 0; i < compartments.Length; ++i)
            {
                Coord coord = compartments[i].GetGridCoord();
                Cell cell = grid[coord];
                if (cell == null)
                {
                    return (int)ErrorCode.ATTACH_OUT_OF_BOUNDS;
                }
                if (cell.state != Cell.State.UNATTACKED)
                {
                    return (int)ErrorCode.ATTACH_NON_UNATTACKED_CELL;
                }
            }

            return (int)ErrorCode.NONE;
        }

        /// <summary>
        /// Ships with the same fleetIndex are treated as one ship and do not collide. Otherwise
        /// every pair of compartments is compared by grid coordinate, and the first match reports
        /// ATTACH_NON_EMPTY_CELL.
        /// </summary>
        public static int ShipsNotColliding(Ship a, Ship b)
        {
            if (a.fleetIndex == b.fleetIndex)
            {
                return (int)ErrorCode.NONE;
            }

            ShipCompartment[] shipCompartments = a.compartmentList;
            ShipCompartment[] otherCompartments = b.compartmentList;

            for (int i = 0; i < shipCompartments.Length; ++i)
            {
                for (int j = 0; j < otherCompartments.Length; ++j)
                {
                    if (shipCompartments[i].GetGridCoord() == otherCompartments[j].GetGridCoord())
                    {
                        return (int)ErrorCode.ATTACH_NON_EMPTY_CELL;
                    }
                }
            }
            return (int)ErrorCode.NONE;
        }

        /// <summary>
        /// Skips entries with the ship's own fleetIndex, so the ship may appear in ships, and
        /// returns the first collision.
        /// </summary>
        public static int ShipNotCollidingWithOtherShips(Ship ship, Ship[] ships)
        {
            int err = (int)ErrorCode.NONE;
            for (int i = 0; i < ships.Length; ++i)
            {
                if (ships[i].fleetIndex == ship.fleetIndex)
                {
                    continue;
                }
                err = GridLogic.ShipsNotColliding(ship, ships[i]);
                if (err != (int)ErrorCode.NONE)
                {
                    return err;
                }
            }
            return err;
        }

        /// <summary>
        /// Validity for a ship not attached to the grid: bounds and cell state first, then overlap
        /// with the others in ships.
        /// </summary>
        public static int ShipPositionValid(Grid grid, Ship ship, Ship[] ships)
        {
            int err = ShipPositionedInGrid(grid, ship);

            if (err != (int)ErrorCode.NONE)
            {
                return err;
            }

            err = ShipNotCollidingWithOtherShips(ship, ships);

            return err;
        }

        /// <summary>
        /// Finds every border cell and the inward directions a torpedo could run from it. With
        /// filter, a direction is kept only if a walk from the cell along it meets an attackable
        /// cell before leaving the grid, and cells left with no direction are dropped.
        /// </summary>
        public static List<CoordDirectionPair> GetTorpedoCells(Grid grid, bool filter = true)
        {
            List<GridLogic.CoordDirectionPair> pairs = new List<GridLogic.CoordDirectionPair>();

            for (int i = 0; i < grid.cellList.Length; ++i)
            {
                Cell c = grid.cellList[i];

                if (GridLogic.CellHasEdge(c))
                {
                    Coord[] edges = GridLogic.GetCellEdges(c);
                    for (int j = 0; j < edges.Length; ++j)
                    {
                        // Edge offsets point off the grid; negating them turns each into a
                        // direction pointing into the grid.
                        edges[j] = -edges[j];
                    }
                    pairs.Add(new GridLogic.CoordDirectionPair(c.id, edges));
                }
            }

            if (!filter)
            {
                return pairs;
            }

            List<GridLogic.CoordDirectionPair> filteredPairs = new List<GridLogic.CoordDirectionPair>();

            // filter pairs with directions only
            for (int i = 0; i < pairs.Count; ++i)
            {
                GridLogic.CoordDirectionPair testPair = pairs[i];

                List<Coord> approvedDirections = new List<Coord>();

                for (int j = 0; j < testPair.directions.Length; ++j)
                {
                    bool endOfGrid = false;
                    Cell c = grid[testPair.coordinate];
                    Coord testDirection = testPair.directions[j];

                    // The walk starts on the border cell itself and ends at the first attackable
                    // cell or when the next coordinate is off the grid.
                    while (!endOfGrid && c != null)
                    {
                        if (c.IsAttackable(false, true))
                        {
                            endOfGrid = true;
                        }
                        c = grid[c.id + testDirection];
                    }

                    if (endOfGrid)
                    {
                        approvedDirections.Add(testDirection);
                    }
                }

                if (approvedDirections.Count > 0)
                {
                    filteredPairs.Add(new GridLogic.CoordDirectionPair(testPair.coordinate, approvedDirections.ToArray()));
                }
            }

            return filteredPairs;
        }
    }
}
