/*
 * Lets a player pick several target cells on the opponent's grid for a salvo, then fire them as
 * one action. Enter reads the salvo ability and sizes the selection array to its accuracy. It also
 * highlights every attackable opponent cell and creates one hidden preview marker per slot. Each
 * click in Update toggles a cell in or out of the first free slot, and slot i always stays paired
 * with preview i. Once every slot is filled, Accept builds the coordinates and executes the
 * action; on success it logs analytics and calls Exit, which removes the visuals and makes Update
 * report true.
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
	public class HSalvoState : PlayerState
	{
		/// <summary>
		/// Preview markers indexed in step with m_SelectedCells; Exit deactivates them and empties
		/// this list.
		/// </summary>
		private List<IGridCellAttachment> m_PreviewSalvo = new List<IGridCellAttachment>();
		private IGridView m_GridView;
		/// <summary>
		/// One slot per shot, with its length set from the ability accuracy in Enter; null marks a
		/// free slot.
		/// </summary>
		private Cell[] m_SelectedCells;
		private IGridCellGroupAttachment m_Highlights = null;
		private Ability m_Ability;
		private bool m_Exit = false;

		public HSalvoState(Game game, GamePlayer player) : base(game, player)
		{
		}

		public override void Enter()
		{
			base.Enter();

			m_Ability = m_Player.FindAbility(ActionSalvo.TYPE_ID);
			// Reallocating here clears any selection left from an earlier visit, since Exit does
			// not reset this array.
			m_SelectedCells = new Cell[m_Ability.accuracy];

			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;
			m_Exit = false;

			List<Coord> validCellCoordinates = new List<Coord>();
			for (int i = 0; i < grid.cellList.Length; i++)
			{
				Cell cell = grid.cellList[i];
				if (cell.IsAttackable(false,true))
				{
					validCellCoordinates.Add(cell.id);
				}
			}

			m_PreviewSalvo = new List<IGridCellAttachment>(m_Ability.accuracy);
			m_Highlights = m_GridView.attachmentFactory.CreateCellGroupHighlight(validCellCoordinates.ToArray());
			for (int i = 0; i < m_Ability.accuracy; i++)
			{
				// Markers start at a default coordinate and hidden; Update moves one into place
				// when its slot is filled.
				IGridCellAttachment shadow = m_GridView.attachmentFactory.CreateSalvoPreview(new Coord());
				shadow.SetVisible(false);
				m_PreviewSalvo.Add(shadow);
			}
		}

		public override bool Update()
		{
			if (Input.GetMouseButtonUp(0))
			{
				ICellView prev_cell_view = m_GridView.GetCellByPosition(Input.mousePosition);
				Cell prev_cell = prev_cell_view == null ? null : prev_cell_view.data;
				if (prev_cell != null)
				{
					// Check to see if already selected
					for (int i = 0; i < m_SelectedCells.Length; i++)
					{
						// Clicking a cell that already holds a slot frees that slot and hides its
						// marker, so a second click undoes a selection.
						if (m_SelectedCells[i] == prev_cell)
						{
							// Deselect
							m_SelectedCells[i] = null;
							m_PreviewSalvo[i].SetVisible(false);
							return false;
						}
					}


					// A new cell goes into the lowest free slot. With accuracy 3 and cells A, B, C
					// in slots 0 to 2, deselecting B frees slot 1, and the next valid click fills
					// slot 1 again. When every slot is full the click is ignored.
					if (prev_cell.IsAttackable(false, true))
					{
						for (int i = 0; i < m_SelectedCells.Length; i++)
						{
							if (m_SelectedCells[i] == null)
							{
								m_SelectedCells[i] = prev_cell;
								m_PreviewSalvo[i].SetLocation(prev_cell.id);
								m_PreviewSalvo[i].SetVisible(true);

								FENLEREN.Singleton<AudioSystem>.Instance.PlayAudioFile(EAudioFile.SoundButtonGeneralPress);
								return false;
							}
						}
					}
				}
			}
			return m_Exit;
		}

		public override void Accept()
		{
			Coord[] selectedCellCoordinates = new Coord[m_SelectedCells.Length];
			for (int i = 0; i < selectedCellCoordinates.Length; i++)
			{
				// Assumes every slot is filled, which IsAcceptAvailable checks through
				// AllCellsSelected.
				selectedCellCoordinates[i] = m_SelectedCells[i].id;
			}
			ActionSalvo action = new ActionSalvo(m_Player.playerId, m_Ability, selectedCellCoordinates);
			if (m_Game.ExecuteAction(action) == EActionErrorCode.NoError)
			{
				AnalyticsEvent abilityUsedEvent = new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "Salvo")
					.AddParameter("Commander", m_Player.commanderId);
				FENLEREN.Singleton<AnalyticsSystem>.Instance.LogEvent(abilityUsedEvent);

				Exit();
			}
		}

		private bool AllCellsSelected()
		{
			for (int i = 0; i < m_SelectedCells.Length; i++)
			{
				if (m_SelectedCells[i] == null)
					return false;
			}
			return true;
		}

		public override bool IsAcceptAvailable()
		{
			return AllCellsSelected() && !m_Exit;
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
			if (m_Highlights != null)
			{
				m_Highlights.Deactivate();
				m_Highlights = null;
			}

			for (int i = 0; i < m_PreviewSalvo.Count; i++)
			{
				m_PreviewSalvo[i].Deactivate();
			}
			m_PreviewSalvo.Clear();

			m_Exit = true;
		}

		public override string GetInstructions()
		{
			string numberOfShotsString = m_Ability.accuracy.ToString();
			// The shot count is passed as both format arguments of the translated text.
			return string.Format(Utils.GetTranslation("General/Ability/Salvo/Description"), numberOfShotsString, numberOfShotsString);
		}
	}
}
