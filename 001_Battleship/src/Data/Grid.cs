/*
 * Holds one player's board: the serialized flat cell list, and a 2D lookup array plus bounds that
 * Resolve rebuilds from it. Resolve must run before the indexers are used. It also loads the arena
 * descriptor from the owning player's ArenaDescId and links each cell back to this grid. The
 * remaining methods count cells by state, to judge how much of the board has been attacked or
 * whether every ship cell is hit.
 */
using System;
using UnityEngine;
using Battleship.Data.Logic;
using Newtonsoft.Json;

namespace Battleship.Data
{
    [Serializable]
    public class Grid
    {
        [SerializeField]
        private Cell[] m_CellList;

        [NonSerialized]
        [JsonIgnore]
        private Descriptor.ArenaDesc m_Descriptor;
        [JsonIgnore]
        public Descriptor.ArenaDesc descriptor
        {
            get { return m_Descriptor; }
            set { m_Descriptor = value; }
        }

        /// BOARD CELLS
        private Bounds m_Bounds;
		private Cell[,] m_Cells;
        public Bounds bounds
        {
            get { return m_Bounds; }
        }

        public Cell this[Coord c]
        {
            get { return this[c.row, c.col]; }
        }
		
		public Cell this[int r, int c]
		{
			get 
			{
				// Not using exceptions as this can happen in animations a lot and its conceivable that exceptions affect performance.
                if (r < 0 || c < 0)
				{
					// Out-of-range coordinates return null, so callers must check the result.
					return null;
				}
				if(r >= m_Bounds.h)
				{
					return null;
				}
				if(c >= m_Bounds.w)
				{
					return null;
				}
				return m_Cells[r, c];
			}
		}

        [NonSerialized]
        private GamePlayer m_Player;
        [JsonIgnore]
        public GamePlayer player
        {
            get { return m_Player;  }
        }

        public Cell[] cellList
        {
            get { return m_CellList; }
            set { m_CellList = value; }
        }

        /// DIRTY FLAG
        ///---------------------------------
        private bool m_IsDirty;
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set { m_IsDirty = value; }
        }
        ///---------------------------------

        public bool AllShipsDestroyed()
		{	
			// True when every cell holding a ship has a hit compartment; a grid with no ship cells
			// also gives true.
			for(int i=0;i<m_CellList.Length;i++)
			{
				if(m_CellList[i].ship != null)
				{
					if(!m_CellList[i].GetShipCompartment().IsHit())
					{
						return false;
					}
				}
			}
			return true;
		}

        /// RESOLVE
        ///---------------------------------
        public void Resolve(GamePlayer player)
        {
            // The 2D array is sized from the bounds and filled at each cell's own row and col.
            m_Player = player;
            descriptor = DataStore.LoadArenaDesc(m_Player.ArenaDescId);
            m_Bounds = CalculateBounds();

            m_Cells = new Cell[m_Bounds.h, m_Bounds.w];
            for (int i = 0; i < m_CellList.Length; i++)
            {
                Cell cell = m_CellList[i];
                m_Cells[cell.id.row, cell.id.col] = cell;
                cell.Resolve(this);
            }
        }

        public void CalculateMinMaxCoord(out Coord min, out Coord max)
        {
            // With an empty cell list, min stays at int.MaxValue and max at int.MinValue.
            min = new Coord(int.MaxValue, int.MaxValue);
            max = new Coord(int.MinValue, int.MinValue);
            int i;
            Coord c;
            for (i = 0; i < m_CellList.Length; ++i)
            {
                c = m_CellList[i].id;
                min.x = Math.Min(min.x, c.x);
                min.y = Math.Min(min.y, c.y);
                max.x = Math.Max(max.x, c.x);
                max.y = Math.Max(max.y, c.y);
            }
        }

        public Bounds CalculateBounds()
        {
            Coord min, max;
            CalculateMinMaxCoord(out min, out max);
            // Width and height span the coordinates inclusively: x from 0 to 9 gives w = 10.
            return new Bounds() { w = max.x - min.x + 1, h = max.y - min.y + 1 };
        }
        private int _GetNumUnattackedCells()
        {
            int num = 0;
            for(int i=0;i<m_CellList.Length;i++)
            {
                Cell.State s = m_CellList[i].state;
                // Mine, probe, shield and unattacked cells all count as not yet attacked.
                if(s == Cell.State.MINE || s == Cell.State.PROBE || s == Cell.State.SHIELD || s == Cell.State.UNATTACKED)
                {
                    num++;
                }
            }
            return num;
        }

        public int GetNumCellsWithState(Cell.State state)
        {
            int num = 0;
            for(int i=0;i<m_CellList.Length;i++)
            {
                if(m_CellList[i].state == state)
                {
                    num++;
                }
            }
            return num;
        }

        public int GetNumMisses()
        {
            int num = 0;
            for(int i=0;i<m_CellList.Length;i++)
            {
                if (m_CellList[i].state == Cell.State.MISS)
                {
                    num++;
                }
            }
            return num;
        }

        public float GetAreaDestroyedPercentage()
        {
            // Returns a fraction, not a percent: 100 cells with 25 not yet attacked give 0.75.
            return 1f - ((float)_GetNumUnattackedCells() / (float)m_CellList.Length);
        }
	}
}
