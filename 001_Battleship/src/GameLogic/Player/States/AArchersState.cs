/*
 * Plays an AI player's archers turn against the opponent's grid. Enter caches the opponent grid,
 * the archers ability and a cell pattern built from that ability. Update tries every grid cell as
 * an anchor, keeps those where the pattern fits on the grid with at most one unattackable cell,
 * and ranks them by 2x2 sums from the AI reasoning's probability map. Accept then fires an
 * ActionArchers at the best anchor. Accept exits whatever the action's result, and Update exits
 * when no anchor qualifies, so one Update after Enter settles the turn.
 */
using System.Collections.Generic;
using System.Linq;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Extensions;
using Battleship.Data.Logic;
using FENLEREN.Debugging;

namespace Battleship.GameLogic.Player.States
{
	public class AArchersState : PlayerState
	{
		/// <summary>
		/// Offsets covered by the ability's area, built in Enter; stays unset when the player has
		/// no archers ability.
		/// </summary>
		private Coord[]                  m_Pattern;
		private Coord                    m_CurrentLocation = new Coord(0, 0);
		private Ability                  m_Ability;
		private bool                     m_Exit;
		/// <summary>
		/// Opponent grid cached by Enter; its cellList supplies the anchors that are tried.
		/// </summary>
		private Grid                     m_AttackGrid;
		private Dictionary<Cell, int>    m_Sonars;
		/// <summary>
		/// The player passed to the constructor, kept to reach its AIPlayerLogic probability map.
		/// </summary>
		private readonly GamePlayer      m_AIPlayer;
		
		public AArchersState(Game game, GamePlayer player) : base(game, player)
		{
			m_AIPlayer = player;
			m_Sonars = new Dictionary<Cell, int>();
		}

		public override void Enter()
		{
			base.Enter();

			m_AttackGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_Ability = m_Player.FindAbility(ActionArchers.TYPE_ID);
			if (m_Ability != null)
			{
				m_Pattern = Utils.CreatePatternFromAbility(m_Ability);
			}
			m_Exit = false;
		}

		/// <summary>
		/// Adds each pattern offset to coord; an offset that lands off the grid gives a null cell
		/// and rejects the anchor at once.
		/// </summary>
		private bool _IsValidLocation(Coord coord)
		{
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

			int count = 0;
			for (int i = 0; i < m_Pattern.Length; i++)
			{
				Data.Cell cell = grid[coord + m_Pattern[i]];
				if (cell == null)
				{
					return false;
				}

				// Counts placed cells that IsAttackable(false, true) accepts; a 4-cell pattern
				// therefore needs at least 3 of them.
				if (cell.IsAttackable(false, true))
				{
					count++;
				}
			}

			// for archers, at most one cell in the area may be non-attackable
			return count >= m_Pattern.Length - 1;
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
			ActionArchers archers = new ActionArchers(m_Player.playerId, m_Ability);
			// ActionArchers selects its own target cells around m_CurrentLocation, with rotation
			// R0, before it is executed.
			archers.GetRandomCellsFromLocation(m_Game, m_CurrentLocation, Coord.Rotation.R0);

			EActionErrorCode state = m_Game.ExecuteAction(archers, true, false);
			if (state == EActionErrorCode.NoError)
			{
			}

			// Exit runs whatever the error code, so this state does not retry a failed action.
			Exit();
		}

		public override void Cancel()
		{
			Exit();
		}

		public override bool Update()
		{
			Data.Cell bombCell;
			// _DoBomb always reports true and hands back the best-scoring anchor, or null when no
			// placement qualified.
			if (_DoBomb(out bombCell))
			{
				if (bombCell != null)
				{
					// The chosen cell's id becomes the anchor the action is built around.
					m_CurrentLocation = bombCell.id;
					Accept();
				}
				else
				{
					M.Log("AI.AArchersState", "AI didn't find acceptable archers position. Aborting move.");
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
			return "Archers: Select an area to attack";
		}
		
		private bool _DoBomb(out Data.Cell cell)
		{
			cell = _GetBombCell();
			return true;
		}
		
		/// <summary>
		/// Reads map[h, w], counting any index outside the map as 0, and increments validCells only
		/// for strictly positive values.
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
		/// Sums the 2x2 block whose top-left is (h, w). With applyMinValid set, a block with at
		/// most two positive cells scores 0: values 5, 0, 3, 0 sum to 8 with two positive cells, so
		/// the score is 0, or 8 without the check.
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
		
		private Data.Cell _GetBombCellFromMap(List<Data.Cell> possible)
		{
			M.Log("AI.AArchersState", "_GetBombCellFromMap. possible: " + possible.Count);
			// The cast requires AIPlayerLogic; the map is indexed [row, column], so each cell's y
			// is passed as h and its x as w.
			int[,] map =((AIPlayerLogic) m_AIPlayer.Logic).reasoning.probMap;
			int bestValue = 0;
			
			Data.Cell bestCell = null; 
			int count = possible.Count;
			// With 4 candidates raw sums are compared; from 5 candidates up, sparse blocks are
			// zeroed.
			bool applyMinValid = possible.Count > 4; // if there are few cells to attack then we do not pay much attention to our probability map
			for (int i = 0; i < count; i++)
			{
				Data.Cell bombCell = possible[i];
				int h = bombCell.id.y;
				int w = bombCell.id.x;
				int valueBomb = _CellBombValue(h,w,map,applyMinValid);
				// Because the test is >= and bestValue starts at 0, later candidates win ties, and
				// a non-empty list always yields a cell even when every score is 0.
				if(valueBomb >= bestValue)
				{
					bestCell = bombCell;
					bestValue = valueBomb;
				}
			}

			M.Log("AI.AArchersState", "_GetBombCellFromMap. chosen: " + bestCell);
			
			return bestCell;
		}
		
		private Data.Cell _GetBombCell()
		{
			Data.Cell[] cells = m_AttackGrid.cellList;
			int count = cells.Length;
			
			List<Data.Cell> candidates = new List<Data.Cell>();
			for (int i = 0; i < count; i++)
			{
				Data.Cell cell = cells[i];
				
				// Each grid cell is tried as the pattern anchor; only those passing
				// _IsValidLocation become candidates.
				if (_IsValidLocation(cell.id))
				{
					candidates.Add(cell);
				}
			}

			if (candidates.Count > 0)
			{
				return _GetBombCellFromMap(candidates);
			}

			// Returning null makes Update log the failure and exit without attacking.
			return null;
		}

		/// <summary>
		/// Old implementaiton, not used
		/// </summary>
		private Data.Cell _GetBombCellOld()
		{
			Data.Cell[] cells = m_AttackGrid.cellList;
			int count = cells.Length;
			HashSet<Data.Cell> cellsNeighbourOfShip = new HashSet<Data.Cell>();
			HashSet<Data.Cell> cellsNeighbourOfSonar = new HashSet<Data.Cell>();
			HashSet<Data.Cell> cellsNoSonarAround = new HashSet<Data.Cell>();
			HashSet<Data.Cell> cellsNeighbourOfShipMoreScore = new HashSet<Data.Cell>();
			int topScore = 0;
			int auxScore = 0;
			for (int i = 0; i < count; i++)
			{
				Data.Cell cell = cells[i];
				if (_IsValidLocation(cell.id))
				{
					if (_HasKnownShipCloseBy(cell))
					{
						auxScore = GridLogic.GetNumIntactCompartmentsNearLocation(m_AttackGrid, cell.id, 1, true);
						if (auxScore > topScore)
						{
							topScore = auxScore;
							cellsNeighbourOfShipMoreScore.Clear();
						}

						if (auxScore == topScore)
						{
							cellsNeighbourOfShipMoreScore.Add(cell);
						}
					}

					if (_HasValidSonarCloseBy(cell))
					{
						cellsNeighbourOfSonar.Add(cell);
					}
					else
					{
						cellsNoSonarAround.Add(cell);
					}
				}
			}

			if (cellsNeighbourOfShipMoreScore.Count > 0)
			{
				cellsNeighbourOfShip = cellsNeighbourOfShipMoreScore;
			}
			else if (cellsNeighbourOfSonar.Count > 0)
			{
				cellsNeighbourOfShip = cellsNeighbourOfSonar;
			}
			else
			{
				cellsNeighbourOfShip = cellsNoSonarAround;
			}

			if (cellsNeighbourOfShip.Count > 0)
			{
				int elem = UnityEngine.Random.Range(0, cellsNeighbourOfShip.Count);
				var enumerator = cellsNeighbourOfShip.GetEnumerator();
				Data.Cell cell = null;
				while (elem > 0 && enumerator.MoveNext())
				{
					elem--;
					cell = enumerator.Current;
				}

				return cell;
			}

			return null;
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
