/*
 * Defines the JSON descriptors for arenas, fleets, ships, compartments, abilities and blueprints,
 * plus static factories that turn them into runtime Grid, Ship, ShipCompartment and Ability
 * objects. After deserialization, Resolve must be called to fill derived state. ArenaDesc computes
 * its bounds and assetId, FleetDesc resolves each ship and blueprint, and ShipDesc centres its
 * compartments and resolves blueprint rarities. The factories store references to the descriptors
 * in the runtime objects, and compartments copy the coordinates Resolve has already normalised.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using FENLEREN.Debugging;

namespace Battleship.Data.Descriptor
{
	[Serializable]
	public class ArenaDesc
	{
		[SerializeField] public string	id;
		[SerializeField] private string	name;
		[SerializeField] public CellDesc[] cells;

		/// <summary>
		/// Derived in Resolve, not read from JSON; stays null unless id has "Classic" after its
		/// first character.
		/// </summary>
		[NonSerialized][JsonIgnore] public string assetId;

		/// <summary>
		/// Width and height of the cell set, filled only by Resolve; the indexer and description
		/// read it.
		/// </summary>
		[NonSerialized] private Bounds m_Bounds;

		public Bounds bounds { get { return m_Bounds; } }

		/// <summary>
		/// Looks up a cell by row r and column c by matching Coord(c, r), so columns are x and rows
		/// are y. Out-of-range indices return null without scanning. In range, a linear search
		/// returns the first matching cell, or null where the arena has no cell, as in irregular
		/// shapes.
		/// </summary>
		public CellDesc this[int r, int c]
		{
			get
			{
				if (r < 0 || r >= m_Bounds.h)
				{
					return null;
				}

				if (c < 0 || c >= m_Bounds.w)
				{
					return null;
				}

				Coord cellId = new Coord(c, r);
				for (int i = 0; i < cells.Length; i++)
				{
					if (cells[i].id == cellId)
					{
						return cells[i];
					}
				}
				return null;
			}
		}

		public string description
		{
			get
			{
				return string.Format("{0} {1}x{2} {3} cells", name, m_Bounds.w, m_Bounds.h, cells.Length);
			}
		}

		public void Resolve()
		{
			Coord	min, max;
			CalculateMinMaxCoord(out min, out max);

			// Extents are inclusive: cells with x from 0 to 9 and y from 0 to 7 give 10 wide by 8
			// high.
			m_Bounds = new Bounds(max.x + 1 - min.x, max.y + 1 - min.y);

			// For id "BalticSeaClassic", prefixIndex is 9 and assetId becomes "BalticSea".
			var prefixIndex = id.IndexOf("Classic");
			if (prefixIndex > 0) assetId = id.Substring(0, prefixIndex);
		}

		/// <summary>
		/// With an empty cells array, min and max keep their starting extremes.
		/// </summary>
		private void CalculateMinMaxCoord(out Coord min, out Coord max)
		{
			min = new Coord(int.MaxValue, int.MaxValue);
			max = new Coord(int.MinValue, int.MinValue);

			for (int i = 0; i < cells.Length; ++i)
			{
				Coord	c = cells[i].id;
				min.x = Math.Min(min.x, c.x);
				min.y = Math.Min(min.y, c.y);

				max.x = Math.Max(max.x, c.x);
				max.y = Math.Max(max.y, c.y);
			}
		}

		/// <summary>
		/// Creates one Cell per CellDesc in the same order, each UNATTACKED at the descriptor's x
		/// and y, and keeps a reference to the arena descriptor.
		/// </summary>
		public static Grid CreateGridInstance(ArenaDesc arenaDesc)
		{
			Grid grid = new Grid();

			grid.cellList = new Cell[arenaDesc.cells.Length];
			grid.descriptor = arenaDesc;

			for (int i = 0; i < grid.cellList.Length; ++i)
			{
				CellDesc desc = arenaDesc.cells[i];
				grid.cellList[i] = new Cell(desc.id.x, desc.id.y, Cell.State.UNATTACKED);
			}
				return grid;
		}
	}

	[Serializable]
	public class CellDesc
	{
		[SerializeField] public Coord id;
	}



	public class FleetDesc
	{
		[SerializeField] public string id;
		[SerializeField] public string commanderId;
		[SerializeField] public ShipDesc[] ships = new ShipDesc[0];
		[SerializeField] public ShipDesc[] blueprints = new ShipDesc[0];

		/// <summary>
		/// Builds a new array on every access, ships first and then blueprints. Changing a ShipDesc
		/// through it reaches the original, but assigning an array slot does not. For example, 5
		/// ships and 2 blueprints give 7 entries, with the blueprints at indices 5 and 6.
		/// </summary>
		public ShipDesc[] allShips
		{
			get
			{
				ShipDesc[] allShipsAndBlueprints = new ShipDesc[ships.Length + blueprints.Length];

				Array.Copy(ships, 0, allShipsAndBlueprints, 0, ships.Length);
				Array.Copy(blueprints, 0, allShipsAndBlueprints, ships.Length, blueprints.Length);

				return allShipsAndBlueprints;
			}
		}

		/// <summary>
		/// Checks only the ships array, not blueprints, and stops at the first ship carrying the
		/// ability at least once.
		/// </summary>
		public bool HasAbility(string ability)
		{
			for (int shipIndex = 0; shipIndex < ships.Length; ++shipIndex)
			{
				if (ships[shipIndex].GetCountForAbility(ability) > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Goes through allShips, so blueprints are resolved along with ships.
		/// </summary>
		public void Resolve()
		{
			ShipDesc[] shipsAndBlueprints = allShips;

			for (int shipIndex = 0; shipIndex < shipsAndBlueprints.Length; ++shipIndex)
			{
				shipsAndBlueprints[shipIndex].Resolve();
			}
		}

		/// <summary>
		/// Each ship's fleetIndex is its position in the ships array.
		/// </summary>
		public static Ship[] CreateFleetInstance(GamePlayer player, FleetDesc fleetDesc)
		{
			Ship[] list = new Ship[fleetDesc.ships.Length];

			for (int i = 0; i < fleetDesc.ships.Length; ++i)
			{
				list[i] = ShipDesc.CreateShipInstance(player, i, fleetDesc.ships[i]);
			}
			return list;
		}

		/// <summary>
		/// AI fleets are built with a null player. At AIDiff 2 or higher, with a preferred ability
		/// other than NumStates, a quarter of draws produce a fleet skewed toward that ability;
		/// otherwise ships are built in order.
		/// </summary>
		public static Ship[] CreateAIFleetInstance(GameModifiers gameModifiers, FleetDesc fleetDesc)
		{
			Ship[] list = new Ship[fleetDesc.ships.Length];

			GamePlayer.EState state = gameModifiers.prefAbility;
			bool skewedFleet = (UnityEngine.Random.Range(0.0f, 1.0f) < 0.25f);

			//At hard difficutly, have 25% chance of generating a skewed fleet 
			if ((gameModifiers.AIDiff >= 2) && (state != GamePlayer.EState.NumStates) && skewedFleet)
			{
				list = GetSkewedFleet(state, 3, fleetDesc.ships.Length, fleetDesc.ships);
			}
			else
			{  
				//Single Player, use the regular fleets
				for (int i = 0; i < fleetDesc.ships.Length; ++i)
				{
					list[i] = ShipDesc.CreateShipInstance(null, i, fleetDesc.ships[i]);
				}
			}

			return list;
		}

		/// <summary>
		/// Builds fleetSize ships. First come up to num ships, in fleet order, whose first ability
		/// id matches the mapped code. The rest are random picks without replacement from ships
		/// with no abilities or a different first ability, and matching ships beyond num go into
		/// neither list. For example, five ships with two "SR" first and num 3 keep both SR ships,
		/// and the other three follow in random order.
		/// </summary>
		private static Ship[] GetSkewedFleet(GamePlayer.EState ability, int num, int fleetSize, ShipDesc[] allFleet)
		{
			string abilitySkewed = "NONE";
			// Sonar, Mine and Bomb map to ability ids; any other state leaves "NONE", which
			// matches only a ship whose first ability has that id.
			switch(ability)
			{
				case GamePlayer.EState.Sonar: abilitySkewed = "SR"; break;
				case GamePlayer.EState.Mine: abilitySkewed = "MN"; break;
				case GamePlayer.EState.Bomb: abilitySkewed = "BB"; break;
				default: break;
			}

			//first num ships are ones with the selected ability
			System.Collections.Generic.List<ShipDesc> selectedShips = new System.Collections.Generic.List<ShipDesc>();
			System.Collections.Generic.List<ShipDesc> remainingShips = new System.Collections.Generic.List<ShipDesc>();
			for (int j = 0; j < allFleet.Length; j++)
			{
				ShipDesc ship = allFleet[j];
				if (ship.abilities.Length > 0 && ship.abilities[0].id == abilitySkewed)
				{   
					if (selectedShips.Count < num)
					{
						selectedShips.Add(ship);
					}
				}
				else
				{
					remainingShips.Add(ship);
				}
			}

			//the rest of ships are randomly selected from the ships without the selected ability
			for (int j = selectedShips.Count; j < fleetSize; j++)
			{
				// The integer overload of Random.Range excludes its maximum, so index stays below
				// remainingShips.Count.
				int index = (int)UnityEngine.Random.Range(0, remainingShips.Count);
				selectedShips.Add(remainingShips[index]);
				remainingShips.RemoveAt(index);
			}

			//construct the ships
			System.Collections.Generic.List<Ship> fleet = new System.Collections.Generic.List<Ship>();
			foreach (ShipDesc desc in selectedShips)
			{
				// fleet.Count before each add gives fleet indices 0, 1, 2 and so on, in selection
				// order.
				fleet.Add(ShipDesc.CreateShipInstance(null, fleet.Count, desc));
			}

			return fleet.ToArray();
		}
	}

	[Serializable]
	public class ShipCompartmentDesc
	{
		[SerializeField] public Coord id;

		public void Resolve()
		{
		}

		public static ShipCompartment CreateShipCompartmentInstance(ShipCompartmentDesc compartmentDescriptor)
		{
			// The runtime compartment copies the descriptor's current id, so it has centred
			// coordinates only if ShipDesc.Resolve ran first.
			return new ShipCompartment { id = compartmentDescriptor.id, descriptor = compartmentDescriptor };
		}
	}

	[Serializable]
	public class AbilityDesc
	{
		[SerializeField] public string id;
		[SerializeField] public string name;
		[SerializeField] public int[] area;
		[SerializeField] public int cost = -1;
		[SerializeField] public int accuracy = -1;
		[SerializeField] public int dynamicCost = -1;

		/// <summary>
		/// dynamic selects dynamicCost instead of cost; the factories here call it without the
		/// flag, so they use cost.
		/// </summary>
		public static Ability CreateAbilityInstance(AbilityDesc desc, bool dynamic = false)
		{
			Ability ability = new Ability { descriptor = desc, cost = dynamic ? desc.dynamicCost : desc.cost };
			return ability;
		}
	}

	[Serializable]
	public class Blueprint
	{
		public enum RARITY {COMMON, UNCOMMON, RARE}

		[SerializeField] public string id;
		/// <summary>
		/// Raw rarity code from JSON; Resolve turns it into rarity, points and cost, which stay 0
		/// until then.
		/// </summary>
		[SerializeField] public string rarity_;

		[NonSerialized] public RARITY rarity = RARITY.COMMON;
		public int points { get; private set; }
		public int cost { get; private set; }

		public void Resolve()
		{
			// "C" gives COMMON with 5 points and cost 10, and "U" gives UNCOMMON with 10 and 20.
			// Any other value, including null or an unknown code, gives RARE with 20 and 40.
			if(rarity_ == "C")
			{
				rarity = RARITY.COMMON;
				points = 5;
				cost = 10;
			}
			else if(rarity_ == "U")
			{
				rarity = RARITY.UNCOMMON;
				points = 10;
				cost = 20;
			}
			else
			{
				rarity = RARITY.RARE;
				points = 20;
				cost = 40;
			}
		}
	}

	[Serializable]
	public class Blueprints
	{
		[SerializeField] public Blueprint[] list = new Blueprint[0];

		/// <summary>
		/// Throws for an index outside list, like the underlying array.
		/// </summary>
		public Blueprint this[int index] { get { return list[index]; } }	

		/// <summary>
		/// Linear search by id; returns the first match or null.
		/// </summary>
		public Blueprint this[string blueprintId]
		{
			get
			{
				for(int i = 0; i < list.Length; ++i)
				{
					if(list[i].id == blueprintId)
					{
						return list[i];
					}
				}

				return null;
			}
		}

		public void Resolve()
		{
			for(int i = 0; i < list.Length; ++i)
			{	
				list[i].Resolve();
			}
		}
	}

	[Serializable]
	public class ShipDesc
	{
		[SerializeField] public string id;
		[SerializeField] public ShipCompartmentDesc[] compartments;
		[SerializeField] public Blueprints blueprints;
		[SerializeField] public int slot = -1;
		[SerializeField] public AbilityDesc[] abilities = new AbilityDesc[0];

		/// <summary>
		/// Returns the first compartment at the given coordinate, or null; after Resolve,
		/// coordinates are relative to the ship's centre.
		/// </summary>
		public ShipCompartmentDesc this[Coord id]
		{
			get
			{
				for (int i = 0; i < compartments.Length; ++i)
				{
					if (compartments[i].id == id)
					{
						return compartments[i];
					}
				}
				return null;
			}
		}

		public ShipCompartmentDesc this[int i] { get { return compartments[i]; } }

		public int GetCountForAbility(AbilityDesc desc)
		{
			return GetCountForAbility(desc.id);
		}

		/// <summary>
		/// Counts duplicates, so a ship listing the same ability twice returns 2.
		/// </summary>
		public int GetCountForAbility(string id)
		{
			int count = 0;
			for (int i = 0; i < abilities.Length; ++i)
			{
				if (abilities[i].id == id)
					++count;
			}
			return count;
		}

		public void CalculateMinMaxCoord(out Coord min, out Coord max)
		{
			min = new Coord(int.MaxValue, int.MaxValue);
			max = new Coord(int.MinValue, int.MinValue);

			for (int i = 0; i < compartments.Length; ++i)
			{
				Coord c = compartments[i].id;
				min.x = Math.Min(min.x, c.x);
				min.y = Math.Min(min.y, c.y);

				max.x = Math.Max(max.x, c.x);
				max.y = Math.Max(max.y, c.y);
			}
		}

		public void Normalise()
		{
			Coord	min, max;
			CalculateMinMaxCoord(out min, out max);

			// The origin is the lower-middle cell of the bounding box. Compartments at x 0 to 3
			// and y 5 give origin (1, 5), moving them to x -1 to 2 at y 0. A second call finds
			// origin (0, 0) and changes nothing.
			Coord	origin = new Coord(min.x + (int)Math.Floor((max.x - min.x) / 2d), min.y + (int)Math.Floor((max.y - min.y) / 2d));

			if (origin.x != 0 || origin.y != 0)
			{
				for (int i = 0; i < compartments.Length; ++i)
				{
					compartments[i].id = compartments[i].id - origin;
				}
			}
		}

		/// <summary>
		/// Both steps can be repeated, so resolving an already resolved ship leaves it unchanged.
		/// </summary>
		public void Resolve()
		{
			Normalise();

			if (blueprints != null) blueprints.Resolve();
		}

		/// <summary>
		/// Used for player and AI fleets. It builds compartments and abilities from the descriptor
		/// using base costs, then finishes with the ship's own Normalise and Resolve(player);
		/// player is null for AI fleets.
		/// </summary>
		public static Ship CreateShipInstance(GamePlayer player, int fleetIndex, ShipDesc shipDescriptor)
		{
			Ship ship = new Ship();

			ship.descriptor = shipDescriptor;
			ship.fleetIndex = fleetIndex;

			ship.compartmentList = new ShipCompartment[shipDescriptor.compartments.Length];

			for (int i = 0; i < shipDescriptor.compartments.Length; ++i)
			{
				ShipCompartment compartment = ShipCompartmentDesc.CreateShipCompartmentInstance(shipDescriptor.compartments[i]);
				ship.compartmentList[i] = compartment;
			}

			ship.abilities = new Ability[shipDescriptor.abilities.Length];

			for (int i = 0; i < shipDescriptor.abilities.Length; ++i)
			{
				ship.abilities[i] = AbilityDesc.CreateAbilityInstance(shipDescriptor.abilities[i]);
			}

			ship.Normalise();
			ship.Resolve(player);

			return ship;
		}


		/// <summary>
		/// Unlike the player overload, each compartment is resolved against the ship as it is
		/// created, and ship.Resolve is not called.
		/// </summary>
		public static Ship CreateShipInstance(int fleetIndex, ShipDesc shipDescriptor)
		{
			Ship ship = new Ship();

			ship.descriptor = shipDescriptor;
			ship.fleetIndex = fleetIndex;

			ship.compartmentList = new ShipCompartment[shipDescriptor.compartments.Length];
			for (int i = 0; i < shipDescriptor.compartments.Length; ++i)
			{
				ShipCompartment compartment = ShipCompartmentDesc.CreateShipCompartmentInstance(shipDescriptor.compartments[i]);
				ship.compartmentList[i] = compartment;
				compartment.Resolve(ship);
			}

			ship.abilities = new Ability[shipDescriptor.abilities.Length];
			for (int i = 0; i < shipDescriptor.abilities.Length; ++i)
			{
				ship.abilities[i] = AbilityDesc.CreateAbilityInstance(shipDescriptor.abilities[i]);
			}

			ship.Normalise();
			return ship;
		}
	}
}
