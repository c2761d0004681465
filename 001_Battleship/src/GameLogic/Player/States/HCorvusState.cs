/*
 * Lets a player choose hit cells on the opponent's grid for a Corvus ability, then turns each
 * choice into a random nearby target. Enter sizes the selection, highlights every eligible cell
 * and creates one hidden preview per slot. Update toggles choices when the pointer is released,
 * and Accept sends the action once IsAcceptAvailable sees every slot filled. Slot i of
 * m_SelectedCells and preview i of m_PreviewCorvus are set together, so they always describe the
 * same choice. Exit deactivates highlights and previews and marks the state finished.
 */
using System.Collections.Generic;

using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using Battleship.View;
using Battleship.View.Grid;
using FENLEREN;
using FENLEREN.Analytics;
using UnityEngine;

namespace Battleship.GameLogic.Player.States
{
    public class HCorvusState : PlayerState
    {
        /// <summary>
        /// Also the number of slots and previews; when the opponent has no hit compartments it is
        /// 0, the slot array is empty and AllCellsSelected returns true at once.
        /// </summary>
        private int m_NumAttacks;

        private IGridView m_GridView;
        /// <summary>
        /// Markers for every cell that was eligible at Enter; they are not refreshed as picks
        /// change and are removed only in Exit.
        /// </summary>
        List<IGridAttachment> m_HighlightedCells = new List<IGridAttachment>();
        List<IGridCellAttachment> m_PreviewCorvus = new List<IGridCellAttachment>();

        /// <summary>
        /// Fixed-size slots where null marks an empty one; a freed slot is filled again before any
        /// later empty slot.
        /// </summary>
        Cell[] m_SelectedCells;

        private bool m_Exit;

        public HCorvusState(Game game, GamePlayer player) : base(game, player)  {}

        public override void Enter()
        {
            base.Enter();

            m_Exit = false;

            Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
            m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;

            // The number of picks is the ability's accuracy, capped by the hit compartments of the
            // opponent's ships afloat; with accuracy 3 and 2 hits, two picks are needed.
            m_NumAttacks = m_Player.FindAbility(ActionCorvus.TYPE_ID).accuracy;
            int numHitCompartments = m_Game.GetOpponentForPlayer(m_Player.playerId).GetNumHitCompartments();
            if (m_NumAttacks > numHitCompartments) {
                m_NumAttacks = numHitCompartments;
            }

            m_SelectedCells = new Cell[m_NumAttacks];

            // Eligibility is judged once here over the whole opponent grid, with the same test
            // Update uses for clicks.
            for (int i = 0; i < grid.cellList.Length; ++i) {
                Cell cell = grid.cellList[i];

                if (_IsValidCell(cell)) {
                    IGridCellAttachment cellHighlight = m_GridView.attachmentFactory.CreateCellHighlight(cell.id);
                    m_HighlightedCells.Add(cellHighlight);
                }
            }

            m_PreviewCorvus = new List<IGridCellAttachment>(m_NumAttacks);
            for(int i = 0; i < m_NumAttacks; ++i) {
                // Previews start hidden at the default coordinate; Update moves and shows each one
                // as its slot fills.
                IGridCellAttachment corvusPreview = m_GridView.attachmentFactory.CreateCorvusPreview(default(Coord));
                corvusPreview.SetVisible(false);
                m_PreviewCorvus.Add(corvusPreview);
            }
        }

        public override bool Update()
        {
            // Works on release, not press. A click on a cell already chosen empties its slot;
            // otherwise an eligible cell fills the first empty slot. Example with two slots: pick
            // A, pick B, then click A, and slot 0 empties so the next pick lands in slot 0. With
            // every slot full, further eligible clicks do nothing.
            if(Input.GetMouseButtonUp(0)) {
                ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);
                Cell cell = (cellView == null)? null : cellView.data;
                if(cell != null) {
                    for(int i = 0; i < m_SelectedCells.Length; ++i) {
                        if(m_SelectedCells[i] == cell) {
                            m_SelectedCells[i] = null;
                            m_PreviewCorvus[i].SetVisible(false);
                            // Returning here stops the cell that was just removed from being added
                            // straight back.
                            return false;
                        }
                    }

                    if(_IsValidCell(cell)) {
                        for(int i = 0; i < m_SelectedCells.Length; ++i) {
                            if(m_SelectedCells[i] == null) {
                                m_SelectedCells[i] = cell;
                                m_PreviewCorvus[i].SetLocation(cell.id);
                                m_PreviewCorvus[i].SetVisible(true);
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
            Coord[] pickedCells = new Coord[m_SelectedCells.Length];
            for(int i = 0; i < pickedCells.Length; ++i) {
                // Relies on every slot being filled, which IsAcceptAvailable checks. Each chosen
                // hit cell is swapped for a random attackable cell picked near it with a range of
                // 1, and the action receives these neighbour coordinates rather than the chosen
                // cells.
                Cell targetNeighborCell = GridLogic.GetRandomAttackableCellNearCell(m_SelectedCells[i], 1);
                pickedCells[i] = targetNeighborCell.id;
            }
            
            Ability ability = m_Player.FindAbility(ActionCorvus.TYPE_ID);
            ActionCorvus action = new ActionCorvus(m_Player.playerId, ability, pickedCells);
            // Exit runs only on NoError, so a rejected action keeps the selection for another try.
            if(m_Game.ExecuteAction(action, true, false) == EActionErrorCode.NoError) {
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AbilityUsed").AddParameter("Type", "Corvus").AddParameter("Commander", m_Player.commanderId));
                Exit();
            }
        }

        bool AllCellsSelected() {
            for(int i = 0; i < m_SelectedCells.Length; ++i) {
                if(m_SelectedCells[i] == null)
                    return false;
            }
            return true;
        }

        private bool _IsValidCell(Cell cell) {
            // Eligible cells are hits that are not fully enclosed by unattackable cells within a
            // range of 1 and whose ship is not destroyed, which are the cells Accept can look
            // around for a neighbour.
            return cell.state == Cell.State.HIT && !GridLogic.CellIsEnclosedByUnattackableCells(cell, 1) && !GridLogic.IsShipDestroyed(cell.ship);
        }

        public override bool IsAcceptAvailable()
        {
            return AllCellsSelected() && !m_Exit;
        }

        public override bool IsCancelAvailable() {
            return true;
        }

        public override void Cancel()
        {
            Exit();
        }

        public override void Exit()
        {
            for(int i = 0; i < m_HighlightedCells.Count; ++i) {
                m_HighlightedCells[i].Deactivate();
            }
            m_HighlightedCells.Clear();

            for(int i = 0; i < m_PreviewCorvus.Count; ++i) {
                m_PreviewCorvus[i].Deactivate();
            }
            m_PreviewCorvus.Clear();

            m_Exit = true;
        }

        public override string GetInstructions()
        {
            // Uses the capped count, so with fewer hits than the ability's accuracy the player is
            // told the smaller number.
            return "Corvus: Pick " + m_NumAttacks + " hit cells. Legionaries will attack one random cell per selected target.";
        }
    } // HCorvusState
} // namespace Battleship.GameLogic.Player.States
