/*
 * AI state for the Salvo ability. Enter reads the ability once and sizes the selection to its
 * accuracy. Each Update draws distinct random shootable cells on the opponent's grid, then cancels
 * when there are too few or executes the salvo with their coordinates. Success or Cancel clears
 * the selection and sets the exit flag that Update returns.
 */
using System;
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States {
  public class ASalvoState : PlayerState {
    Cell[] m_SelectedCells;
    Ability m_Ability;
    bool m_Exit;

    public ASalvoState(Game game, GamePlayer player) : base(game, player) { }

    // --------------------------------------------------
    public override void Enter() {
      base.Enter();
      m_Ability = m_Player.FindAbility(Data.Action.ActionSalvo.TYPE_ID);
      m_SelectedCells = new Cell[m_Ability.accuracy];
      m_Exit = false;

      Grid attackGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
    }

    bool _DoSalvo() {
      return true;
    }

    void _GetSalvoCells() {
      Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
      List<Cell> cells = new List<Cell>();
      // Duplicates are redrawn until enough distinct cells exist, or every shootable cell is taken
      // when the grid has fewer than the accuracy value.
      int numCells = GridLogic.GetRandomShootableCells(grid, true, m_Ability.accuracy).Count;
      // The loop ends only when GetRandomShootableCell can yield numCells distinct cells, so the
      // count taken above sets a target the draws must be able to reach.
      while(cells.Count < numCells) {
        Cell cell = GridLogic.GetRandomShootableCell(grid);
        if(!cells.Contains(cell)) cells.Add(cell);
      }
      m_SelectedCells = cells.ToArray();
    }

    // --------------------------------------------------
    public override bool Update() {
      // _DoSalvo always returns true, so each Update draws a fresh set and executes. A salvo
      // that can't be filled is given up, so the AI chooses another action.
      if(_DoSalvo()) {
        _GetSalvoCells();
        if(m_SelectedCells.Length < m_Ability.accuracy) Cancel();
        else Accept();
      }
      return m_Exit;
    }

    public override void Accept() {
      Coord[] coords = new Coord[m_SelectedCells.Length];
      for(int i=0; i<coords.Length; i++) {
        coords[i] = m_SelectedCells[i].id;
      }

      Data.Action.ActionSalvo action = new Data.Action.ActionSalvo(m_Player.playerId, m_Ability, coords);

      Data.Action.EActionErrorCode res = m_Game.ExecuteAction(action);
      // On an error code the flag stays false and the next Update draws a fresh set.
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
    public override bool IsAcceptAvailable() { return AllCellsSelected() && !m_Exit; }
    public override bool IsCancelAvailable() { return true; }

    // --------------------------------------------------
    public override void Cancel() {
      Exit ();
    }

    // --------------------------------------------------
    public override void Exit() {
      for(int i=0; i<m_SelectedCells.Length; i++) {
        m_SelectedCells[i] = null;
      }
      m_Exit = true;
    }

    public override string GetInstructions() {
      return "Salvo: Select 4 cells to attack in rapid succession";
    }
  }
}
