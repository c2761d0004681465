/*
 * Lays a mine on a cell of the AI's own grid. Each Update collects the valid cells and prefers
 * those where every neighbour has at least one intact compartment within radius 1. If none qualify
 * it falls back to any valid cell, and then it accepts. When no valid cell exists, Accept exits
 * without executing. HasViableMineCells is static and uses a different test based on nearby PROBE
 * cells.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States {
  /// <summary>
  /// AI state that lays a mine on one of the AI's own unattacked, empty cells.
  /// </summary>
  public class AMineState : PlayerState {
    Cell m_SelectedCell;
    bool m_Exit;

    public AMineState(Game game, GamePlayer player) : base(game, player) { }

    // --------------------------------------------------
    public override void Enter() {
      base.Enter();
      M.Log("AI.AMineState", "Enter");

      m_Exit = false;
      m_SelectedCell = null;
    }

    static bool _IsValidCell(Cell cell) {
      // Only unattacked cells with no ship can take a mine (ActionMine's rules); HasViableMineCells
      // looks for such a cell next to a probe.
      return cell.state == Cell.State.UNATTACKED && cell.ship == null;
    }

    bool _DoMine() {
      return true;
    }
    void _GetMineCell() {
      M.Log("AI.AMineState", "_GetMineCell");
      Grid grid = m_Player.grid;
      Cell[] cells = grid.cellList;
      int len = cells.Length;

      List<Cell> validCells = new List<Cell>();

      // find eligible cells
      for (int i = 0; i < len; i++) {
        Cell c = cells[i];
        if (_IsValidCell(c)) validCells.Add(c);
      }

      // filter cells without intact compartments in vincinity
      if (validCells.Count > 1) {
        List<Cell> possibleCells = FilterPossibleMineCells(validCells);
        if (possibleCells.Count > 0)
          m_SelectedCell = possibleCells[UnityEngine.Random.Range(0, possibleCells.Count)];
      }

      // pick a random cell
      if (m_SelectedCell == null && validCells.Count > 0) m_SelectedCell = validCells[UnityEngine.Random.Range(0, validCells.Count)];

      if (m_SelectedCell != null) {
        M.Log("AI.AMineState", "selectedCell " + m_SelectedCell.id);
      }else {
        M.LogWarning("AI.AMineState", "selectedCell is null!");
      }
    }

    List<Cell> FilterPossibleMineCells(List<Cell> cells) {
      List<Cell> filteredCells = new List<Cell>();
      foreach(Cell c in cells) {
        bool ok = true;
        // One neighbour with zero intact compartments nearby rejects the cell; the inner loop
        // keeps scanning, but nothing can set ok back to true.
        Cell[] neighbours = GridLogic.CellNeighbours(c, true);
        foreach(Cell n in neighbours) {
          int num = GridLogic.GetNumIntactCompartmentsNearLocation(m_Player.grid, n.id, 1);
          if (num == 0) ok = false;
        }
        if (ok) filteredCells.Add(c);
      }
      return filteredCells;
    }

    public override bool Update() {
      // Update returns m_Exit, so the state ends after a successful execution, a missing cell or
      // Cancel; after an execution error it picks a cell again on the next call.
      if (!m_Exit && _DoMine())
      {
        _GetMineCell();
        Accept();
      }
      return m_Exit;
    }

    public override void Accept() {
      // With no valid cell the state gives up instead of executing, so the AI can move on to
      // another action.
      if (m_SelectedCell == null) {
        Exit();
      } else {
        M.Log("AI.AMineState", "Executing mine");
        Data.Ability abilityUsed = m_Player.FindAbility(Data.Action.ActionMine.TYPE_ID);
        Data.Action.ActionMine action = new Data.Action.ActionMine(m_Player.playerId, abilityUsed, m_SelectedCell.id);
        Data.Action.EActionErrorCode res = m_Game.ExecuteAction(action);
        if (res == Data.Action.EActionErrorCode.NoError)
        {
          M.Log("AI.AMineState", "exiting mine state");
          Exit();
        }
      }
    }

    // --------------------------------------------------
    public override void Cancel() {
      Exit();
    }

    public override bool IsAcceptAvailable() {
      return m_SelectedCell != null;
    }
    
    /// <summary>
    /// Unlike _GetMineCell, this needs a valid cell with at least one PROBE cell within radius 1 on
    /// the given grid, and it returns true at the first such cell.
    /// </summary>
    public static bool HasViableMineCells(Grid grid) {
      Cell[] cells = grid.cellList;
      int len = cells.Length;
      for (int i = 0; i < len; i++) {
        Cell c = cells[i];
        if (_IsValidCell(c) && GridLogic.GetNumCellsNearLocation(grid, c.id, Cell.State.PROBE, 1) > 0) return true;
      }
      return false;
    }

    public override bool IsCancelAvailable() {
      return true;
    }

    public override bool ShowOwnGrid() {
      return false;
    }

    // --------------------------------------------------
    public override void Exit() {
      m_SelectedCell = null;
      m_Exit = true;
    }

    public override string GetInstructions() {
      return "Mine: Pick an empty cell on your own grid. If your opponent hits it, he receives 2 random attacks on his grid.";
    }
  }
}
