/*
 * AI state for the Sonar ability on the opponent's grid. Each Update collects MISS cells that pass
 * IsViableSonarCell and scores each by summing six entries of the AI's probability map around it.
 * It then executes the sonar action at the best-scoring cell. Update returns true on success or
 * when there is no candidate, and false when the game rejects the action. IsViableSonarCell is
 * static and needs no instance.
 */
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using FENLEREN.Debugging;

namespace Battleship.GameLogic.Player.States {
  public class ASonarState : PlayerState {
    Grid m_AttackGrid;
    GamePlayer m_AIPlayer;

    // --------------------------------------------------
    public ASonarState(Game game, GamePlayer player) : base(game, player) {
      m_AIPlayer = player;
      GamePlayer enemyPlayer = game.GetOpponentForPlayer(player.playerId);
      m_AttackGrid = enemyPlayer.grid;
    }

    // --------------------------------------------------
    public override void Enter() {
      M.Log("AI.ASonarState", "Enter");
      base.Enter();
    }

    bool _DoSonar(out Cell cell) {
      cell = _GetSonarCell();
      return true;
    }

    public static bool IsViableSonarCell(Cell c, Grid attackGrid) {
      if (c.state != Cell.State.MISS)
      {
        return false;
      }
      
      Bounds bounds = attackGrid.bounds;
      Coord id = c.id;
      // Cells in the first or last row, or the first or last column measured against bounds.h, are
      // rejected before neighbours are read.
      bool noNeighbourX = (id.row == 0 || id.row == bounds.h - 1);
      bool noNeighbourY = (id.col == 0 || id.col == bounds.h - 1);
      bool noNeighbour = noNeighbourX || noNeighbourY;
      if(noNeighbour)
      {
        return false;
      } 

      Cell[] neighbours = GridLogic.CellNeighbours(attackGrid[c.id], true);
      int neighboursLen = neighbours.Length;
      int attackableCount = 0;

      for (int j = 0; j < neighbours.Length; j++)
      {
        Cell nb = neighbours[j];
        bool hasProbeNeighbour = nb.state == Cell.State.PROBE;
        if (hasProbeNeighbour)
        {
          return false;
        }

        if (nb.IsAttackable()) attackableCount++;
      }

      // Example: if 8 neighbours are returned, at least 6 must be attackable; any PROBE neighbour
      // has already rejected the cell above.
      if (attackableCount < neighboursLen - 2) return false; // too few attackable neighbours to place sonar here

      return true;
    }

    int _CellMapValue(int h, int w, int[,] map) {
      int val = 0;
      int h1 = map.GetLength(0);
      int w1 = map.GetLength(1);
      // Indices outside the map add zero, so cells near the edge score lower instead of throwing.
      if (h >= 0 && h < h1 && w >= 0 && w < w1) { 
        val = map[h,w];
      }
      return val;
    }

    int _CellSonarValue(int h, int w, int[,] map) {
      int val = 0;
      // Sums the left and right entries on the same row plus the four diagonals, six in all; the
      // entries directly above and below are not included.
      val += _CellMapValue(h,   w-1, map);
      val += _CellMapValue(h,   w+1, map);
      val += _CellMapValue(h-1, w-1, map);
      val += _CellMapValue(h-1, w+1, map);
      val += _CellMapValue(h+1, w-1, map);
      val += _CellMapValue(h+1, w+1, map);
      return val;
    }

    Cell _CellBestSonarValue(List<Cell> possible) {
      M.Log("AI.ASonarState", "_CellBestSonarValue. possible: " + possible.Count);
      int[,] map = ((AIPlayerLogic)(m_AIPlayer.Logic)).reasoning.probMap;

      int highestValue = 0;
      Cell chosen = null;
      for(int i=0, len = possible.Count; i<len; i++) {
        Cell c = possible[i];
        // The map is indexed [row, col], using the coordinate's y and x.
        int row = c.id.y;
        int col = c.id.x;
        int val = _CellSonarValue(row,col,map);
        // The >= lets a later candidate with an equal score win; with non-negative scores any
        // non-empty list yields a cell, and an empty list yields null.
        if (val >= highestValue) {
          chosen = c;
          highestValue = val;
        }
      }
      M.Log("AI.ASonarState", "_CellBestSonarValue. chosen: " + chosen);
      return chosen;
    }

    Cell _GetSonarCell() {
      M.Log("AI.ASonarState", "_GetSonarCell");
      Cell[] cells = m_AttackGrid.cellList;
      int len = cells.Length;

      List<Cell> possible = new List<Cell>();
      for (int i = 0; i < len; i++) {
        Cell c = cells[i];

        if (c.state == Cell.State.MISS) {
          bool ok = IsViableSonarCell(c, m_AttackGrid);
          if (ok)
          {
            possible.Add(c);
          }
        }
      }

      Cell targetCell = _CellBestSonarValue(possible);
      return targetCell;
    }

    public override bool Update() {
      Cell cell;
      if (_DoSonar(out cell))
      {
        if (cell != null)
        {
          Coord tgtCoord = cell.id;
          Ability ability = m_Player.FindAbility(ActionSonar.TYPE_ID);
          ActionSonar action = new ActionSonar(m_Player.playerId, ability, tgtCoord);
          EActionErrorCode r = m_Game.ExecuteAction(action);
          if (r == EActionErrorCode.NoError)
          {
            return true;
          }
          // A rejected action returns false, and the next Update recomputes the candidates.
          return false;
        }
        else
        {
          // No viable cell counts as finished, so the AI leaves the state instead of waiting.
          return true;
        }
      }
      return false;
    }

    // --------------------------------------------------
    public override void Exit() {
    }
  }
}
