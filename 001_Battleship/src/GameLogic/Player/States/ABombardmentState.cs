/*
 * Plays an AI player's bombardment turn. Enter caches the opponent grid, the bombardment ability
 * and its pattern. Update picks an anchor, and Accept builds an ActionBombardment there, which
 * selects its own target cells through GetRandomCellsFromLocation before execution. Candidate
 * anchors are opponent cells where the whole pattern fits on the grid and covers at least one
 * attackable cell; the public static HasValidBombardmentLocation returns that list for any game,
 * player and pattern. Candidates are scored by 2x2 sums from the AI reasoning's probability map
 * and the highest wins. Accept exits whatever the action's result, so one Update settles the turn.
 */
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Extensions;
using Battleship.Data.Logic;
using FENLEREN.Debugging;

namespace Battleship.GameLogic.Player.States
{
	public class ABombardmentState : PlayerState
	{
		/// <summary>
		/// Offsets covered by the bombardment area, built in Enter; stays unset when the player has
		/// no bombardment ability.
		/// </summary>
		private Coord[]                  m_Pattern;
		private Coord                    m_CurrentLocation = new Coord(0, 0);
		private Ability                  m_Ability;
		private bool                     m_Exit;
		/// <summary>
		/// Opponent grid cached by Enter; _GetBombCell reads its cellList for anchors.
		/// </summary>
		private Grid                     m_AttackGrid;
		private Dictionary<Cell, int>    m_Sonars;

		public ABombardmentState(Game game, GamePlayer player) : base(game, player)
		{
			m_Sonars = new Dictionary<Cell, int>();
		}

		public override void Enter()
		{
			base.Enter();

			m_AttackGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_Ability = m_Player.FindAbility(ActionBombardment.TYPE_ID);
			if (m_Ability != null)
			{
				m_Pattern = Utils.CreatePatternFromAbility(m_Ability);
			}

			m_Exit = false;
		}

		/// <summary>
		/// Static so the public list builder can use it; each call looks up the opponent grid from
		/// the given game and player.
		/// </summary>
		private static bool _IsValidLocation(Game game, GamePlayer player, Coord[] pattern, Coord coord)
		{
			Grid grid = game.GetOpponentForPlayer(player.playerId).grid;

			int count = 0;
			for (int i = 0; i < pattern.Length; i++)
			{
				// An offset landing outside the grid gives null and rejects the anchor
				// immediately.
				Data.Cell cell = grid[coord + pattern[i]];
				if (cell == null)
				{
					return false;
				}

				// One attackable cell anywhere in the area is enough for the anchor to pass.
				if (cell.IsAttackable(false, true))
				{
					count++;
				}
			}

			// for bombardment, it's ok to have only one target in the bomb area
			return count > 0;
		}

		public override bool IsAcceptAvailable()
		{
			return true;
		}

		public override bool IsCancelAvailable()
		{
			return true;
		}

		private Coord[] _GetRandomCellsFromLocation()
		{
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

			List<Coord> cells = new List<Coord>();
			for (int x = 0; x < m_Ability.area[(int) EAxis.X]; x++)
			{
				for (int y = 0; y < m_Ability.area[(int) EAxis.Y]; y++)
				{
					Coord currentPos = new Coord(x, y) + m_CurrentLocation;
					if (grid[currentPos] != null && grid[currentPos].IsAttackable(false, true))
					{
						cells.Add(currentPos);
					}
				}
			}

			Utils.Shuffle(cells);
			if (cells.Count > m_Ability.accuracy)
			{
				cells = cells.GetRange(0, m_Ability.accuracy);
			}

			return cells.ToArray();
		}

		public override void Accept()
		{
			ActionBombardment bombardment = new ActionBombardment(m_Player.playerId, m_Ability);
			// The action fills in its own target cells around m_CurrentLocation with rotation R0,
			// so this state only chooses the anchor.
			bombardment.GetRandomCellsFromLocation(m_Game, m_CurrentLocation, Coord.Rotation.R0);

			EActionErrorCode state = m_Game.ExecuteAction(bombardment, true, false);
			if (state == EActionErrorCode.NoError)
			{
			}

			// Exit runs whatever the error code, so a failed bombardment ends the turn rather than
			// being retried.
			Exit();
		}

		public override void Cancel()
		{
			Exit();
		}

		public override bool Update()
		{
			Data.Cell bombCell;
			// _DoBomb always returns true; a null cell means no anchor passed validation.
			if (_DoBomb(out bombCell))
			{
				if (bombCell != null)
				{
					// The winning cell's id becomes the location the action is built around.
					m_CurrentLocation = bombCell.id;
					Accept();
				}
				else
				{
					M.Log("AI.ABombardmentState", "AI didn't find acceptable bombardment position. Aborting move.");
					Exit();
				}
			}

			return m_Exit;
		}

		public override void Exit()
		{
			m_Exit            = true;
			m_CurrentLocation = new Coord(0, 0);
		}

		public override string GetInstructions()
		{
			return "Bombardment: Select an area to attack";
		}
		
		private bool _DoBomb(out Data.Cell cell)
		{
			cell = _GetBombCell();
			return true;
		}
		
		/// <summary>
		/// Out-of-range indices read as 0, and only strictly positive values raise validCells.
		/// </summary>
		private int _CellMapValue(int h, int w, int[,] map,ref int validCells)
		{
			int value = 0; 
			int rows = map.GetLength(0);
			int cols = map.GetLength(1);
			if(h >= 0 &&  h < rows &&
			   w >= 0 &&  w < cols)
			{
				value = map[h,w];
			}
			if(value > 0)
				validCells++; 
			return value;
		}
		
		/// <summary>
		/// Adds map values of the 2x2 block at (h, w), (h, w+1), (h+1, w) and (h+1, w+1). For
		/// example 6, 0, 0, 2 sums to 8 with two positive cells; that block scores 0 when
		/// applyMinValid is true and 8 when it is false.
		/// </summary>
		private int _CellBombValue(int h, int w, int[,] map,bool applyMinValid)
		{
			int validCells = 0; 
			int value = _CellMapValue(h,w,map,ref validCells);
			value += _CellMapValue(h,w+1,map,ref validCells);
			value += _CellMapValue(h+1,w,map,ref validCells);
			value += _CellMapValue(h+1,w+1,map,ref validCells);
			
			if(validCells <= 2 && applyMinValid)
			{
				value = 0;
			}
				
			return value;
		}
		
		private Data.Cell _GetBombCellFromMap(GamePlayer aiplayer, List<Data.Cell> possible)
		{
			M.Log("AI.ABombardmentState", "_GetBombCellFromMap. possible: " + possible.Count);
			// The cast requires AIPlayerLogic; the map is indexed [row, column], so y is passed as
			// h and x as w.
			int[,] map =((AIPlayerLogic) aiplayer.Logic).reasoning.probMap;
			int bestValue = 0;
			
			Data.Cell bestCell = null; 
			int count = possible.Count;
			// Example: 4 candidates keep their raw sums; 5 or more apply the two-positive-cell
			// cutoff.
			bool applyMinValid = possible.Count > 4; // if there are few cells to attack then we do not pay much attention to our probability map
			for (int i = 0; i < count; i++)
			{
				Data.Cell bombCell = possible[i];
				int h = bombCell.id.y;
				int w = bombCell.id.x;
				int valueBomb = _CellBombValue(h,w,map,applyMinValid);
				// The >= test lets later candidates win ties, and with bestValue starting at 0 the
				// first candidate is always accepted, so the result is never null for a non-empty
				// list.
				if(valueBomb >= bestValue)
				{
					bestCell = bombCell;
					bestValue = valueBomb;
				}
			}

			M.Log("AI.ABombardmentState", "_GetBombCellFromMap. chosen: " + bestCell);
			
			return bestCell;
		}
		
		private Data.Cell _GetBombCell()
		{
			Data.Cell[] cells = m_AttackGrid.cellList;

			List<Data.Cell> list = HasValidBombardmentLocation(m_Game, m_Player, m_Pattern, cells);

			if (list.Count > 0)
			{
				return _GetBombCellFromMap(m_Player, list);
			}

			return null;
		}
		
		/// <summary>
		/// Returns, in cellList order, every cell that can anchor the pattern; the list is empty,
		/// not null, when none qualifies, and pattern must be non-null because its Length is read.
		/// </summary>
		public static List<Data.Cell> HasValidBombardmentLocation(Game game, GamePlayer player, Coord[] pattern, Data.Cell[] cellList)
		{
			int count = cellList.Length;
			
			List<Data.Cell> candidates = new List<Data.Cell>();
			for (int i = 0; i < count; i++)
			{
				Data.Cell cell = cellList[i];
				
				if (_IsValidLocation(game, player, pattern, cell.id))
				{
					candidates.Add(cell);
				}
			}

			return candidates;
		}
		private bool _HasValidSonarCloseBy(Data.Cell c)
		{
			List<Data.Cell> neighbours = new List<Data.Cell>(GridLogic.CellNeighbours(c, true));
			foreach (Data.Cell neigh in neighbours)
			{
				if (_HasActiveSonar(neigh))
				{
					return true;
				}
			}

			return false;
		}

		private bool _HasKnownShipCloseBy(Data.Cell c)
		{
			List<Data.Cell> neighbours = new List<Data.Cell>(GridLogic.CellNeighbours(c, true));
			foreach (Data.Cell neigh in neighbours)
			{
				if (neigh.IsAttackable(false, true) && GridLogic.HasKnownButUnsunkShip(neigh))
				{
					return true;
				}
			}

			return false;
		}

		private bool _HasActiveSonar(Data.Cell cell)
		{
			if(cell.state == Data.Cell.State.PROBE)
			{
				int countIntCompartments = GridLogic.GetNumIntactCompartmentsNearLocation(m_AttackGrid, cell.id, ActionSonar.Range, true);
				if(!m_Sonars.ContainsKey(cell))
				{
					m_Sonars.Add(cell, countIntCompartments);
					return countIntCompartments > 0; 
				}
				else
				{
					int prevCountIntCompartments = m_Sonars[cell];
					if(countIntCompartments < prevCountIntCompartments)
					{
						m_Sonars[cell] = countIntCompartments;
					}
					return prevCountIntCompartments > 0 && countIntCompartments > 0;
				}
				
			}
			return false;
		}
	}
}
