/*
 * Lets a human player place the bombardment ability's pattern on the opponent's grid and fire it.
 * Enter builds the pattern from the ability, creates the bomb preview, and scans from
 * m_CurrentLocation for the first location where every pattern cell exists and at least one can be
 * attacked. Update moves the placement by press, drag and release, keeps the grabbed pattern entry
 * under the pointer and applies only locations that _IsValidLocation accepts. Accept hands the
 * location and rotation to ActionBombardment and ExecuteAction; Exit clears the placement and the
 * preview.
 */
using UnityEngine;
using Battleship;
using FENLEREN;
using FENLEREN.Analytics;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View.Grid;
using Grid = Battleship.Data.Grid;

namespace Battleship.GameLogic.Player.States
{
    public class HBombardmentState : PlayerState
    {
        /// <summary>
        /// Offsets added to m_CurrentLocation; entry 0 and the middle entry at Length / 2 set the
        /// shift used when a release is not tied to a grabbed entry.
        /// </summary>
        private Coord[] m_Pattern;
        private Ability m_Ability;
        private IGridView m_GridView;
        private IGridCellGroupAttachment m_PreviewBomb;
        private Coord m_CurrentLocation = new Coord(0, 0);
        private Coord m_TouchStartLocation = new Coord(0, 0);
        private bool m_Exit;
        private bool m_IsPointerActive;
        private Coord.Rotation m_Rotation;
        private bool m_CanFire = true;
        private bool m_Dragging;
        /// <summary>
        /// Starts at 0 and is rewritten by each press that lands on a cell: the index of the
        /// grabbed entry, or -1 if the press missed the pattern.
        /// </summary>
        private int m_StartPatternIdx = 0;
        private IGridCellGroupAttachment m_Highlights;
        private Coord m_PreviewStartLocation = new Coord(0, 0);

        public HBombardmentState(Game game, GamePlayer player)
            : base(game, player)
        {}

        private int axis 
            { get { return (((m_Rotation == Coord.Rotation.R0) || (m_Rotation == Coord.Rotation.R180)) ? 0 : 1); } }

        public override void Enter()
        {
            base.Enter();

            m_Ability = m_Player.FindAbility( ActionBombardment.TYPE_ID );
            if (m_Ability != null)
                m_Pattern = Utils.CreatePatternFromAbility( m_Ability );

            m_Exit                = false;
            m_IsPointerActive     = false;
            m_GridView            = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;
            m_PreviewBomb         = m_GridView.attachmentFactory.CreateBombPreview(m_Pattern, m_CurrentLocation, m_Rotation);

            // m_CurrentLocation is (0,0) on first use and after Exit, so the scan starts with the
            // pattern's offsets applied from the top-left cell.
            _FindValidLocation();

            m_PreviewBomb.SetLocation(m_CurrentLocation);

            m_CanFire = true;
        }

        private void _FindValidLocation()
        {
            while (!_IsValidLocation(m_CurrentLocation))
            {
                Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
                // Each step moves one column right; the grid lookup tests only the location
                // itself, to notice when the scan has passed the right edge.
                m_CurrentLocation += new Coord(1, 0);

                //right edge check
                if (grid[m_CurrentLocation] == null)
                {
                    //down a row
                    if(m_CurrentLocation.x >= grid.bounds.w)
                    {
                        m_CurrentLocation += new Coord(0, 1);
                        // Example: on a grid 10 wide, stepping to (10, y) moves the scan to (0,
                        // y+1).
                        m_CurrentLocation.x = 0;
                    }
                    continue;
                }

            }
        }

        private bool _IsValidLocation(Coord coord)
        {
            // at least one coord is attackable
            Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
            bool atLeastOneCoordIsAttackable = false;

            for (int i = 0; i < m_Pattern.Length; i++)
            {
                Cell cell = grid[ coord + m_Pattern[ i ] ];
                //if at least one is attackable
                if (cell == null)
                {
                    // A missing cell fails at once, so no part of the pattern may leave the grid;
                    // a pattern with offsets up to x 2, placed at (8,0) on a grid 10 wide, reaches
                    // column 10 and fails.
                    return false;
                }
                
                 if (cell.IsAttackable(false, true))
                    atLeastOneCoordIsAttackable = true;
            }
            
            return atLeastOneCoordIsAttackable;
        }

        public override bool IsAcceptAvailable()
        {
            // Nothing in this class sets m_CanFire to false, so the result follows m_Exit.
            return m_CanFire && !m_Exit;
        }

        public override bool IsCancelAvailable() 
        {
            return true;
        }

        private bool _CellInPattern(Coord coord, out int index)
        {
            index = -1;

            // Compares against the preview's coordinates after rotation and the current offset, so
            // the returned index addresses that list.
            var pattern = _GetCellsFromLocation();
            int count = pattern.Length;
            for (int i = 0; i < count; i++)
            {
                if (pattern[i] == coord)
                {
                    index = i;
                    return true;
                }
            }

            return false;
        }

        private Coord[] _GetCellsFromLocation()
        {
            Grid oppGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

            var cells = new System.Collections.Generic.List<Coord>();

            for (int i = 0; i < m_PreviewBomb.coordinates.Length; i++)
            {
                Coord cellToAdd = (m_PreviewBomb.coordinates[i] * m_Rotation + m_CurrentLocation);

                cells.Add(cellToAdd);
            }

            return cells.ToArray();
        }

        public override void Accept() 
        {
            ActionBombardment action = new ActionBombardment(m_Player.playerId, m_Ability);
            // The action receives the game, location and rotation before ExecuteAction runs it.
            action.GetRandomCellsFromLocation(m_Game, m_CurrentLocation, m_Rotation);

            EActionErrorCode result = m_Game.ExecuteAction(action);

            // On an error the state stays active for another attempt.
            if (result == EActionErrorCode.NoError)
            {
                Singleton<AnalyticsSystem>.Instance.LogEvent
                (
                    new AnalyticsEvent( "AbilityUsed" )
                        .AddParameter( "Type", "Bombardment" )
                        .AddParameter( "Commander", m_Player.commanderId )
                );
                Exit();
            }
        }

        public override void Cancel() 
        {
            Exit();
        }

        private Coord _CenterShiftCoord()
        {
            // Get difference between Pattern[0] and Center
            int count = m_Pattern.Length;
            Coord firstCoordInPattern = m_Pattern[0];
            Coord middleCoordInPattern = m_Pattern[count / 2];
            Coord shiftCoord = firstCoordInPattern - middleCoordInPattern;
            return shiftCoord;
        }

        private Coord _ShiftCenterToFirst(Coord id)
        {
            // Example: with entry 0 at (0,0) and middle (1,1), a release on (5,5) gives location
            // (4,4), which centres the pattern on (5,5).
            return (id + _CenterShiftCoord());
        }

        private Coord _ShiftCoordToTopLeft(Coord coord, int patternIdx)
        {
            if(patternIdx == -1)
            {
                return _ShiftCenterToFirst(coord);
            }

            // Keeps the grabbed entry under the pointer: entry (2,1) with the pointer on (6,3)
            // gives location (4,2); the unrotated m_Pattern is used here.
            return (coord - m_Pattern[patternIdx]);
        }

        // Return true when state is completed
        public override bool Update()
        {
            if (m_Exit)
                return true;

            // Detect if player touch started on the game UI. If so all cell clicks must be ignored.
            if (Input.GetMouseButtonDown(0))
                m_IsPointerActive = !Singleton<GameController>.Instance.IsPointerOverGameObject();

            if (!m_IsPointerActive)
                return false;

            // The branches exclude each other and release comes first, so a press frame runs only
            // the press branch although GetMouseButton is true then too.
            if (Input.GetMouseButtonUp(0))
            {
                ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);

                // With m_StartPatternIdx at -1 the release centres the pattern on the released
                // cell; otherwise it lands like a drag step.
                if (cellView != null)
                {
                    Coord shiftCell = _ShiftCoordToTopLeft(cellView.data.id, m_StartPatternIdx);
                    if (_IsValidLocation(shiftCell))
                    {
                        m_CurrentLocation = shiftCell;
                        m_PreviewBomb.SetLocation(m_CurrentLocation);
                    }
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);

                // The out argument writes m_StartPatternIdx directly, so a press that misses the
                // pattern sets it to -1.
                if (cellView != null)
                {
                    // if we clicked inside the pattern, then mark it down!
                    if (_CellInPattern(cellView.data.id, out m_StartPatternIdx))
                    {
                        m_TouchStartLocation = cellView.data.id;
                        // The grabbed entry's offset is applied at once, so the location matches
                        // the preview.
                        m_CurrentLocation = _ShiftCoordToTopLeft(cellView.data.id, m_StartPatternIdx);
                    }
                }

            }
            else if (Input.GetMouseButton(0))
            {
                ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);

                // A drag follows only a press that grabbed the pattern; a location that fails
                // _IsValidLocation leaves the preview at its last valid spot, so the pattern stops
                // at the grid edge.
                if (cellView != null && m_StartPatternIdx != -1)
                {
                    Coord shiftCell = _ShiftCoordToTopLeft(cellView.data.id, m_StartPatternIdx);
                    if (_IsValidLocation(shiftCell))
                    {
                        m_CurrentLocation = shiftCell;
                        m_PreviewBomb.SetLocation(m_CurrentLocation);
                    }
                }
            }

            return m_Exit;
        }

        /// <summary>
        /// Deactivates any earlier highlight and builds an area[0] by area[1] block from
        /// m_CurrentLocation, each offset rotated by m_Rotation; area {3,2} gives 6 coordinates,
        /// (0,0) to (2,1) before the offset.
        /// </summary>
        private void _TestHighlights()
        {
            if(m_Highlights != null)
            {
                m_Highlights.Deactivate();
            }

            m_Highlights = null;
            
            var highlights = new System.Collections.Generic.List<Coord>();
            for (int i = 0; i < m_Ability.area[0]; i++)
            {
                for (int j = 0; j < m_Ability.area[1]; j++)
                {
                    
                    Coord coordToAdd = new Coord(i, j) * m_Rotation;
                    coordToAdd += m_CurrentLocation;
                    highlights.Add(coordToAdd);
                }
            }
            
            m_Highlights = m_GridView.attachmentFactory.CreateCellGroupHighlight(highlights.ToArray());
            
        }


        public override void Exit() 
        {
            // Clean up previews
            m_Exit = true;

            // Resetting to (0,0) and R0 sets where the next Enter's scan begins.
            m_CurrentLocation = new Coord(0, 0);
            m_PreviewStartLocation = new Coord(0, 0);
            m_TouchStartLocation = new Coord(0, 0);
            m_Rotation = Coord.Rotation.R0;

            // Nulling the preview keeps a repeated Exit from deactivating it twice.
            if (m_PreviewBomb != null)
            {
                m_PreviewBomb.Deactivate();
                m_PreviewBomb = null;
            }
        }

        public override string GetInstructions() 
        {
            // Example: area {3,3} and accuracy 2 fill the translated text with "2" and then "3x3",
            // in that order.
            var gridSize = string.Format( "{0}x{1}", m_Ability.area[ 0 ], m_Ability.area[ 1 ] );
            var hitProb = m_Ability.accuracy.ToString();
            return string.Format( Utils.GetTranslation( "General/Ability/Bombardment/Description" ), hitProb, gridSize );
        }
    }
}
