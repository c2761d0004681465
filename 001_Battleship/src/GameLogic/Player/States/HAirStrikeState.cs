/*
 * Lets a human player aim an air strike along one whole row or column of the opponent's grid. The
 * line passes through m_CurrentCoord and runs horizontally or vertically according to
 * m_Horizontal; GetPattern rebuilds it whenever either changes, and the preview created in Enter
 * receives the new coordinates. Dragging moves the line to the cell under the pointer, and tapping
 * a preview cell without moving away flips the orientation through that cell. Accept sends the
 * coordinate and orientation to ExecuteAction, and Exit deactivates the preview.
 */
using UnityEngine;
using Battleship;
using FENLEREN;
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View.Grid;
using Grid = Battleship.Data.Grid;
using FENLEREN.Analytics;

namespace Battleship.GameLogic.Player.States
{
    public class HAirStrikeState : PlayerState
    {
        private IGridView m_GridView;

        private IGridCellGroupAttachment m_PreviewAirstrike;

        private ICellView m_SelectedCellView;
        private ICellView m_LastCellView;

        private Grid    m_Grid;
        private Coord   m_CurrentCoord = new Coord();
        /// <summary>
        /// Holds absolute grid coordinates of the line, one for each cell that exists, rather than
        /// offsets.
        /// </summary>
        private Coord[] m_Pattern;
        /// <summary>
        /// Index into the preview's coordinates of the pressed cell, or -1 when the press missed
        /// the preview or the pointer has since crossed into another cell; a release can flip the
        /// orientation only when it is 0 or more.
        /// </summary>
        private int     m_SelectedGroupCellIndex = -1;
        private int     m_CurrentPosition = 0;
        private bool    m_Exit;
        private bool    m_IsPointerActive;
        private bool    m_Horizontal = true;

        public HAirStrikeState(Game game, GamePlayer player)
            : base(game, player)
        {}

        private int axis 
            { get { return m_Horizontal ? 0 : 1; } }

        private Coord NormalizeCoord(Coord coord, bool horizontal)
        {
            if (horizontal)
                return new Coord(0, coord.y);
            else
                return new Coord(coord.x, 0);
        }

        private Coord NormalizeCoord(int position, bool horizontal)
        {
            if (horizontal)
                return new Coord(0, position);
            else
                return new Coord(position, 0);
        }

        /// <summary>
        /// Example: on a grid 10 wide with m_CurrentCoord (3,4) and m_Horizontal true, it yields
        /// (0,4) through (9,4), skipping coordinates with no cell; the vertical case uses bounds.h
        /// and keeps x fixed.
        /// </summary>
        private Coord[] GetPattern()
        {
            var grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
            var pattern = new System.Collections.Generic.List<Coord>();
            int length = m_Horizontal ? grid.bounds.w : grid.bounds.h;

            for (int x = 0; x < length; x++)
            {
                Coord coord = new Coord(m_Horizontal ? x : m_CurrentCoord.x, m_Horizontal ? m_CurrentCoord.y : x);

                if (grid[coord] != null)
                    pattern.Add(coord);
            }

            return pattern.ToArray();
        }

        public override void Enter()
        {
            base.Enter();

            m_Grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

            m_Exit                = false;
            m_IsPointerActive     = false;

            // m_CurrentPosition is only ever 0 in this class, so normalized is (0,0) for either
            // orientation.
            Coord normalized = NormalizeCoord(m_CurrentPosition, m_Horizontal);

            m_Pattern       = GetPattern();

            m_GridView      = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;
            m_PreviewAirstrike  = m_GridView.attachmentFactory.CreateAirstrikePreview(m_Pattern, normalized, Coord.Rotation.R0);
        }

        /// <summary>
        /// Passes when any cell of m_Pattern exists on the grid and reports IsAttackable(false,
        /// true).
        /// </summary>
        private bool _IsValidLocation(Coord coord)
        {
            // if at least one coord is attackable, then we are good here
            coord = new Coord();
            bool atLeastOneCoordIsAttackable = false;

            for (int i = 0; i < m_Pattern.Length; i++)
            {
                Cell cell = m_Grid[ coord + m_Pattern[ i ] ];

                if (cell != null && cell.IsAttackable(false, true))
                    atLeastOneCoordIsAttackable = true;
            }

            return atLeastOneCoordIsAttackable;
        }

        public override bool Update()
        {
            if (m_Exit)
                return true;

            // Detect if player touch started on the game UI. If so all cell clicks must be ignored.
            if (Input.GetMouseButtonDown(0))
                m_IsPointerActive = !Singleton<GameController>.Instance.IsPointerOverGameObject();

            // A press that began over UI leaves m_IsPointerActive false, so the whole gesture up
            // to the next press is ignored.
            if (!m_IsPointerActive)
                return m_Exit;
            
            if (Input.GetMouseButtonDown(0))
            {
                // check if clicking on the preview
                m_SelectedGroupCellIndex = m_PreviewAirstrike.Contains( Input.mousePosition );

                // if we clicked on a group, then just remember the view that we clicked on 
                if (m_SelectedGroupCellIndex >= 0)
                    m_SelectedCellView = m_GridView.GetCellByPosition( Input.mousePosition );
                else
                    m_SelectedCellView = null;
            }

            // Check to see if we are dragging.
            // We are still dragging even if we are not within bounds.
            if (Input.GetMouseButton(0))
            {
                // This block also runs on the press frame, because GetMouseButton is true then as
                // well; m_LastCellView is null after a handled release, so the line jumps to the
                // pressed cell and the selected index is kept.
                var cellView = m_GridView.GetCellByPosition( Input.mousePosition );

                if (cellView != null && cellView != m_LastCellView)
                {
                    m_CurrentCoord = cellView.data.id;

                    m_Pattern = GetPattern();

                    m_PreviewAirstrike.SetCoordinates(m_Pattern);

                    Singleton<AudioSystem>.Instance.PlayAudioFile( EAudioFile.SoundButtonGeneralPress );

                    // The pressed index is dropped only when the pointer crosses into a second
                    // cell, which turns the gesture into a drag rather than a tap.
                    if (m_LastCellView != null)
                        m_SelectedGroupCellIndex = -1;

                    if (cellView != m_SelectedCellView)
                        m_SelectedCellView = null;

                    m_LastCellView = cellView;
                }
            }

            // Player release touch, check if valid attack was made and exit state
            if (Input.GetMouseButtonUp(0))
            {
                // get the cell that we are at
                ICellView cellView = m_GridView.GetCellByPosition( Input.mousePosition );

                // A tap is a press on the preview released over the same cell without leaving it;
                // the coordinate is rebuilt from the preview's location plus the tapped entry
                // times its rotation, and the orientation then flips so the new line crosses the
                // old one at that cell.
                if (m_SelectedGroupCellIndex >= 0 && m_SelectedCellView == cellView)
                {
                    m_CurrentCoord = m_PreviewAirstrike.location + (m_PreviewAirstrike.coordinates[m_SelectedGroupCellIndex] * m_PreviewAirstrike.rotation);
                    m_Horizontal = !m_Horizontal;

                    m_Pattern = GetPattern();

                    m_PreviewAirstrike.SetCoordinates(m_Pattern);
                }

                // Clearing these makes the next press begin a fresh gesture.
                m_SelectedCellView = null;
                m_LastCellView = null;
                m_SelectedGroupCellIndex = -1;
            }

            return m_Exit;
        }

        public override void Accept() 
        {
            Ability ability = m_Player.FindAbility( ActionAirStrike.TYPE_ID );
            ActionAirStrike action = new ActionAirStrike(m_Player.playerId, ability, m_CurrentCoord, m_Horizontal);
            EActionErrorCode result = m_Game.ExecuteAction(action);

            // On an error the state stays active with its current line.
            if (result == EActionErrorCode.NoError)
            {
                Singleton<AnalyticsSystem>.Instance.LogEvent(
                    new AnalyticsEvent( "AbilityUsed" )
                    .AddParameter( "Type", "AirStrike" )
                    .AddParameter( "Commander", m_Player.commanderId )
                );
                Exit();
            }
        }

        public override bool IsAcceptAvailable()
        {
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

        /// <summary>
        /// Exit resets m_CurrentCoord to (0,0), so after the flip Enter rebuilds the pattern
        /// through row or column 0 with a new preview.
        /// </summary>
        private void _Rotate()
        {
            Exit();
            m_Horizontal = !m_Horizontal;
            Enter();
        }

        public override void Exit() 
        {
            // m_Horizontal is not reset, so the orientation carries over to the next Enter.
            m_CurrentCoord = new Coord(0, 0);
            m_CurrentPosition = 0;
            // Clean up previews

            if (m_PreviewAirstrike != null)
            {
                // Nulling the preview after deactivating it keeps a second Exit from deactivating
                // it again.
                m_PreviewAirstrike.Deactivate();
                m_PreviewAirstrike = null;
            }

            m_Exit = true;
        }

        public override string GetInstructions() 
        {
            return Utils.GetTranslation( "General/Ability/Airstrike/Description");
        }
    }
}
