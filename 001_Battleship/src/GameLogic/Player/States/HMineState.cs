/*
 * Lets the player place a mine on one of their own cells that is unattacked and holds no ship
 * part. Enter scans the player's grid, highlights every valid cell and puts a mine preview on the
 * first valid cell as the default selection. While the pointer is held, Update moves the preview
 * and the selection to valid cells under it. Accept executes the mine action at the selected cell.
 * Exit, reached by success or by cancel, removes the highlights and the preview.
 */
using System.Collections.Generic;
using UnityEngine;

using FENLEREN.Analytics;
using FENLEREN.Debugging;
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View.Grid;

namespace Battleship.GameLogic.Player.States
{
	public class HMineState : PlayerState
	{
		IGridView m_GridView;
		Cell m_SelectedCell =null;
		IGridCellAttachment m_PreviewMine = null;
		IGridCellGroupAttachment m_Highlights = null;
		bool m_Exit = false;
		Ability m_Ability;
		/// <summary>
		/// Decided on each press frame: true only when GameController reports that the press did
		/// not land over a game object. The value holds for the whole hold, so a drag that starts
		/// there moves nothing until the next press.
		/// </summary>
		private bool m_IsPointerActive;

		List<IGridAttachment> m_HighlightedCells = new List<IGridAttachment>();

		public HMineState(Game game, GamePlayer player) : base (game, player)
		{
		}

		public override void Enter()
		{
			base.Enter();

			m_Exit = false;
			m_IsPointerActive = false;
			m_GridView = m_Player.UIGridView;
			m_Ability = m_Player.FindAbility(ActionMine.TYPE_ID);
			Cell firstValid = null;
			List<Coord> validCells = new List<Coord>();
			// Scans in cellList order; the first valid cell becomes the default selection, so
			// Accept is available right away.
			for (int i = 0; i < m_Player.grid.cellList.Length; i++)
			{
				Cell c = m_Player.grid.cellList[i];
				if (_IsValidCell(c))
				{
					if (firstValid == null)
					{
						firstValid = c;
					}
					validCells.Add(c.id);
				}
			}
			m_PreviewMine = m_GridView.attachmentFactory.CreateMinePreview(firstValid.id);
			m_Highlights = m_GridView.attachmentFactory.CreateCellGroupHighlight(validCells.ToArray());
			m_SelectedCell = firstValid;
		}

		private bool _IsValidCell(Cell cell)
		{
			// A cell is valid only if it has never been shot at and no ship sits on it.
			return cell.state == Cell.State.UNATTACKED && cell.ship == null;
		}

		public override bool Update()
		{
			if (m_Exit)
			{
				return true;
			}

			if (Input.GetMouseButtonDown(0))
			{
				m_IsPointerActive = !GameController.Instance.IsPointerOverGameObject();
			}

			if (!m_IsPointerActive)
			{
				return m_Exit;
			}

			if (Input.GetMouseButton(0))
			{
				IGridCellAttachment mine = m_PreviewMine;
				// Pressing on the preview itself only logs and leaves the selection unchanged.
				if (mine.Contains(Input.mousePosition))
				{
					M.Log("HMineState", "clicked on preview");
				}
				else
				{
					ICellView cell = m_GridView.GetCellByPosition(Input.mousePosition);
					if (cell != null && _IsValidCell(cell.data))
					{
						// This runs on every frame the button is held over a valid cell, so the
						// sound call repeats during a drag; invalid cells keep the last valid
						// selection.
						mine.SetLocation(cell.data.id);
						m_SelectedCell = cell.data;

						AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundButtonGeneralPress, true);
					}
				}
			}

			return m_Exit;
		}

		public override void Accept()
		{
			Ability ability = m_Player.FindAbility(ActionMine.TYPE_ID);
			ActionMine action = new ActionMine(m_Player.playerId, ability, m_SelectedCell.id);

			EActionErrorCode result = m_Game.ExecuteAction(action);
			if (result == EActionErrorCode.NoError)
			{
				AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "Mine")
					.AddParameter("Commander", m_Player.commanderId));
				Exit();
			}
		}

		public override void Cancel()
		{
			Exit();
		}

		public override bool IsAcceptAvailable()
		{
			// True from Enter onward; Exit clears m_SelectedCell, which turns it false.
			return m_SelectedCell != null;
		}

		public override bool IsCancelAvailable()
		{
			return true;
		}

		public override bool ShowOwnGrid()
		{
			return true;
		}

		public override void Exit()
		{
			for(int i = 0; i < m_HighlightedCells.Count; ++i)
			{
				m_HighlightedCells[i].Deactivate();
			}
			m_HighlightedCells.Clear();

			if (m_Highlights != null)
			{
				m_Highlights.Deactivate();
				m_Highlights = null;
			}

			if (m_PreviewMine != null)
			{
				m_PreviewMine.Deactivate();
			}
			m_PreviewMine = null;
			m_SelectedCell = null;
			m_Exit = true;
		}

		public override string GetInstructions()
		{
			// The translated text is used as a format string, with the ability's accuracy as its
			// first argument.
			return
				string.Format(
					Utils.GetTranslation("General/Ability/Mine/Description"), m_Ability.accuracy);
		}
	}
} // namespace Battleship.GameLogic.Player.States
