/*
 * Builds a separate copy of a ship: a fresh copy of each compartment linked to the ghost, the same
 * location and rotation, and a reference to the source ship.
 */
using Battleship.Data.Descriptor;

namespace Battleship.Data
{
	public class GhostShip : Ship
	{
		private Ship m_Original;
		public GhostShip(Ship original)
		{
			m_Original = original;
			compartmentList = new ShipCompartment[original.compartmentList.Length];
			for(int i=0;i<compartmentList.Length;i++)
			{
				compartmentList[i] = new ShipCompartment(original.compartmentList[i]);
				// Each copy is resolved against the ghost rather than against the source ship.
				compartmentList[i].Resolve(this);
			}
			
			location = original.location;
			rotation = original.rotation;
		}

		public Ship original
		{
			get {return m_Original;}
		}
	}
}
