/*
 * Holds one ship of a fleet: its descriptor, compartments positioned relative to the ship, grid
 * location, rotation, abilities and fleet index. A compartment's grid position is the ship
 * location plus the rotation applied to its relative id, so moving or turning the ship only means
 * changing location or rotation. After deserialization Resolve has to be called to link the owning
 * player and to rebuild each compartment's state and back-reference, since those are not
 * serialized. Normalise recentres compartment ids around the ship origin using their bounding box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battleship.Data
{
    [System.Serializable]
    public class Ship
    {
        /// <summary>
        /// Default fleetIndex until a fleet assigns one.
        /// </summary>
        public const int INDEX_NOT_ASSIGNED = -1;

        public string id
        {
            get
            {
                return m_Descriptor.id;
            }
        }

        public ShipCompartment this[int i]
        {
            get
            {
                return m_CompartmentList[i];
            }
        }

        /// <summary>
        /// Looks up by the compartment's ship-relative id, not its grid coordinate; returns null
        /// when no compartment has that id.
        /// </summary>
        public ShipCompartment this[Coord relativeCoord]
        {
            get
            {
                for (int i = 0; i < m_CompartmentList.Length; ++i)
                {
                    if (m_CompartmentList[i].id == relativeCoord)
                    {
                        return m_CompartmentList[i];
                    }
                }
                return null;
            }
        }

        public int fleetIndex
        {
            get
            {
                return m_FleetIndex;
            }
            set
            {
                m_FleetIndex = value;
            }
        }

        public Descriptor.ShipDesc descriptor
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

        public ShipCompartment[] compartmentList
        {
            get
            {
                return m_CompartmentList;
            }
            set
            {
                m_CompartmentList = value;
            }
        }

        [UnityEngine.SerializeField]
        Descriptor.ShipDesc m_Descriptor;

        [UnityEngine.SerializeField]
        ShipCompartment[] m_CompartmentList;

        /// <summary>
        /// Compares against grid coordinates, so the result follows the ship's current location and
        /// rotation.
        /// </summary>
        internal bool ContainsCell(Coord absoluteCoord)
        {
            for (int i = 0;i < m_CompartmentList.Length; ++i)
            {
                if (m_CompartmentList[i].GetGridCoord() == absoluteCoord)
                {
                    return true;
                }
            }
            return false;
        }

        public Ability[] abilities
        {
            get
            {
                return m_Abilities;
            }
            set
            {
                m_Abilities = value;
            }
        }

        /// <summary>
        /// Not serialized and set only by Resolve, so it is null on a freshly loaded ship until
        /// Resolve runs.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public GamePlayer player
        {
            get
            {
                return m_Player;
            }
        }

        public Coord.Rotation rotation
        {
            get
            {
                return m_Rotation;
            }
            set
            {
                m_Rotation = value;
            }
        }

        public Coord location
        {
            get
            {
                return m_Location;
            }
            set
            {
                m_Location = value;
            }
        }

        [UnityEngine.SerializeField]
        Coord m_Location;

        [UnityEngine.SerializeField]
        Coord.Rotation m_Rotation;

        [System.NonSerialized]
        GamePlayer m_Player;         

        [UnityEngine.SerializeField]
        Ability[] m_Abilities = new Ability[0];

        [UnityEngine.SerializeField]
        int m_FleetIndex = INDEX_NOT_ASSIGNED;

        /// <summary>
        /// Has to run before grid coordinates are read, since each compartment's Resolve sets its
        /// link to this ship and restores its state from the saved string.
        /// </summary>
        public void Resolve(GamePlayer player)
        {
            m_Player = player;
            for (int i = 0; i < m_CompartmentList.Length; ++i)
            {
                ShipCompartment compartment = m_CompartmentList[i];
                compartment.Resolve(this);
            }
        }

        /// <summary>
        /// Returns every ability with a matching id, possibly none; FindAbility returns only the
        /// first, or null.
        /// </summary>
        public Ability[] FindAbilities(string abilityId)
        {
            List<Ability> abilities = new List<Ability>();

            for (int i = 0; i < m_Abilities.Length; ++i)
            {
                if (m_Abilities[i].id == abilityId)
                {
                    abilities.Add(m_Abilities[i]);
                }
            }

            return abilities.ToArray();
        }

        public Ability FindAbility(string abilityId)
        {
            for (int i = 0; i < m_Abilities.Length; ++i)
            {
                if (m_Abilities[i].id == abilityId)
                {
                    return m_Abilities[i];
                }
            }
            return null;
        }

        /// <summary>
        /// A damaged ship still afloat is not intact but still active under IsActive. With no
        /// compartments, IsIntact is true and IsActive is false.
        /// </summary>
        public bool IsIntact()
        {
            for (int i = 0; i < compartmentList.Length; ++i)
            {
                if (compartmentList[i].IsHit())
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsActive()
        {
            for (int i = 0; i < compartmentList.Length; ++i)
            {
                if (!compartmentList[i].IsHit())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates the minimum and maximum compartment coordinates, relative to the ship
        /// </summary>
        public void CalculateMinMaxCoord(out Coord min, out Coord max)
        {
            // Starting at the extreme int values lets any compartment replace them; with no
            // compartments they stay at int.MaxValue and int.MinValue.
            min = new Coord(int.MaxValue, int.MaxValue);

            max = new Coord(int.MinValue, int.MinValue);

            for (int i = 0; i < m_CompartmentList.Length; ++i)
            {
                // Uses relative ids, so location and rotation do not affect the result.
                Coord coord = m_CompartmentList[i].id;

                min.x = Math.Min(min.x, coord.x);
                min.y = Math.Min(min.y, coord.y);

                max.x = Math.Max(max.x, coord.x);
                max.y = Math.Max(max.y, coord.y);
            }
        }

        /// <summary>
        /// Shifts the compartments' relative positions so that they are centred around the ship's origin
        /// </summary>
        public void Normalise()
        {
            Coord min, max;
            CalculateMinMaxCoord(out min, out max);

            // Centre is min plus half the span, rounded down: ids at x 0 to 3 give (0 + 1, 0) =
            // (1, 0), shifting them to -1 to 2; on a second call min -1 and span 3 give centre 0,
            // so nothing changes.
            Coord normalise = new Coord(min.x + (int)Math.Floor((double)(max.x - min.x) / 2), 
                                        min.y + (int)Math.Floor((double)(max.y - min.y) / 2));
            
            // ship was normalised earlier...
            if (normalise.x == 0 && normalise.y == 0)
            {
                return;
            }

            FENLEREN.Debugging.M.LogF("Ship", "Normalising '{0}': {1}", this.m_Descriptor.id, normalise);

            for (int i = 0; i < m_CompartmentList.Length; ++i)
            {
                m_CompartmentList[i].id -= normalise;
            }
        }

        public override string ToString()
        {
            // Lists compartment grid coordinates separated by commas; the last compartment is read
            // directly, so at least one is required, and GetGridCoord needs Resolve to have run.
            string coordString = string.Empty;

            for (int i = 0; i < m_CompartmentList.Length - 1; ++i)
            {
                coordString += string.Format("{0}, ", m_CompartmentList[i].GetGridCoord());
            }
            coordString += m_CompartmentList[m_CompartmentList.Length - 1].GetGridCoord().ToString();

            return string.Format("ship[name:{0} coords:{1} rot:{2}]", m_Descriptor.id, coordString, m_Rotation.ToString());
        }
    }

}
