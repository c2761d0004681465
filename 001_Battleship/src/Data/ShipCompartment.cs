/*
 * Describes one compartment of a ship by its id relative to the ship, a descriptor and a hit
 * state, and converts that id to a grid coordinate through the owning ship's location and
 * rotation. State is serialized as a string and kept in memory as an enum; Resolve rebuilds the
 * enum and the ship link after loading.
 */
using System;
using Battleship.Data;
using Battleship.Data.Descriptor;
using UnityEngine;

namespace Battleship.Data
{
    [Serializable]
    public class ShipCompartment
    {
        public enum State
        {
            INTACT,
            HIT,
            RADAR
        }

        public ShipCompartment()
        {

        }

        /// <summary>
        /// Copies id, descriptor and state but not the ship link, so GetGridCoord throws until
        /// Resolve is called on the copy.
        /// </summary>
        public ShipCompartment(ShipCompartment copy)
        {
            id = copy.id;
            descriptor = copy.descriptor;
            state = copy.state;
        }

        public Coord id
        {
            get
            {
                return m_Id;
            }
            set
            {
                m_Id = value;
            }
        }

        public ShipCompartmentDesc descriptor
        {
            get
            {
                return m_Descriptor;
            }
            set
            {
                m_Descriptor = value;
            }
        }

        public State state
        {
            get
            {
                return m_EState;
            }
            // Sets both the serialized string and the enum so the two stay in step.
            set
            {
                m_State = value.ToString();
                m_EState = value;
            }
        }

        [UnityEngine.SerializeField]
        Coord m_Id;

        [UnityEngine.SerializeField]
        ShipCompartmentDesc m_Descriptor;

        [NonSerialized]
        Ship m_Ship;

        [Newtonsoft.Json.JsonIgnore]
        public Ship ship
        {
            get
            {
                return m_Ship;
            }
        }

        /// <summary>
        /// Holds INTACT, the first value, until Resolve parses m_State.
        /// </summary>
        [System.NonSerialized]
        State m_EState;

        [UnityEngine.SerializeField]
        string m_State = State.INTACT.ToString();

        public bool IsHit()
        {
            return state == State.HIT;
        }

        public Coord GetGridCoord()
        {
            if (m_Ship == null)
            {
                throw new Exception("ShipCompartment not assigned to a Ship");
            }
            // translate compartment coord by ship location and rotation
            return m_Ship.location + m_Ship.rotation * m_Id;
        }
        /// <summary>
        /// Applies a given location and rotation instead of the ship's, to test a position without
        /// moving the ship; it still needs the ship link.
        /// </summary>
        public Coord GetGridCoord(Coord location, Coord.Rotation rotation)
        {
            if (m_Ship == null)
            {
                throw new Exception("ShipCompartment not assigned to a Ship");
            }
            // translate compartment coord by ship location and rotation
            return location + rotation * m_Id;
        }


        public void Resolve(Ship ship)
        {
            m_EState = Utils.ParseEnum<ShipCompartment.State>(m_State);
            m_Ship = ship;
        }

    }
}
