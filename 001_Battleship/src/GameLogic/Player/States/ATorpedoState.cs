/*
 * Drives a computer player's torpedo: each Update scores every launch coordinate and direction
 * from GridLogic.GetTorpedoCells against the AI reasoning's probability map, keeps the best pair
 * and passes it to Accept to fire. A direction is scored by walking cell by cell until the walk
 * leaves the grid or the map, and later positive cells weigh more. The state ends through Exit
 * after a successful ExecuteAction or a cancel, or when nothing was selected.
 */
using System;
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using FENLEREN;
using UnityEngine;
using Grid = Battleship.Data.Grid;

namespace Battleship.GameLogic.Player.States
{
	public class ATorpedoState : PlayerState
	{
		private Cell m_SelectedCell = null;
		private bool m_Exit = false;
		private Coord m_SelectedDirection;
		private GamePlayer m_AIPlayer;

		public ATorpedoState(Game game, GamePlayer player) : base(game, player) 
		{
			m_AIPlayer = player;
		}

		public override void Enter()
		{
			base.Enter();
		
			m_Exit = false;
		
			Grid oppGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
		
		}

		public override bool Update()
		{
			
			if(_DoTorpedo())
			{
				_GetTorpedoCell();
				this.Accept();
			}
			
			return m_Exit;
		}
		
		//get the highest prob (from reasoning map) cell available for the torpedo.
		private void _GetTorpedoCell()
		{
			Coord bestDirDecision = new Coord(-1,-1);
			Coord bestCoordDecision = new Coord(-1, -1);
		
			int[,] aiReasonMap = ((AIPlayerLogic)m_AIPlayer.Logic).reasoning.probMap;

			AIPlayerLogic aiLogic = (AIPlayerLogic)m_Player.Logic;
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;

			List<GridLogic.CoordDirectionPair> coordDirPairs 
				= GridLogic.GetTorpedoCells(grid, true);
			int coordDirPairsLen = coordDirPairs.Count;
		
			// bestProbScore is shared by all coordinates, but bestDirDistance below restarts at 0
			// for each coordinate, so the first direction of a coordinate that ties the current
			// best always replaces it, since its multiplier is at least 1.
			int bestProbScore = 0;
			for(int i = 0; i < coordDirPairsLen; i++)
			{
				GridLogic.CoordDirectionPair pair = coordDirPairs[i];
				int numDirections = pair.directions.Length;
				Coord coord = pair.coordinate;
				int bestDirDistance = 0;
				for(int dirIndex = 0; dirIndex < numDirections; dirIndex++)
				{
					Coord dir = pair.directions[dirIndex];
					Coord currCoord = coord;
				
					int dirSum = 0;
					// The multiplier rises by one per positive cell. Example: probabilities 3, 0,
					// 2 along the walk give 3*1*100 + 2*2*100 = 700, and the multiplier ends at 3.
					int currValueMultiplier = 1;
					while(_ValidTorpedoCell(currCoord, grid, aiReasonMap))
					{
						Cell cell = grid[currCoord];
						int currProb = aiReasonMap[cell.id.row, cell.id.col];
						if(currProb > 0)
						{
							dirSum += currProb * currValueMultiplier * 100; //x 100 because need to be able to differentiate clusters. this guarantess it.
							currValueMultiplier ++;
						}
						currCoord += dir;
					}
					//if greater, or the same and either longer or by chance, override
					if(dirSum > bestProbScore
						|| (dirSum == bestProbScore 
							&& ( currValueMultiplier > bestDirDistance 
								|| UnityEngine.Random.Range(0f, 1f) > 0.5f)))
					{
						bestProbScore = dirSum;
						bestCoordDecision = coord;
						bestDirDecision = dir;
						bestDirDistance = currValueMultiplier;
					}
				}
			}
		
			// An x of -1 means no pair was stored, so m_SelectedCell is left unchanged and Accept
			// exits without firing if it is null.
			if(bestCoordDecision.x != -1)
			{
				m_SelectedCell = grid[bestCoordDecision];
				m_SelectedDirection = bestDirDecision;
			}
		}
	
		/// <summary>
		/// The walk stops at the first coordinate with no grid cell or outside the probability map,
		/// whose first dimension is checked against y and its second against x.
		/// </summary>
		private bool _ValidTorpedoCell(Coord c, Grid grid, int[,] map)
		{
			int y = c.y;
			int x = c.x;
			Cell cell = grid[c];
			bool okY = y >= 0 && y < map.GetLength(0);
			bool okX = x >= 0 && x < map.GetLength(1);
			return cell != null && okY && okX;
		}

		private bool _DoTorpedo()
		{
			return true;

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
			Ability ability = m_Player.FindAbility( ActionTorpedo.TYPE_ID );


			if(m_SelectedCell == null)
			{
				Exit();
				return;
			}


			FENLEREN.Debugging.M.Log("AI.TorpedoState", "selected dir: " + m_SelectedDirection);
		
			ActionTorpedo action = new ActionTorpedo(m_Player.playerId, ability, m_SelectedCell.id, m_SelectedDirection);
			EActionErrorCode result = m_Game.ExecuteAction(action);

			// On an error the state stays active, and the next Update scores the grid again and
			// retries.
			if (result == EActionErrorCode.NoError)
			{
				Exit();
			}
		}

		public override void Cancel() 
		{
			Exit();
		}

		public override void Exit() 
		{
			m_SelectedCell = null;
			m_Exit = true;
		}

		public override string GetInstructions() 
		{
			return "Torpedo: select an outer cell to fire a torpedo from. If it's in a corner, tap the cell to change directions. The torpedo will stop when it hits something";
		}


	}
}
