/*
 * Serializable ability entry pairing a descriptor with its own cost; id, area and accuracy are
 * read straight from the descriptor, so they throw NullReferenceException while no descriptor is
 * set.
 */
namespace Battleship.Data
{
    using UnityEngine;

    [System.Serializable]
    public class Ability
    {
        [SerializeField]
        private Descriptor.AbilityDesc m_Descriptor;

        /// <summary>
        /// The cost lives here rather than on the descriptor, so each entry can carry and change
        /// its own value through the setter.
        /// </summary>
        [SerializeField]
        private int m_Cost;

        public Descriptor.AbilityDesc descriptor
        {
            get
            {
                return this.m_Descriptor;
            }

            set
            {
                this.m_Descriptor = value;
            }
        }

        public string id
        {
            get
            {
                return this.m_Descriptor.id;
            }
        }

        public int cost
        {
            get
            {
                return this.m_Cost;
            }

            set
            {
                m_Cost = value;
            }
        }

        public int[] area
        {
            get
            {
                return this.m_Descriptor.area;
            }
        }

        public int accuracy
        {
            get
            {
                return this.m_Descriptor.accuracy;
            }
        }
    }
}
