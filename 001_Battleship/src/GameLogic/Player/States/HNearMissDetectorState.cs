/*
 * Lets the player pick missed shots on the opponent's grid for the near-miss detector to check.
 * Enter sets the number of picks to the smaller of the ability's accuracy and the grid's miss
 * count. It also highlights every miss and makes one hidden preview for each pick slot. In Update,
 * each release over a cell toggles that cell in or out of a slot and shows or hides that slot's
 * preview. Accept is offered only once every slot is filled, and it sends the selected coordinates
 * as one action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FENLEREN.Analytics;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View.Grid;

namespace Battleship.GameLogic.Player.States
{
	public class HNearMissDetectorState : PlayerState
	{
		IGridView m_GridView;
		/// <summary>
		/// Fixed-size slot array where null marks an empty slot; slot i pairs with preview i in
		/// m_PreviewNearMissDetector.
		/// </summary>
		Cell[] m_SelectedCells = null;
		Ability m_Ability;

		bool m_Exit = false;

		List<IGridAttachment> m_HighlightedCells = new List<IGridAttachment>();
		List<IGridCellAttachment> m_PreviewNearMissDetector = new List<IGridCellAttachment>();

		public HNearMissDetectorState(Game game, GamePlayer player) : base (game, player)
		{
		}

		public override void Enter()
		{
			base.Enter();

			m_Ability = m_Player.FindAbility(ActionNearMissDetector.TYPE_ID);

			m_Exit = false;
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;
			int nMisses = m_Ability.accuracy;
			// Example: accuracy 3 with 2 misses on the grid gives 2 slots; with no misses there
			// are zero slots, so AllCellsSelected is true and Accept is offered at once.
			if (nMisses > m_Game.GetOpponentForPlayer(m_Player.playerId).grid.GetNumMisses())
			{
				nMisses = m_Game.GetOpponentForPlayer(m_Player.playerId).grid.GetNumMisses();
			}
			m_SelectedCells = new Cell[nMisses];
			for (int i = 0; i < grid.cellList.Length; i++)
			{
				Cell c = grid.cellList[i];
				if (c.state == Cell.State.MISS)
				{
					IGridCellAttachment highlight = m_GridView.attachmentFactory.CreateCellHighlight(c.id);
					m_HighlightedCells.Add(highlight);
				}
			}

			m_PreviewNearMissDetector = new List<IGridCellAttachment>(nMisses);
			for (int j = 0; j < nMisses; ++j)
			{
				// Previews start hidden at a default coordinate and are placed when a slot is
				// filled.
				IGridCellAttachment preview = m_GridView.attachmentFactory.CreateNearMissDetectorPreview(new Coord());
				preview.SetVisible(false);
				m_PreviewNearMissDetector.Add(preview);
			}
		}

		public override bool Update()
		{
			if (Input.GetMouseButtonUp(0))
			{
				ICellView cell = m_GridView.GetCellByPosition(Input.mousePosition);
				Cell cellData = cell == null ? null : cell.data;
				if (cellData != null)
				{
					// A release on a cell that is already selected frees its slot and hides its
					// preview; returning false keeps the state running.
					for (int i = 0; i < m_SelectedCells.Length; i++)
					{
						if (m_SelectedCells[i] == cellData)
						{
							m_SelectedCells[i] = null;
							m_PreviewNearMissDetector[i].SetVisible(false);
							return false;
						}
					}

					// Only misses can be picked; a pick fills the lowest empty slot, and once all
					// slots are full, further picks are ignored.
					if (cellData.state == Cell.State.MISS)
					{
						for (int i = 0; i < m_SelectedCells.Length; ++i)
						{
							if (m_SelectedCells[i] == null)
							{
								m_SelectedCells[i] = cellData;
								m_PreviewNearMissDetector[i].SetLocation(cellData.id);
								m_PreviewNearMissDetector[i].SetVisible(true);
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
			// Coordinates are sent in slot order.
			Coord[] selectedCells = new Coord[m_SelectedCells.Length];
			for (int i = 0; i < selectedCells.Length; ++i)
			{
				selectedCells[i] = m_SelectedCells[i].id;
			}

			ActionNearMissDetector action = new ActionNearMissDetector(m_Player.playerId, m_Ability, selectedCells);
			EActionErrorCode result = m_Game.ExecuteAction(action);
			if (result == EActionErrorCode.NoError)
			{
				AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "NearMissDetector")
					.AddParameter("Commander", m_Player.commanderId));
				Exit();
			}
		}

		private bool AllCellsSelected()
		{
			for (int i = 0; i < m_SelectedCells.Length; ++i)
			{
				if (m_SelectedCells[i] == null)
				{
					return false;
				}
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
			// Both lists are cleared, so a second Exit deactivates nothing more.
			for (int i = 0; i < m_HighlightedCells.Count; i++)
			{
				m_HighlightedCells[i].Deactivate();
			}
			m_HighlightedCells.Clear();

			for (int i = 0; i < m_PreviewNearMissDetector.Count; i++)
			{
				m_PreviewNearMissDetector[i].Deactivate();
			}
			m_PreviewNearMissDetector.Clear();

			m_Exit = true;
		}

		public override string GetInstructions()
		{
			// The number shown is the slot count, which can be lower than the ability's accuracy.
			return "Near Miss Detector: Pick " + m_SelectedCells.Length + " missed shot cells. If they are near misses, they will turn yellow";
		}
	}
} // namespace Battleship.GameLogic.Player.States
