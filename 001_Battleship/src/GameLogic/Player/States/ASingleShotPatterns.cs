/*
 * Helper for the AI's single-shot targeting that inspects the opponent's grid around a candidate
 * cell. FitsAttackPattern returns 1 when a run of two or more HIT cells starts right next to the
 * cell in a straight line. It returns 2 when two destroyed compartments flank the cell on the same
 * axis, and 0 otherwise. CanBePartOfShip asks whether an active ship has a hit compartment from
 * which the same step lands on an attackable cell. Both methods read only the grid captured at
 * construction.
 */
using System.Collections.Generic;
using FENLEREN.Debugging;
using Battleship.Data;

namespace Battleship.GameLogic.Player.States {
  public class ASingleShotPatterns {
    Game m_Game;
    Grid m_AttackGrid;

    // --------------------------------------------------
    public ASingleShotPatterns(Game game, GamePlayer player) {
      m_Game = game;
      m_AttackGrid = m_Game.GetOpponentForPlayer(player.playerId).grid;
    }

    // --------------------------------------------------
    public int FitsAttackPattern
      (
       Cell cell,
       List<ShipCompartment> destroyedComps
       ) {
      Coord id = cell.id;
      int col = id.col;
      int row = id.row;
      Coord left      = new Coord(col - 1, row);
      Coord right     = new Coord(col + 1, row);
      Coord bot       = new Coord(col,     row + 1);
      Coord top       = new Coord(col,     row - 1);

      int hzDestroyed = 0;
      int vtDestroyed = 0;
      // The hit-run test comes first, so a cell that matches both patterns scores 1.
      if (_CompartmentsInSequence(cell)) return 1;
      foreach(ShipCompartment sc in destroyedComps) {
        Grid attackGrid = m_AttackGrid;
        Cell destroyedCell = attackGrid[sc.GetGridCoord()];
        Coord destroyed = destroyedCell.id;
        // The counters are passed by ref and persist across iterations, so the two flanking
        // compartments can sit anywhere in the list.
        if (_GapInCompartments(destroyed, left, right, top, bot, ref hzDestroyed, ref vtDestroyed)) {
          return 2;
        }
      }
      // not fit pattern
      return 0;
    }


    public bool CanBePartOfShip(Cell c, ShipCompartment neighbourDestroyed) {
      M.LogF("AI.SingleShotPatterns", "canbepartofship " + c.id + " " + neighbourDestroyed.GetGridCoord());
      List<Ship> activeShips = m_AttackGrid.player.GetActiveShips();
      foreach (Ship ship in activeShips) {
        // True as soon as any active ship fits; false only when none does.
        if (_CellsFitShip(ship, c, neighbourDestroyed)) {
          return true;
        }
      }
      M.LogF("AI.SingleShotPatterns", "canbepartofship " + c.id + " " + neighbourDestroyed.GetGridCoord() + " return False");
      return false;
    }
    
    bool _CellsFitShip(Ship s, Cell neighbour, ShipCompartment compDestroyed) {
      Cell destroyed = m_AttackGrid[compDestroyed.GetGridCoord()];
      Coord neighbourCoord = neighbour.id;
      // The offset is the step from the destroyed cell to the candidate; applying it to each hit
      // compartment asks whether that ship could extend the same way from there.
      Coord offset = neighbourCoord - destroyed.id;
      List<ShipCompartment> comps = new List<ShipCompartment>(s.compartmentList);
      foreach (var ship in comps) {
        if (ship.IsHit()) {
          Coord shipCoord = ship.id;
          Coord supposedNeighbourID = ship.GetGridCoord() + offset;
          Cell supposedNeighbourCell = m_AttackGrid[supposedNeighbourID];
          // A missing cell or one that cannot be attacked does not count as a fit.
          if(supposedNeighbourCell != null && supposedNeighbourCell.IsAttackable()) return true;
        }
      }
      return false;
    }


    bool _CompartmentsInSequence(Cell c) {
      Coord id = c.id;

      // check if should target in a specific direction
      int count1 = _CompartmentsInSequence(c, 0, -1);
      if (count1 > 1) {
        return true;
      }
      int count2 = _CompartmentsInSequence(c, 0, 1);
      if(count2 > 1) {
        return true;
      }
      int count3 = _CompartmentsInSequence(c, -1, 0);
      if(count3 > 1) {
        return true;
      }
      int count4 = _CompartmentsInSequence(c, 1, 0);
      if(count4 > 1) {
        return true;
      }
      return false;
    }

    int _CompartmentsInSequence(Cell c, int rowIncr, int colIncr) {
      Coord id = new Coord(c.id.col + colIncr, c.id.row + rowIncr);
      Grid attackGrid = m_AttackGrid;
      Cell cc = attackGrid[id];
      // Recursion stops at the first cell that is missing or not HIT, so the result is the length
      // of the unbroken run; example: hits one and two steps away followed by a miss give 2.
      if (cc != null && cc.state == Cell.State.HIT) {
        return 1 + _CompartmentsInSequence(cc, rowIncr, colIncr);
      }
      return 0;
    }

    bool _GapInCompartments(Coord cid, Coord left, Coord right, Coord top, Coord bot, ref int hzDestroyed, ref int vtDestroyed) {
      // The else means a coordinate adds to at most one axis; two on either axis completes the
      // pattern.
      if(cid == left || cid == right) hzDestroyed++;
      else if(cid == top || cid == bot) vtDestroyed++;
      return (hzDestroyed == 2 || vtDestroyed == 2);
    }
  }
}
