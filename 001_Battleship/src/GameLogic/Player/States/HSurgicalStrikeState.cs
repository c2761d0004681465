/*
 * Lets a player aim a surgical strike at any attackable cell of the opponent's grid. Enter
 * highlights all attackable cells as one group and preselects the first, so Accept is available
 * from the start when at least one exists. Update reacts only after a press that began away from a
 * game object under the pointer. While the button stays held, it follows the pointer across
 * attackable cells and plays a sound whenever the selection changes. A successful Accept logs
 * analytics and calls Exit, which tears down the highlight and preview, clears the selection and
 * makes Update return true.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View.Grid;
using FENLEREN.Analytics;
using System.Collections.Generic;
using UnityEngine;

namespace Battleship.GameLogic.Player.States
{
	public class HSurgicalStrikeState : PlayerState
	{
		private List<IGridAttachment> m_HighlightedCells = new List<IGridAttachment>();
		private IGridView m_GridView;

		private Cell m_SelectedCell;
		private IGridCellAttachment m_PreviewSurgicalStrike;
		private IGridCellGroupAttachment m_Highlights = null;
		private bool m_Exit = false;

		private bool m_IsPointerActive = false;
		
		public HSurgicalStrikeState(Game game, GamePlayer player) : base(game, player)
		{
		}

		public override void Enter()
		{
			base.Enter();

			m_Exit = false;
			// Reset so that input is ignored until a fresh press is checked in Update.
			m_IsPointerActive = false;

			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;

			List<Coord> validCellCoordinates = new List<Coord>();
			for (int i = 0; i < grid.cellList.Length; i++)
			{
				Cell cell = grid.cellList[i];

				if (cell.IsAttackable(false, true))
				{
					validCellCoordinates.Add(cell.id);
				}
			}

			// Created at a default coordinate and hidden; it is shown only once a cell is
			// selected.
			m_PreviewSurgicalStrike = m_GridView.attachmentFactory.CreateSurgicalStrikePreview(new Coord());
			m_PreviewSurgicalStrike.SetVisible(false);
			m_Highlights = m_GridView.attachmentFactory.CreateCellGroupHighlight(validCellCoordinates.ToArray());

			if (validCellCoordinates.Count > 0)
			{
				ICellView cellView = m_GridView.GetCellByCoordinate(validCellCoordinates[0]);
				if (cellView != null)
				{
					m_SelectedCell = cellView.data;
					m_PreviewSurgicalStrike.SetLocation(m_SelectedCell.id);
					m_PreviewSurgicalStrike.SetVisible(true);
				}
			}
		}

		public override bool Update()
		{
			// After Exit, Update returns true straight away and ignores input.
			if (m_Exit) { return true; }

			if (Input.GetMouseButtonDown(0))
			{
				m_IsPointerActive = !FENLEREN.Singleton<GameController>.Instance.IsPointerOverGameObject();
			}
			if (!m_IsPointerActive) { return m_Exit; }

			if (Input.GetMouseButton(0))
			{
				ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);
				Cell cell = cellView == null ? null : cellView.data;
				bool playConouterMoveAudio = false;
				// Only attackable cells replace the selection, so dragging over anything else
				// keeps the last valid cell. The sound plays only when the new cell differs from
				// the previous one, so holding still is silent.
				if (cell != null && cell.IsAttackable(false, true))
				{
					playConouterMoveAudio = (cell != m_SelectedCell);
					m_SelectedCell = cell;
				}

				if (m_SelectedCell != null)
				{
					m_PreviewSurgicalStrike.SetLocation(m_SelectedCell.id);
					m_PreviewSurgicalStrike.SetVisible(true);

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
			Ability ability = m_Player.FindAbility(ActionSurgicalStrike.TYPE_ID);
			// m_SelectedCell must be non-null here, as IsAcceptAvailable requires.
			ActionSurgicalStrike action = new ActionSurgicalStrike(m_Player.playerId, ability, m_SelectedCell.id);
			if (m_Game.ExecuteAction(action) == EActionErrorCode.NoError)
			{
				AnalyticsEvent abilityUsedEvent = new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "SurgicalStrike")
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

			if (m_PreviewSurgicalStrike != null)
			{
				m_PreviewSurgicalStrike.Deactivate();
				m_PreviewSurgicalStrike = null;
			}
			// Nulling the selection makes IsAcceptAvailable false once the state has exited.
			m_SelectedCell = null;
			m_Exit = true;
		}

		public override string GetInstructions()
		{
			return Utils.GetTranslation("General/Ability/SurgicalStrike/Description");
		}
	}
}
