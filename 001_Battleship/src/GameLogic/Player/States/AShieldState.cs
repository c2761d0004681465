/*
 * AI state for the Shield ability on its own grid. Enter caps the shield count at the AI's intact
 * compartments. Each Update draws one random cell whose ship is not destroyed: it removes the cell
 * if it is already selected, or adds it to the first free slot if it is an intact compartment
 * without a shield. Once no more shields can be added, an Update that neither adds nor removes a
 * cell executes the action. Success or Cancel clears the slots and sets the exit flag.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States {
  public class AShieldState : PlayerState
  {
    Cell[] m_SelectedCells;
    int m_NumShields;
    int m_NumSelectedShields;
    Ability m_Ability;
    bool m_Exit;
    Grid m_DefenseGrid;

    // --------------------------------------------------
    public AShieldState(Game game, GamePlayer player) : base(game, player) {
      // The defence grid is captured once, at construction, from the player passed in.
      m_DefenseGrid = player.grid;
    }

    // --------------------------------------------------
    public override void Enter() {
      base.Enter();
      M.Log("AI.ShieldState", "Enter");

      m_NumSelectedShields = 0;
      m_Ability = m_Player.FindAbility(Data.Action.ActionShield.TYPE_ID);

      m_Exit = false;
      m_NumShields = m_Ability.accuracy;
      // Example: accuracy 4 with 3 intact compartments gives 3 slots.
      if(m_NumShields > m_Player.GetNumIntactCompartments(false))
        m_NumShields = m_Player.GetNumIntactCompartments(false);
      m_SelectedCells = new Cell[m_NumShields];
    }

    // --------------------------------------------------
    bool _IsValidCell(Cell cell) {
      // Requires a ship compartment that is still INTACT, on a cell not already under a shield or
      // a broken shield.
      return cell.ship != null &&
        cell.GetShipCompartment().state == ShipCompartment.State.INTACT &&
        cell.state != Cell.State.SHIELD &&
        cell.state != Cell.State.BROKEN_SHIELD;
    }

    // --------------------------------------------------
    public override bool Update() {
      Cell cell;
      if(_DoShield(out cell)) {
        if(cell != null) {
          for(int i=0; i<m_SelectedCells.Length; i++) {
            if(m_SelectedCells[i] == cell) { // de-select current cell
              // Removal moves the slot at index m_NumSelectedShields into the removed slot and
              // clears it, keeping the filled slots packed at the front.
              m_SelectedCells[i] = m_SelectedCells[m_NumSelectedShields];
              m_SelectedCells[m_NumSelectedShields] = null;
              m_NumSelectedShields--;
              return false;
            }
          }
          if(_IsValidCell(cell)) {
            for(int i=0; i<m_SelectedCells.Length; i++) { // add a new cell
              if(m_SelectedCells[i] == null) {
                m_SelectedCells[i] = cell;
                // m_NumSelectedShields holds the index of the slot just filled rather than a
                // count, which is what _CanAddMoreShields compares against.
                m_NumSelectedShields = i;
                return false;
              }
            }
          }
        }
        // if enough cells have been selected, accept
        if(!_CanAddMoreShields()) {
          Accept();
        }
      }
      return m_Exit;
    }

    // --------------------------------------------------
    bool _CanAddMoreShields() {
      // Example: with 4 shields, filling slot 3 sets m_NumSelectedShields to 3; 3 < 3 is false, so
      // the next Update that adds nothing executes the action.
      return m_NumSelectedShields < m_NumShields-1;
    }

    bool _DoShield(out Cell cell) {
      cell = _GetShieldCell();
      return true;
    }

    Cell _GetShieldCell() {
      Cell[] cells = m_DefenseGrid.cellList;
      int len = cells.Length;
      List<Cell> possibleCells = new List<Cell>();
      for (int i=0; i<len; i++) {
        Cell c = cells[i];
        // Only destroyed ships are excluded here, so a draw may land on a hit or shielded
        // compartment; _IsValidCell in Update rejects those.
        if (_HasActiveShip(c) && !possibleCells.Contains(c)) {
          possibleCells.Add(c);
        }
      }
      
      if (possibleCells.Count > 0) {
        Cell targetCell = possibleCells[UnityEngine.Random.Range(0, possibleCells.Count)];
        return targetCell;
      }
      return null;
    }
    
    bool _HasActiveShip(Cell c) {
      return c.ship != null && !GridLogic.IsShipDestroyed(c.ship);
    }

    // --------------------------------------------------
    public override void Accept() {
      Coord[] coords = new Coord[m_SelectedCells.Length];
      for(int i=0; i<coords.Length; i++) {
        // Unfilled slots keep the array's default value, so the action always receives one entry
        // per slot.
        if(m_SelectedCells[i] != null)
          coords[i] = m_SelectedCells[i].id;
      }

      Data.Action.ActionShield action = new Data.Action.ActionShield(m_Player.playerId, m_Ability, coords);

      Data.Action.EActionErrorCode res = m_Game.ExecuteAction(action);
      // On an error the flag stays false, and later Updates keep drawing cells.
      if(res == Data.Action.EActionErrorCode.NoError) {
        Exit();
      }
    }

    bool AllCellsSelected() {
      for(int i=0; i<m_SelectedCells.Length; i++) {
        if(m_SelectedCells[i] == null) return false;
      }
      return true;
    }

    // --------------------------------------------------
    public override void Cancel() {
      Exit();
    }

    // --------------------------------------------------
    public override bool IsAcceptAvailable() { return AllCellsSelected() && !m_Exit; }
    public override bool IsCancelAvailable() { return true; }

    // --------------------------------------------------
    public override bool ShowOwnGrid() {return true;}

    // --------------------------------------------------
    public override void Exit() {
      for(int i=0; i<m_SelectedCells.Length; i++) {
        m_SelectedCells[i] = null;
      }
      m_Exit = true;
    }

    public override string GetInstructions() {
      return "Shield: Pick 4 cells to place a shield over - protecting each cell from 1 attack.";
    }
  }
}
