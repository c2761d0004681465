/*
 * AI state for the Corvus ability. On entry it caps the number of attacks at the opponent's count
 * of hit compartments. Each Update then gathers that many distinct hit cells from the opponent's
 * grid in random order, skipping cells enclosed by unattackable cells, and either cancels or
 * executes. Accept swaps each chosen cell for a random attackable cell near it (radius argument 1)
 * and submits those coordinates to the game. A successful execution clears the selection and sets
 * the exit flag that Update returns.
 */
using System;
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States {
  public class ACorvusState : PlayerState {
    Cell[] m_SelectedCells;
    int m_NumAttacks;
    bool m_Exit;

    public ACorvusState(Game game, GamePlayer player) : base(game, player) { }

    // --------------------------------------------------
    public override void Enter() {
      base.Enter();
      m_Exit = false;

      Grid attackGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
      m_NumAttacks = m_Player.FindAbility(Data.Action.ActionCorvus.TYPE_ID).accuracy;
      // Example: accuracy 3 against an opponent with 2 hit compartments gives 2 attacks, so the
      // selection array and Update's length check both use 2. With zero hit compartments the array
      // is empty.
      if(m_NumAttacks > m_Game.GetOpponentForPlayer(m_Player.playerId).GetNumHitCompartments()) m_NumAttacks = m_Game.GetOpponentForPlayer(m_Player.playerId).GetNumHitCompartments();
      m_SelectedCells = new Cell[m_NumAttacks];
    }

    public override bool Update() {
      // _DoCorvus always returns true, so every Update picks cells and tries to execute. With
      // fewer valid hit cells than attacks (the others enclosed), it is given up, so the AI
      // chooses another action.
      if(_DoCorvus()) {
        m_SelectedCells = _GetCorvusCells();
        if(m_SelectedCells.Length < m_NumAttacks) Cancel();
        else Accept();
      }
      return m_Exit;
    }

    // --------------------------------------------------
    bool _DoCorvus() {
      return true;
    }
    Cell[] _GetCorvusCells() {
      List<Cell> cells = new List<Cell>();
      // The opponent's valid hit cells are taken in random order, up to the number of attacks.
      Cell[] gridCells = m_Game.GetOpponentForPlayer(m_Player.playerId).grid.cellList;
      int[] order = Utils.RandomisedIndexArray(gridCells.Length);
      // The loop stops once m_NumAttacks cells are found or every index has been visited, so a
      // short result means too few valid cells; Update relies on that length to cancel.
      for(int i=0; i<order.Length && cells.Count < m_NumAttacks; i++) {
        Cell curr = gridCells[order[i]];
        if(_IsValidCell(curr) && !cells.Contains(curr)) cells.Add(curr);
      }
      return cells.ToArray();
    }
    public override void Accept() {
      Coord[] coords = new Coord[m_SelectedCells.Length];
      for(int i=0; i<coords.Length; i++) {
        Cell c = GridLogic.GetRandomAttackableCellNearCell(m_SelectedCells[i], 1);
        coords[i] = c.id;
      }
      Data.Ability abilityUsed = m_Player.FindAbility(Data.Action.ActionCorvus.TYPE_ID);
      Data.Action.ActionCorvus action = new Data.Action.ActionCorvus(m_Player.playerId, abilityUsed, coords);
      Data.Action.EActionErrorCode res = m_Game.ExecuteAction(action);
      // Only a successful execution exits. On any error code the flag stays false and the next
      // Update runs the whole selection again.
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

    bool _IsValidCell(Cell cell) {
      // A cell qualifies when it is HIT and not surrounded within radius 1 by unattackable cells,
      // which pairs with Accept needing an attackable cell near each pick.
      return cell.state == Cell.State.HIT && !GridLogic.CellIsEnclosedByUnattackableCells(cell, 1);
    }

    // --------------------------------------------------
    public override bool IsAcceptAvailable() { return AllCellsSelected() && !m_Exit; }
    public override bool IsCancelAvailable() { return true; }

    // --------------------------------------------------
    public override void Cancel() {
      Exit ();
    }

    // --------------------------------------------------
    public override void Exit() {
      // Clearing the slots makes AllCellsSelected false, so IsAcceptAvailable reports false after
      // exit for two reasons.
      for(int i=0; i<m_SelectedCells.Length; i++) {
        m_SelectedCells[i] = null;
      }
      m_Exit = true;
    }

    public override string GetInstructions() {
      return "Corvus: Pick " + m_NumAttacks + " hit cells. Legionaries will attack one random cell per selected target.";
    }
  }
}
