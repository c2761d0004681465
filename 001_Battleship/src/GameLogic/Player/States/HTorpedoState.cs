/*
 * Lets a player pick a start cell and a firing direction for a torpedo on the opponent's grid.
 * Enter gets the permitted start cells, each with its list of directions, from
 * GridLogic.GetTorpedoCells. It highlights them and preselects the first cell with its first
 * direction. In Update, pressing or dragging onto another permitted cell selects it, while
 * pressing and releasing on the already selected cell steps to its next direction. Every selection
 * or direction change rebuilds the preview from GetPattern, and Accept executes the torpedo with
 * the chosen cell and direction, exiting on success.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using Battleship.View;
using Battleship.View.Grid;
using FENLEREN.Analytics;
using FENLEREN.Debugging;
using System.Collections.Generic;
using UnityEngine;

namespace Battleship.GameLogic.Player.States
{
	public class HTorpedoState : PlayerState
	{
		private Cell m_SelectedCell = null;
		/// <summary>
		/// Set when a press lands on the already selected cell and cleared when a press or drag
		/// picks a different cell, so a release on a newly chosen cell does not also rotate.
		/// </summary>
		private Cell m_InitialDownCell = null;
		private IGridView m_GridView;

		private IGridCellGroupAttachment m_Highlights = null;

		private bool m_Exit = false;
		private bool m_IsPointerActive = false;

		private Coord[] m_SelectedCellDirections;
		/// <summary>
		/// Index into m_SelectedCellDirections. A value of -1 means no direction is chosen, and
		/// GetPattern then returns an empty pattern.
		/// </summary>
		private int m_SelectedDirection = -1;

		private List<GridLogic.CoordDirectionPair> m_ValidCells;
		private UIGridPreviewTorpedoAttachment m_PreviewTorpedo;
		
		public HTorpedoState(Game game, GamePlayer player) : base(game, player)
		{
		}

		/// <summary>
		/// Linear search of m_ValidCells. Null means the coordinate is not a permitted start cell,
		/// which _IsValidCell relies on.
		/// </summary>
		public Coord[] GetValidCellDirections( Coord cellId )
		{
			for ( int c = 0; c < m_ValidCells.Count; c++ )
			{
				if ( m_ValidCells[ c ].coordinate == cellId )
					return m_ValidCells[ c ].directions;
			}
			return null;
		}

		public override void Enter()
		{
			base.Enter();

			m_Exit = false;
			m_IsPointerActive = false;

			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;
			// m_SelectedDirection is -1 after construction and after Exit, so GetPattern
			// short-circuits before touching the null direction array and the preview starts
			// empty.
			m_PreviewTorpedo = m_GridView.attachmentFactory.CreateTorpedoPreview(GetPattern(), new Coord(), Coord.Rotation.R0 ) as UIGridPreviewTorpedoAttachment;
			m_PreviewTorpedo.SetVisible(false);
			
			List<Coord> validCellCoordinates = new List<Coord>();

			m_ValidCells = GridLogic.GetTorpedoCells( grid );

			for ( int i = 0; i < m_ValidCells.Count; i++ )
				validCellCoordinates.Add( m_ValidCells[ i ].coordinate );

			m_Highlights = m_GridView.attachmentFactory.CreateCellGroupHighlight(validCellCoordinates.ToArray());
			m_SelectedDirection = -1;
			m_SelectedCellDirections = null;
			if (validCellCoordinates.Count > 0)
			{
				Coord coord = validCellCoordinates[ 0 ];
				ICellView cellView = m_GridView.GetCellByCoordinate( coord );
				if ( cellView != null )
				{
					_SetSelectedCell(cellView.data);
				}
			}
			m_PreviewTorpedo.Set( m_SelectedCell.id, -m_SelectedCellDirections[ m_SelectedDirection ], m_SelectedCellDirections.Length > 1 );
		}

		private void _SetSelectedCell( Cell cell )
		{
			m_SelectedCell = cell;
			m_SelectedCellDirections = this.GetValidCellDirections( cell.id );
			// Resetting to -1 makes the call below see a change even when the previous cell was
			// also at direction 0, so the preview is always rebuilt for the new cell.
			m_SelectedDirection = -1;
			_SetSelectedDirection(0);
		}

		private void _SetSelectedDirection(int direction)
		{
			if ( direction != m_SelectedDirection )
			{
				m_SelectedDirection = direction;
				m_PreviewTorpedo.SetCoordinates(GetPattern());
				// The preview gets the negated direction, plus a flag that is true when the cell
				// has more than one direction; Accept sends the direction unnegated.
				m_PreviewTorpedo.Set( m_SelectedCell.id, -m_SelectedCellDirections[ m_SelectedDirection ], m_SelectedCellDirections.Length > 1 );
				m_PreviewTorpedo.SetVisible(true);
			}
		}

		private bool _IsValidCell(Cell cell)
		{
			if ( cell == null )
				return false;

			return !( this.GetValidCellDirections( cell.id ) == null );
		}

		public override bool Update()
		{
			if (m_Exit) { return true; }

			if (Input.GetMouseButtonDown(0))
			{
				m_IsPointerActive = !FENLEREN.Singleton<GameController>.Instance.IsPointerOverGameObject();
			}
			if (!m_IsPointerActive) { return m_Exit; }

			if ( Input.GetMouseButtonDown( 0 ) )
			{
				ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);
				Cell cell = cellView == null ? null : cellView.data;
				if ( _IsValidCell( cell ) )
				{
					if ( cell != m_SelectedCell )
					{
						_SetSelectedCell( cell );
						m_InitialDownCell = null;
					}
					else
						m_InitialDownCell = cell;
				}
			}

			if ( Input.GetMouseButtonUp( 0 ) && m_SelectedCell != null )
			{
				ICellView cellView = m_GridView.GetCellByPosition( Input.mousePosition );
				Cell cell = cellView == null ? null : cellView.data;
				if ( cell == m_InitialDownCell )
				{
					int newDirectionIdx = m_SelectedDirection + 1;
					// Wraps the index: with 2 directions and index 1 selected, 2 is out of range
					// and becomes 0.
					if ( m_SelectedCellDirections.Length <= newDirectionIdx )
						newDirectionIdx = 0;

					_SetSelectedDirection( newDirectionIdx );
				}
			}

			// Also true on the press frame, but the press block above has already made the pressed
			// cell current. This block therefore acts, and plays the sound, only when a drag
			// reaches another permitted cell.
			if (Input.GetMouseButton(0))
			{
				ICellView cellView = m_GridView.GetCellByPosition(Input.mousePosition);
				Cell cell = cellView == null ? null : cellView.data;
				if (_IsValidCell(cell) && cell != m_SelectedCell)
				{
					FENLEREN.Singleton<AudioSystem>.Instance.PlayAudioFile(EAudioFile.SoundButtonGeneralPress);
					_SetSelectedCell(cell);
					m_InitialDownCell = null;
				}
			}
			return m_Exit;
		}

		private void _SetDirection1( int directionIdx )
		{
			if ( directionIdx != m_SelectedDirection )
			{
				m_SelectedDirection = directionIdx;
				m_PreviewTorpedo.SetCoordinates( GetPattern() );
				m_PreviewTorpedo.SetVisible( true );
			}
		}

		/// <summary>
		/// Walks from the selected cell, including it, in steps of the chosen direction. It takes
		/// at most grid.bounds[0] steps when the direction has a nonzero x and grid.bounds[1] steps
		/// otherwise, and stops at the first coordinate where the grid returns no cell. Example:
		/// with bounds[0] 10, start x 7 and direction (1,0), the walk yields x 7, 8, 9, then ends
		/// if x 10 has no cell.
		/// </summary>
		public Coord[] GetPattern()
		{
			Grid grid = m_Game.GetOpponentForPlayer( m_Player.playerId ).grid;
			M.Log("HTorpedoState", "Selected direction: " + m_SelectedDirection);

			List<Coord> cells = new List<Coord>();
			if ( 0 <= m_SelectedDirection && m_SelectedDirection < m_SelectedCellDirections.Length )
			{
				Coord dir = m_SelectedCellDirections[ m_SelectedDirection ];
				int dirIndex = (dir.x != 0) ? 0 : 1;
				var unitVector = dir;
				for (int i = 0; i < grid.bounds[dirIndex]; i++)
				{
					var coord = m_SelectedCell.id + (unitVector * i);
					Cell cell = grid[coord];
					if ( cell != null )
						cells.Add( coord );
					else
						break;
				}
			}
			return cells.ToArray();
		}

		public override bool IsAcceptAvailable()
		{
			return m_SelectedCell != null;
		}

		public override bool IsCancelAvailable()
		{
			return !m_Exit;
		}

		public override void Accept()
		{
			Ability ability = m_Player.FindAbility(ActionTorpedo.TYPE_ID);

			// Uses the stored, unnegated direction, and needs the cell and direction index set by
			// a preselection or a pick.
			Coord selectedDirection = m_SelectedCellDirections[ m_SelectedDirection ];
			ActionTorpedo action = new ActionTorpedo(m_Player.playerId, ability, m_SelectedCell.id, selectedDirection);
			if (m_Game.ExecuteAction(action) == EActionErrorCode.NoError)
			{
				AnalyticsEvent abilityUsedEvent = new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "Torpedo")
					.AddParameter("Commander", m_Player.commanderId);
				FENLEREN.Singleton<AnalyticsSystem>.Instance.LogEvent(abilityUsedEvent);

				Exit();
			}
		}

		public override void Cancel()
		{
			Exit();
		}

		private void _DisableHighlights()
		{
		}

		public override void Exit()
		{
			_DisableHighlights();
			m_SelectedCell = null;
			m_SelectedDirection = -1;
			m_SelectedCellDirections = null;

			if (m_Highlights != null)
			{
				m_Highlights.Deactivate();
				m_Highlights = null;
			}

			if ( m_PreviewTorpedo != null )
			{
				m_PreviewTorpedo.Deactivate();
				m_PreviewTorpedo = null;
			}

			m_Exit = true;
		}

		public override string GetInstructions()
		{
			return Utils.GetTranslation("General/Ability/Torpedo/Description");
		}
	}
}
