/*
 * Lets a player aim a bomb ability over the opponent's grid and then fire it. Enter reads the
 * ability's cell pattern, scans from the grid corner for the first placement that fits, and
 * creates a preview there. While the pointer is held, Update moves the preview to each valid cell
 * under it. Accept sends an ActionBomb at the current location, and only when the game reports no
 * error does it log analytics and call Exit, which marks the state finished and removes the
 * preview. Update reports completion by returning m_Exit.
 */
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
    public class HBombState : PlayerState
    {
        /// <summary>
        /// Origin of the bomb pattern, to which each pattern offset is added to get the struck
        /// cells; Exit sets it back to (0,0) so the next Enter scans again from the corner.
        /// </summary>
        private Coord m_CurrentLocation = new Coord(0, 0);
        private bool m_CanFire = true;

        /// <summary>
        /// Offsets relative to m_CurrentLocation, built in Enter from the ability; left unset when
        /// FindAbility returns null.
        /// </summary>
        private Coord[] m_Pattern;
        private Ability m_Ability;

        private IGridView m_GridView;
        private IGridCellGroupAttachment m_PreviewBomb;
        private bool m_Exit;
        /// <summary>
        /// True only when the latest press began away from any UI object; a press that starts on UI
        /// leaves the preview where it is until the next press.
        /// </summary>
        private bool m_IsPointerActive;

        public HBombState(Game game, GamePlayer  player) : base(game, player)  {}

        public override void Enter()
        {
            base.Enter();

            m_Ability = m_Player.FindAbility(ActionBomb.TYPE_ID);
            if(m_Ability != null) {
                m_Pattern = Utils.CreatePatternFromAbility(m_Ability);
            }

            m_Exit = false;
            m_IsPointerActive = false;

            // Runs before the preview is created so that the preview opens on a placement where
            // every pattern cell exists and at least one can still be attacked.
            _FindValidLocation();
            m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;
            m_PreviewBomb = m_GridView.attachmentFactory.CreateBombPreview(m_Pattern, m_CurrentLocation, Coord.Rotation.R0);
            m_CanFire = true;
        }

        /// <summary>
        /// Steps the location one column right at a time, and when the new spot has no cell and x
        /// has reached the grid width, wraps to column 0 of the next row. Example: on a grid 10
        /// wide, (9,2) steps to (10,2), which has no cell, so it becomes (0,3). The loop ends only
        /// at a location that _IsValidLocation accepts.
        /// </summary>
        private void _FindValidLocation() {
            while(!_IsValidLocation(m_CurrentLocation)) {
                Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

                m_CurrentLocation += new Coord(1, 0);
                if(grid[m_CurrentLocation] == null) {
                    if(m_CurrentLocation.x >= grid.bounds.w) {
                        m_CurrentLocation += new Coord(0, 1);
                        m_CurrentLocation.x = 0;
                    }
                }
            }
        }

        /// <summary>
        /// A location is valid when every pattern cell lies on the grid and at least one of them is
        /// still attackable; a single off-grid cell rejects it at once, and a pattern lying only on
        /// already attacked cells is rejected because containsUnattackedCell stays false.
        /// </summary>
        private bool _IsValidLocation(Coord coord) {
            Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
            bool containsUnattackedCell = false;
            for(int i = 0; i < m_Pattern.Length; ++i) {
                Cell cell = grid[coord + m_Pattern[i]];
                if(cell == null)
                    return false;
                else if(cell.IsAttackable(false, true))
                    containsUnattackedCell = true;
            }
            return containsUnattackedCell;
        }

        public override bool IsAcceptAvailable()
        {
            return m_CanFire && !m_Exit;
        }

        public override bool IsCancelAvailable() {
            return true;
        }

        public override void Accept()
        {
            ActionBomb action = new ActionBomb(m_Player.playerId, m_Ability, m_CurrentLocation);
            // Exit runs only on NoError, so a rejected action keeps the preview and location for
            // another try.
            if(m_Game.ExecuteAction(action, true, false) == EActionErrorCode.NoError) {
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AbilityUsed").AddParameter("Type", "Bomb").AddParameter("Commander", m_Player.commanderId));
                Exit();
            }
        }

        public override void Cancel()
        {
            Exit();
        }

        public override bool Update()
        {
            if(m_Exit)
                return true;

            // The press alone decides whether the rest of the hold moves the preview.
            if(Input.GetMouseButtonDown(0)) {
                m_IsPointerActive = !GameController.Instance.IsPointerOverGameObject();
            }

            if(!m_IsPointerActive)
                return false;

            if(Input.GetMouseButton(0)) {
                ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);
                if(cellView != null) {
                    Coord coord = cellView.data.id;
                    // Invalid cells are skipped, so the preview stays on the last valid spot while
                    // the pointer passes over them.
                    if(_IsValidLocation(coord)) {
                        m_CanFire = true;
                        // The sound plays only when the location actually changes, not on every
                        // frame the pointer rests on a cell.
                        if(m_CurrentLocation != coord) {
                            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundButtonGeneralPress, true);
                        }
                        m_CurrentLocation = coord;
                        m_PreviewBomb.SetLocation(coord);
                    }
                }             
            }

            return m_Exit;
        }

        public override void Exit()
        {
            m_Exit = true;
            m_CurrentLocation = new Coord(0, 0);
            if(m_PreviewBomb != null) {
                m_PreviewBomb.Deactivate();
                m_PreviewBomb = null;
            }
        }

        public override string GetInstructions()
        {
            // Example: an area of 3 by 2 gives the size "3x2" and the count "6"; the count fills
            // placeholder 0 of the translated text and the size fills placeholder 1.
            string size = string.Format("{0}x{1}", m_Ability.area[0], m_Ability.area[1]);
            string damageRadius = (m_Ability.area[0] * m_Ability.area[1]).ToString();

            return string.Format(Utils.GetTranslation("General/Ability/Bomb/Description"), damageRadius, size);
        }
    } // class HBombState
}// namespace Battleship.GameLogic.Player.States
