/*
 * Lets a player choose empty cells on their own grid as decoy positions. Enter caps the number of
 * picks, sizes the selection and creates hidden previews. Update toggles picks on pointer release,
 * keeping slot i and preview i in step. Accept sends the chosen coordinates in an ActionDecoy and
 * exits only when the game reports no error. ShowOwnGrid returns true because picks are made on
 * the player's own grid.
 */
using System.Collections.Generic;

using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View;
using Battleship.View.Grid;
using UnityEngine;
using FENLEREN.Analytics;

namespace Battleship.GameLogic.Player.States
{
    public class HDecoyState : PlayerState
    {
        private int m_NumDecoys;

        private IGridView m_GridView;
        List<IGridAttachment> m_HighlightedCells = new List<IGridAttachment>();
        List<IGridCellAttachment> m_PreviewCells = new List<IGridCellAttachment>();
        
        private Cell[] m_SelectedCells;
        private Ability m_Ability;

        private bool m_Exit;

        public HDecoyState(Game game, GamePlayer player) : base(game, player)  {}

        public override void Enter()
        {
            base.Enter();

            m_Ability = m_Player.FindAbility(ActionDecoy.TYPE_ID);
            m_Exit = false;
            // The player's own grid view, since decoys go on the player's side.
            m_GridView = m_Player.UIGridView;

            m_NumDecoys = m_Ability.accuracy;

            // The cap counts every unattacked cell, with or without a ship, while _IsValidCell
            // also needs the cell to hold no ship. Example: accuracy 4 and 3 unattacked cells give
            // three slots.
            int numUnattackedCells = m_Player.grid.GetNumCellsWithState(Cell.State.UNATTACKED);
            if (m_NumDecoys > numUnattackedCells) {
                m_NumDecoys = numUnattackedCells;
            }

            m_SelectedCells = new Cell[m_NumDecoys];

            // Previews are made per point of accuracy, so there can be more previews than slots;
            // any extra ones stay hidden because Update only reaches indexes below
            // m_SelectedCells.Length.
            m_PreviewCells = new List<IGridCellAttachment>(m_Ability.accuracy);
            for(int i = 0; i < m_Ability.accuracy; ++i) {
                IGridCellAttachment decoyPreview = m_GridView.attachmentFactory.CreateDecoyPreview(default(Coord));
                decoyPreview.SetVisible(false);
                m_PreviewCells.Add(decoyPreview);
            }
        }

        private bool _IsValidCell(Cell cell) {
            // Only cells with no ship that have never been attacked can take a decoy.
            return cell.ship == null && cell.state == Cell.State.UNATTACKED;
        }



        public override bool Update()
        {
            // A click on a cell already chosen empties its slot and hides its preview; otherwise
            // an eligible cell fills the first empty slot. With every slot full, further eligible
            // clicks are ignored.
            if(Input.GetMouseButtonUp(0)) {
                ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);
                Cell cell = (cellView == null)? null : cellView.data;
                if(cell != null) {
                    for(int i = 0; i < m_SelectedCells.Length; ++i) {
                        if(m_SelectedCells[i] == cell) {
                            m_SelectedCells[i] = null;
                            m_PreviewCells[i].SetVisible(false);
                            return false;
                        }
                    }

                    if(_IsValidCell(cell)) {
                        for(int i = 0; i < m_SelectedCells.Length; ++i) {
                            if(m_SelectedCells[i] == null) {
                                m_SelectedCells[i] = cell;
                                m_PreviewCells[i].SetLocation(cell.id);
                                m_PreviewCells[i].SetVisible(true);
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
            // Relies on every slot being filled, which IsAcceptAvailable checks; coordinates are
            // sent in slot order.
            Coord[] pickedCells = new Coord[m_SelectedCells.Length];
            for(int i = 0; i < pickedCells.Length; ++i) {
                pickedCells[i] = m_SelectedCells[i].id;
            }
            
            ActionDecoy action = new ActionDecoy(m_Player.playerId, m_Ability, pickedCells);
            if(m_Game.ExecuteAction(action, true, false) == EActionErrorCode.NoError) {
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AbilityUsed").AddParameter("Type", "Decoy").AddParameter("Commander", m_Player.commanderId));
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

        public override void Cancel()
        {
            Exit();
        }

        public override bool IsAcceptAvailable()
        {
            return AllCellsSelected() && !m_Exit;
        }

        public override bool IsCancelAvailable() {
            return true;
        }

        public override bool ShowOwnGrid() {
            return true;
        }

        /// <summary>
        /// Deactivates every preview, including any beyond the slot count, and marks the state
        /// finished.
        /// </summary>
        public override void Exit()
        {
            for(int i = 0; i < m_HighlightedCells.Count; ++i) {
                m_HighlightedCells[i].Deactivate();
            }
            m_HighlightedCells.Clear();

            for(int i = 0; i < m_PreviewCells.Count; ++i) {
                m_PreviewCells[i].Deactivate();
            }
            m_PreviewCells.Clear();

            m_Exit = true;
        }

        public override string GetInstructions()
        {
            return "Decoy: Pick " + m_NumDecoys + " cells to place decoy ships on.";
        }
    } // class HDecoyState
} // namespace Battleship.GameLogic.Player.States
