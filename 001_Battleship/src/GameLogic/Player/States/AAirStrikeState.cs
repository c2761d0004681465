/*
 * Drives an AI player's air strike turn: each Update picks a target line on the opponent's grid,
 * builds an ActionAirStrike for it and submits it to the game. Easy difficulty picks a random row
 * or column from the reasoning's sorted empty-line lists. Hard compares the most valuable row with
 * the most valuable column and takes the higher. Both set m_Horizontal and take the first
 * attackable cell in that line, if any. That cell's id is reduced to a line coordinate in
 * m_CurrentCoord, which Accept passes to the action together with m_Horizontal. Update keeps
 * returning false until a successful execution or a Cancel calls Exit, which sets m_Exit.
 */
namespace Battleship.GameLogic.Player.States
{
	using System;
	using System.Collections.Generic;
	using Battleship.Data;
	using Battleship.Data.Action;
	using Battleship.Data.Extensions;
	using Battleship.Data.Logic;
	using FENLEREN.Debugging;
	using UnityEngine;
	using Actions = Battleship.Data.Action;

	public class AAirStrikeState : PlayerState
	{
		/// <summary>
		/// Cell chosen by the last _GetAirStrikeCell; Exit clears it to null.
		/// </summary>
		private Data.Cell m_SelectedCell;
		/// <summary>
		/// Line coordinate handed to the action: (0, y) for a horizontal strike and (x, 0) for a
		/// vertical one, taken from m_SelectedCell's id.
		/// </summary>
		private Coord     m_CurrentCoord;
		/// <summary>
		/// Value Update returns; true tells the caller this state is finished. Only Exit sets it
		/// and Enter clears it.
		/// </summary>
		private bool      m_Exit;
		/// <summary>
		/// Strike orientation sent with the action; every Easy or Hard pick overwrites it before
		/// the coordinate is computed, so this default only holds until the first pick.
		/// </summary>
		private bool      m_Horizontal = true;

		public AAirStrikeState(Game game, GamePlayer player) : base(game, player)
		{
		}

		private int axis
		{
			get { return m_Horizontal ? 0 : 1; }
		}

		/// <summary>
		/// Zeroes the component along the strike so only the line index remains; for example (3, 5)
		/// becomes (0, 5) when horizontal and (3, 0) otherwise.
		/// </summary>
		private Coord NormalizeCoord(Coord coord, bool horizontal)
		{
			if (horizontal)
			{
				return new Coord(0, coord.y);
			}
			else
			{
				return new Coord(coord.x, 0);
			}
		}

		/// <summary>
		/// Builds one offset per cell along the longer grid side, normalizing (i, i) with the
		/// opposite orientation; with m_Horizontal true each entry is (i, 0), so a 10 by 8 grid
		/// yields (0,0) through (9,0).
		/// </summary>
		private Coord[] GetPattern()
		{
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

			Coord[] pattern = new Coord[Mathf.Max(grid.bounds.w, grid.bounds.h)];
			for (int i = 0; i < pattern.Length; i++)
			{
				pattern[i] = NormalizeCoord(new Coord(i, i), !m_Horizontal);
			}
			return pattern;
		}

		private Coord NormalizeCoord(int position, bool horizontal)
		{
			if (horizontal)
			{
				return new Coord(0, position);
			}
			else
			{
				return new Coord(position, 0);
			}
		}

		public override void Enter()
		{
			base.Enter();

			M.Log("AI.AirStrikeState", "Enter");
			// Clearing the flag lets Update report the state as running again after an earlier
			// Exit.
			m_Exit = false;
			GetPattern();
		}

		private bool _IsValidLocation(Coord coord)
		{
			// we choose only the cell here
			// no other validations are done
			return true;
		}

		public override bool Update()
		{
			if (_DoAirStrike())
			{
				_GetAirStrikeCell();
				// If execution fails, Accept does not call Exit, so m_Exit stays false and the
				// next Update chooses a line again.
				if (m_SelectedCell != null)
				{
					Accept();
				}
			}
			return m_Exit;
		}

		/// <summary>
		/// Finds the best cell to be hit, and sets the member variables with the final coordinates and cell
		/// to be used for execution of the action
		/// </summary>
		private void _GetAirStrikeCell()
		{
			m_SelectedCell = null;
			bool isValid = false;
			while (!isValid)
			{
				m_SelectedCell = _ChooseNewAirStrikeCell();
				isValid = _IsValidLocation(NormalizeCoord(m_SelectedCell.id, m_Horizontal));
			}
			// The orientation used here is the one the Easy or Hard chooser has just set for this
			// cell.
			m_CurrentCoord = NormalizeCoord(m_SelectedCell.id, m_Horizontal);
		}

		private Data.Cell _ChooseNewAirStrikeCell()
		{
			// The cast requires the player's Logic to be an AIPlayerLogic; any other type throws
			// InvalidCastException.
			AIPlayerLogic playerLogic = (AIPlayerLogic) m_Player.Logic;
			AIPlayerLogic.EAIDifficulty difficulty = playerLogic.aiDiff;

			switch (difficulty)
			{
				case AIPlayerLogic.EAIDifficulty.Easy:
					return _ChooseEasyModeCell();
				case AIPlayerLogic.EAIDifficulty.Hard:
				// Every difficulty other than Easy uses the Hard strategy.
				default:
					return _ChooseHardModeCell();
			}
		}

		private Data.Cell _ChooseEasyModeCell()
		{
			AIPlayerLogic playerLogic = (AIPlayerLogic) m_Player.Logic;

			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			List<KeyValuePair<int, int>> rowsSortedByValue;
			List<KeyValuePair<int, int>> colsSortedByValue;
			playerLogic.reasoning.GetSortedEmptyLines(out rowsSortedByValue, out colsSortedByValue);

			// Unity's integer Random.Range excludes its upper bound, so this gives 0 (row) or 1
			// (column) with equal chance.
			int enumValue = UnityEngine.Random.Range(0, 2);
			bool reverse = false;

			if (enumValue == 0)
			{
				m_Horizontal = true;
				// The index is uniform over the list, so every listed line is equally likely
				// whatever its sort position.
				enumValue = UnityEngine.Random.Range(0, rowsSortedByValue.Count);
				int row = rowsSortedByValue[enumValue].Key;
				return _GetFirstValidRowElem(row, reverse, grid);
			}
			else
			{
				m_Horizontal = false;
				enumValue = UnityEngine.Random.Range(0, colsSortedByValue.Count);
				int col = colsSortedByValue[enumValue].Key;
				return _GetFirstValidColElem(col, reverse, grid);
			}
		}

		private Data.Cell _ChooseHardModeCell()
		{
			Data.Cell cell = null;

			AIPlayerLogic playerLogic = (AIPlayerLogic) m_Player.Logic;
			int rowValue;
			bool reverse = false;
			int row = playerLogic.reasoning.GetMostValuableRow(reverse, true, out rowValue);
			int colValue;
			int col = playerLogic.reasoning.GetMostValuableCol(reverse, true, out colValue);

			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

			// Strict comparison: when the row and column values are equal, the column is struck.
			if (rowValue > colValue)
			{
				m_Horizontal = true;
				cell = _GetFirstValidRowElem(row, reverse, grid);
			}
			else
			{
				m_Horizontal = false;
				cell = _GetFirstValidColElem(col, reverse, grid);
			}

			return cell;
		}

		/// <summary>
		/// Scans index i from 0 to bounds.h - 1 and returns the first non-null cell that
		/// IsAttackable(false, true) accepts; if none does, the last cell read is returned, which
		/// may be null or unattackable.
		/// </summary>
		private Data.Cell _GetFirstValidRowElem(int row, bool reverse, Grid grid)
		{
			Data.Cell cell = null;
			for (int i = 0, count = grid.bounds.h; i < count; i++)
			{
				cell = grid[row, i];
				if (cell != null && cell.IsAttackable(false, true))
				{
					return cell;
				}
			}
			return cell;
		}

		private Data.Cell _GetFirstValidColElem(int col, bool reverse, Grid grid)
		{
			Data.Cell cell = null;
			for (int i = 0, count = grid.bounds.w; i < count; i++)
			{
				// With reverse set, the scan runs from count - 1 down to 0.
				int index = reverse ? count - 1 - i : i;
				cell = grid[index, col];
				if (cell != null && cell.IsAttackable(false, true))
				{
					return cell;
				}
			}
			return cell;
		}

		private bool _DoAirStrike()
		{
			return true;
		}

		public override void Accept()
		{
			Ability ability = m_Player.FindAbility(ActionAirStrike.TYPE_ID);
			ActionAirStrike airstrike = new ActionAirStrike(m_Player.playerId, ability, m_CurrentCoord, m_Horizontal);

			// Only a NoError result ends the state; any other code leaves it active for another
			// Update.
			EActionErrorCode state = m_Game.ExecuteAction(airstrike, true, false);
			if (state == EActionErrorCode.NoError)
			{
				Exit();
			}
		}

		public override bool IsAcceptAvailable()
		{
			// True while the state has not exited; _IsValidLocation accepts every coordinate.
			return !m_Exit && _IsValidLocation(m_CurrentCoord);
		}

		public override bool IsCancelAvailable()
		{
			return true;
		}

		public override void Cancel()
		{
			Exit();
		}

		private void _Rotate()
		{
			Exit();
			m_Horizontal = !m_Horizontal;
			Enter();
		}

		/// <summary>
		/// Drops the target and raises m_Exit, which Update returns to report completion.
		/// </summary>
		public override void Exit()
		{
			m_SelectedCell = null;
			m_CurrentCoord = new Coord(0, 0);
			m_Exit = true;
		}

		public override string GetInstructions()
		{
			return "Air strike: Select an entire row or column to attack";
		}
	}
}
