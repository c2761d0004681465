/*
 * Lets a player choose cells of their own ships to cover with shields, then applies all of them as
 * one action. Enter caps the shield count at the number of intact compartments, highlights each
 * eligible own cell individually and creates one hidden preview per shield. Update toggles clicked
 * cells in and out of the first free slot, with slot i paired to preview i. Accept becomes
 * available once every slot is filled and the state has not exited. A successful Accept logs
 * analytics and calls Exit, which removes highlights and previews and empties the selection.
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
	public class HShieldState : PlayerState
	{
		private List<IGridAttachment> m_HighlightedCells = new List<IGridAttachment>();
		private List<IGridCellAttachment> m_PreviewShield = new List<IGridCellAttachment>();
		private IGridView m_GridView;
		private Cell[] m_SelectedCells;
		private Ability m_Ability;
		private int m_NumShields;
		private bool m_Exit = false;
		
		public HShieldState(Game game, GamePlayer player) : base(game, player)
		{
		}

		public override void Enter()
		{
			base.Enter();

			m_Ability = m_Player.FindAbility(ActionShield.TYPE_ID);
			m_Exit = false;

			// Shields go on the player's own grid, which is why ShowOwnGrid returns true.
			m_GridView = m_Player.UIGridView;
					
			m_NumShields = m_Ability.accuracy;
			// Example: accuracy 3 with only 2 intact compartments gives 2 shields, so Accept is
			// possible after two picks.
			if (m_NumShields > m_Player.GetNumIntactCompartments(false)) // accept how many shields we can actually construct
				m_NumShields = m_Player.GetNumIntactCompartments(false);

			// If no compartment is intact this array is empty, and AllCellsSelected then returns
			// true at once.
			m_SelectedCells = new Cell[m_NumShields];

			for (int i = 0; i < m_Player.grid.cellList.Length; i++)
			{
				Cell cell = m_Player.grid.cellList[i];

				if (_IsValidCell(cell))
				{
					IGridCellAttachment highlight = m_GridView.attachmentFactory.CreateCellHighlight(cell.id);
					m_HighlightedCells.Add(highlight);
				}
			}

			for (int i = 0; i < m_NumShields; i++)
			{
				IGridCellAttachment previewShield = m_GridView.attachmentFactory.CreateShieldPreview(new Coord());
				previewShield.SetVisible(false);
				m_PreviewShield.Add(previewShield);
			}
		}

		/// <summary>
		/// An eligible cell holds a ship compartment that is not hit and carries neither a shield
		/// nor a broken shield.
		/// </summary>
		private bool _IsValidCell(Cell cell)
		{
			return cell.ship != null
				&& !cell.GetShipCompartment().IsHit()
				&& cell.state != Cell.State.SHIELD
				&& cell.state != Cell.State.BROKEN_SHIELD;
		}

		public override bool Update()
		{
			if (Input.GetMouseButtonUp(0))
			{
				ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);
				Cell cell = cellView == null ? null : cellView.data;
				if (cell != null)
				{
					// Check to see if already selected
					for (int i = 0; i < m_SelectedCells.Length; i++)
					{
						// Clicking a selected cell again frees its slot and hides the matching
						// preview.
						if (m_SelectedCells[i] == cell)
						{
							// Deselect
							m_SelectedCells[i] = null;
							m_PreviewShield[i].SetVisible(false);
							return false;
						}
					}

					// Fills the lowest free slot. Once all slots are full, further clicks on
					// eligible cells do nothing, and no sound is played on selection.
					if (_IsValidCell(cell))
					{
						for (int i = 0; i < m_SelectedCells.Length; i++)
						{
							if (m_SelectedCells[i] == null)
							{
								m_SelectedCells[i] = cell;
								m_PreviewShield[i].SetLocation(cell.id);
								m_PreviewShield[i].SetVisible(true);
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
				// Assumes every slot holds a cell, as IsAcceptAvailable requires before Accept is
				// offered.
				selectedCellCoordinates[i] = m_SelectedCells[i].id;
			}
			ActionShield action = new ActionShield(m_Player.playerId, m_Ability, selectedCellCoordinates);
			if (m_Game.ExecuteAction(action) == EActionErrorCode.NoError)
			{
				AnalyticsEvent abilityUsedEvent = new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "Shield")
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

		public override void Cancel()
		{
			Exit();
		}

		public override bool IsAcceptAvailable()
		{
			// The m_Exit check matters because Exit replaces the selection with an empty array,
			// for which AllCellsSelected returns true.
			return AllCellsSelected() && !m_Exit;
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
			for (int i = 0; i < m_HighlightedCells.Count; i++)
			{
				m_HighlightedCells[i].Deactivate();
			}
			m_HighlightedCells.Clear();

			for (int i = 0; i < m_PreviewShield.Count; i++)
			{
				m_PreviewShield[i].Deactivate();
			}
			m_PreviewShield.Clear();

			// With an empty array, later Update clicks find no slot to fill until Enter allocates
			// a new one.
			m_SelectedCells = new Cell[0];
			m_Exit = true;
		}

		public override string GetInstructions()
		{
			return "Shield: Pick " + m_NumShields + " cells to place a shield over - protecting each cell from 1 attack.";
		}
	}
}
