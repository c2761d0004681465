/*
 * Lets a player aim a sonar at an opponent cell that has already been resolved as a miss, near
 * miss or exploded mine. Enter highlights every such cell as one group and preselects the first,
 * so Accept can be available immediately. Update responds only after a press that started away
 * from a game object under the pointer. While the button is then held, it moves the selection to
 * any valid cell under the pointer and plays a sound when the selection changes. Accept executes
 * the sonar at the selected cell; on success it logs analytics and exits, and Exit removes visuals
 * and clears the selection.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using Battleship.View.Grid;
using FENLEREN.Analytics;
using System.Collections.Generic;
using UnityEngine;

namespace Battleship.GameLogic.Player.States
{
	public class HSonarState : PlayerState
	{
		private List<IGridAttachment> m_HighlightedCells = new List<IGridAttachment>();
		private IGridView m_GridView;
		private Cell m_SelectedCell;
		private IGridCellAttachment m_PreviewSonar;
		private IGridCellGroupAttachment m_Highlights = null;
		private bool m_Exit = false;

		/// <summary>
		/// Set on each press, and true only if the press started away from a game object; Enter
		/// clears it, so input is ignored until a new press.
		/// </summary>
		private bool m_IsPointerActive = false;

		public HSonarState(Game game, GamePlayer player) : base(game, player)
		{
		}

		public override void Enter()
		{
			base.Enter();
			m_Exit = false;
			m_IsPointerActive = false;

			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;

			List<Coord> validCellCoordinates = new List<Coord>();
			for (int i = 0; i < grid.cellList.Length; i++)
			{
				Cell cell = grid.cellList[i];
				if (_IsValidCell(cell))
				{
					validCellCoordinates.Add(cell.id);
				}
			}

			m_PreviewSonar = m_GridView.attachmentFactory.CreateSonarPreview(new Coord());
			m_PreviewSonar.SetVisible(false);
			m_Highlights = m_GridView.attachmentFactory.CreateCellGroupHighlight(validCellCoordinates.ToArray());

			// With no valid cells, nothing is preselected here and the preview stays hidden.
			if (validCellCoordinates.Count > 0)
			{
				ICellView cellView = m_GridView.GetCellByCoordinate(validCellCoordinates[0]);
				if (cellView != null)
				{
					m_SelectedCell = cellView.data;
					m_PreviewSonar.SetLocation(validCellCoordinates[0]);
					m_PreviewSonar.SetVisible(true);
				}
			}
		}

		private bool _IsValidCell(Cell cell)
		{
			return cell.state == Cell.State.MISS
				|| cell.state == Cell.State.NEAR_MISS
				|| cell.state == Cell.State.EXPLODED_MINE;
		}

		public override bool Update()
		{
			// Once exited, Update keeps reporting true without reading input.
			if (m_Exit) { return true; }

			if (Input.GetMouseButtonDown(0))
			{
				m_IsPointerActive = !FENLEREN.Singleton<GameController>.Instance.IsPointerOverGameObject();
			}
			if (!m_IsPointerActive) { return m_Exit; }

			// GetMouseButton is true on every frame the button is held, so dragging across the
			// grid moves the selection cell by cell.
			if (Input.GetMouseButton(0))
			{
				bool playConouterMoveAudio = false;
				ICellView prev_cell_view = m_GridView.GetCellByPosition(Input.mousePosition);
				// Hovering an invalid cell or empty space leaves the previous selection in place,
				// and the sound plays only when a different valid cell is reached.
				if (prev_cell_view != null && _IsValidCell(prev_cell_view.data))
				{
					playConouterMoveAudio = (prev_cell_view.data != m_SelectedCell);
					m_SelectedCell = prev_cell_view.data;
				}
				
				if (m_SelectedCell != null)
				{
					m_PreviewSonar.SetLocation(m_SelectedCell.id);
					m_PreviewSonar.SetVisible(true);

					if (playConouterMoveAudio)
					{
						FENLEREN.Singleton<AudioSystem>.Instance.PlayAudioFile(EAudioFile.SoundButtonGeneralPress);
					}
				}
			}

			return m_Exit;
		}

		public override void Accept()
		{
			// The ability is looked up on each Accept; m_SelectedCell must be set, which
			// IsAcceptAvailable reports.
			Ability ability = m_Player.FindAbility(ActionSonar.TYPE_ID);
			ActionSonar action = new ActionSonar(m_Player.playerId, ability, m_SelectedCell.id);
			if (m_Game.ExecuteAction(action) == EActionErrorCode.NoError)
			{
				AnalyticsEvent abilityUsedEvent = new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "Sonar")
					.AddParameter("Commander", m_Player.commanderId);
				FENLEREN.Singleton<AnalyticsSystem>.Instance.LogEvent(abilityUsedEvent);

				Exit();
			}
		}

		public override bool IsAcceptAvailable()
		{
			return m_SelectedCell != null;
		}

		public override bool IsCancelAvailable()
		{
			return true;
		}

		public override void Cancel()
		{
			Exit();
		}

		public override void Exit()
		{
			for (int i = 0; i < m_HighlightedCells.Count; i++)
			{
				m_HighlightedCells[i].Deactivate();
			}
			m_HighlightedCells.Clear();

			if (m_Highlights != null)
			{
				m_Highlights.Deactivate();
				m_Highlights = null;
			}

			if (m_PreviewSonar != null)
			{
				m_PreviewSonar.Deactivate();
			}
			// Clearing m_SelectedCell makes IsAcceptAvailable false after exit.
			m_PreviewSonar = null;
			m_SelectedCell = null;
			m_Exit = true;
		}
		
		public override string GetInstructions()
		{
			return Utils.GetTranslation("General/Ability/Sonar/Description");
		}
	}
}
