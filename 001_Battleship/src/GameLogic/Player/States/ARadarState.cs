/*
 * AI state for the Radar ability. Each Update scans the opponent's grid for cells that are
 * attackable, hold an active ship, and have a compartment not already in the RADAR state. It picks
 * one of them at random and executes the radar action there. Enter can end the state at once
 * depending on difficulty and reasoning. Success or Cancel clears the selection and sets the exit
 * flag that Update returns.
 */
using System;
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Logic;

namespace Battleship.GameLogic.Player.States {
  public class ARadarState : PlayerState {
    Cell m_SelectedCell;
    bool m_Exit;

    public ARadarState(Game game, GamePlayer player) : base(game, player) { }

    // --------------------------------------------------
    public override void Enter() {
      base.Enter();
      m_Exit = false;

      GamePlayer oppPlayer = m_Game.GetOpponentForPlayer(m_Player.playerId);
      AIPlayerLogic ai = (AIPlayerLogic)m_Player.Logic;
      // On non-easy difficulty, the state exits at once if the AI's own reasoning already
      // tracks enemy cells.
      if (ai.aiDiff != AIPlayerLogic.EAIDifficulty.Easy) {
        if (ai.reasoning.enemyCells.Count > 0) {
          Exit();
        }
      }
    }

    bool _IsValidCell(Cell cell) {
      bool attackable = cell.IsAttackable(false, true);
      bool hasActiveShip = cell.ship != null && cell.ship.IsActive();
      // Because cell.ship is checked first, GetShipCompartment runs only when a ship is present,
      // and a cell without one fails this test as well.
      bool hasNoRadar = cell.ship != null && cell.GetShipCompartment().state != ShipCompartment.State.RADAR;
      return attackable && hasActiveShip && hasNoRadar;
    }

    void _GetRadarCell() {
      m_SelectedCell = null;
      Cell[] cells = m_Game.GetOpponentForPlayer(m_Player.playerId).grid.cellList;
      int len = cells.Length;

      List<Cell> possibleCells = new List<Cell>();

      // find eligable cells
      for(int i=0; i<len; i++) {
        if(_IsValidCell(cells[i])) possibleCells.Add(cells[i]);
      }

      if (possibleCells.Count > 0) {
        m_SelectedCell = possibleCells[UnityEngine.Random.Range(0, possibleCells.Count)];
      }
    }

    public override bool Update() {
      // The cell is picked again on every call; with no candidate nothing is executed and the flag
      // is returned as it stands.
      _GetRadarCell();
      if (m_SelectedCell != null) {
        Accept();
      }
      return m_Exit;
    }

    // --------------------------------------------------
    public override void Accept() {
      Data.Ability abilityUsed = m_Player.FindAbility(Data.Action.ActionRadar.TYPE_ID);
      Data.Action.ActionRadar action = new Data.Action.ActionRadar(m_Player.playerId, abilityUsed, m_SelectedCell.id);
      Data.Action.EActionErrorCode res = m_Game.ExecuteAction(action);
      // A failed execution leaves the flag false, so the next Update draws a new random cell.
      if(res == Data.Action.EActionErrorCode.NoError) {
        Exit();
      }
    }

    // --------------------------------------------------
    public override bool IsAcceptAvailable() {return m_SelectedCell != null;}
    public override bool IsCancelAvailable() { return true; }

    // --------------------------------------------------
    public override void Cancel() {
      Exit ();
    }

    // --------------------------------------------------
    public override void Exit() {
      m_SelectedCell = null;
      m_Exit = true;
    }

    public override string GetInstructions() {
      return "Radar: Will reveal a random ship piece of your opponent";
    }
  }
}
