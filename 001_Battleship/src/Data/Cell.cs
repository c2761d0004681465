using System;
using UnityEngine;

namespace Battleship.Data
{
    /// <summary>
    /// One cell of a player's grid. The ship on it is serialised as its fleet index and
    /// compartment index, and Resolve links it again from the grid's player.
    /// </summary>
    [Serializable]
    public class Cell
    {
        public enum State
        {
            UNATTACKED,
            MISS,
            HIT,
            PROBE,
            NEAR_MISS,
            MINE,
            EXPLODED_MINE,
            SHIELD,
            BROKEN_SHIELD,
            DECOY,
            HIT_DECOY
        }

        [SerializeField]
        private Coord m_Id;
        [SerializeField]
        private State m_State;
        [SerializeField]
        private int m_ShipFleetIndex = Ship.INDEX_NOT_ASSIGNED;
        [SerializeField]
        private int m_CompartmentIndex = -1;

        // What the last attack changed, for UndoAttack.
        [SerializeField]
        private State m_PreviousState;
        [SerializeField]
        private ShipCompartment.State m_PreviousCompartmentState;

        [NonSerialized]
        private Ship m_Ship;
        [NonSerialized]
        private Grid m_Grid;

        public Cell()
        {
        }

        public Cell(int x, int y, State state)
        {
            m_Id = new Coord(x, y);
            m_State = state;
        }

        public Coord id
        {
            get { return m_Id; }
        }

        public State state
        {
            get { return m_State; }
            set { m_State = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Ship ship
        {
            get { return m_Ship; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Grid grid
        {
            get { return m_Grid; }
        }

        public ShipCompartment GetShipCompartment()
        {
            return m_Ship != null ? m_Ship[m_CompartmentIndex] : null;
        }

        public void SetShip(Ship ship, int compartmentIndex)
        {
            m_Ship = ship;
            m_ShipFleetIndex = ship.fleetIndex;
            m_CompartmentIndex = compartmentIndex;
        }

        public void ClearShip()
        {
            m_Ship = null;
            m_ShipFleetIndex = Ship.INDEX_NOT_ASSIGNED;
            m_CompartmentIndex = -1;
        }

        /// <summary>
        /// Cells that an attack can still change: untouched water or ship, shields, decoys and,
        /// when allowMines, mines. Probed cells (missed cells a sonar probed) only when allowProbes.
        /// </summary>
        public bool IsAttackable(bool allowProbes = false, bool allowMines = true)
        {
            switch (m_State)
            {
                case State.UNATTACKED:
                case State.SHIELD:
                case State.BROKEN_SHIELD:
                case State.DECOY:
                    return true;
                case State.MINE:
                    return allowMines;
                case State.PROBE:
                    return allowProbes;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Applies one attack and returns the new state: a ship is hit (a shield breaks first), water
        /// is missed, a decoy is hit and a mine explodes. A cell that cannot be attacked is left as
        /// it is.
        /// </summary>
        public State Attack()
        {
            if (!IsAttackable(false, true))
            {
                return m_State;
            }

            ShipCompartment compartment = GetShipCompartment();
            m_PreviousState = m_State;
            if (compartment != null)
            {
                m_PreviousCompartmentState = compartment.state;
            }

            switch (m_State)
            {
                case State.SHIELD:
                    m_State = State.BROKEN_SHIELD;
                    break;
                case State.DECOY:
                    m_State = State.HIT_DECOY;
                    break;
                case State.MINE:
                    m_State = State.EXPLODED_MINE;
                    break;
                default:
                    m_State = (compartment != null) ? State.HIT : State.MISS;
                    break;
            }

            if (m_State == State.HIT)
            {
                compartment.state = ShipCompartment.State.HIT;
            }
            return m_State;
        }

        /// <summary>
        /// Restores the cell (and its ship compartment) to what it was before the last attack.
        /// </summary>
        public void UndoAttack()
        {
            if (m_State == State.HIT && GetShipCompartment() != null)
            {
                GetShipCompartment().state = m_PreviousCompartmentState;
            }
            m_State = m_PreviousState;
        }

        public void Resolve(Grid grid)
        {
            m_Grid = grid;
            m_Ship = null;
            if (m_ShipFleetIndex == Ship.INDEX_NOT_ASSIGNED || grid.player == null)
            {
                return;
            }
            Ship[] fleet = grid.player.fleet;
            for (int i = 0; i < fleet.Length; i++)
            {
                if (fleet[i].fleetIndex == m_ShipFleetIndex)
                {
                    m_Ship = fleet[i];
                    break;
                }
            }
        }
    }
}
