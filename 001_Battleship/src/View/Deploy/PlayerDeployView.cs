/*
 * Lays out one selectable slot per ship of a player's fleet for the deployment screen. Create
 * builds a bare holder object and attaches this component with the slot prefab. Init then stores
 * the player and rebuilds the slots from the fleet descriptor loaded by the player's fleet id,
 * after sorting the ships into a fixed order. Each slot keeps a reference back to this view and
 * reads its slot list when working out ability costs. A slot's first label is built before that
 * slot is added to the list, so the costs it shows only count slots created earlier.
 */
using UnityEngine;
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Descriptor;
using Data = Battleship.Data;

namespace Battleship.View.Deploy {
	public class PlayerDeployView : MonoBehaviour {
		public Transform m_ShipSlotPrefab;
		Data.GamePlayer m_Player;
		List<PlayerShipSlot> m_Slots = new List<PlayerShipSlot> ();
		/// <summary>
		/// Sorted copy of the fleet's ships; slot i is built from m_Ships[i], so a slot's index
		/// equals its sorted position.
		/// </summary>
		Data.Descriptor.ShipDesc[] m_Ships = new Data.Descriptor.ShipDesc[0];

		public List<PlayerShipSlot> slots {
			get { 
				return m_Slots;
			}
		}

		public PlayerShipSlot this[int i] {
			get { 
				return m_Slots [i];
			}
		}

		public void Init(Data.GamePlayer player, bool dynamicCosts) {
			m_Player = player;

			CreateSlots(dynamicCosts);
		}

		PlayerShipSlot CreateSlot(int i, Data.Descriptor.ShipDesc ship, bool dynamicCosts) {
			GameObject go = Instantiate (m_ShipSlotPrefab, transform).gameObject;

			PlayerShipSlot slot = go.GetComponent<PlayerShipSlot> ();
			slot.Init (this, ship, i, dynamicCosts);

			// Three slots per row: j is the row and k the column. From index 9 on, slots are
			// clamped to row 2, and any that fall in column 0 move to column 3. Row 2 is also
			// shifted one unit left, so i = 6 lands at (-1, -6) and i = 9 at (5.3, -6).
			int j = i / 3;
			int k = i % 3;

			if (j > 2) {
				j = 2;
				if (k == 0) {
					k = 3;
				}
			}

			Vector3 offset = new Vector3 (j == 2 ? -1 : 0, 0);
			slot.transform.localPosition = offset + new Vector3 (k * 2.1f, j * -3);

			return slot;
		}

		/// <summary>
		/// Each slot's label depends on the docked state of the other slots, so all labels are
		/// rebuilt together; null entries are skipped.
		/// </summary>
		public void UpdateLabels() {
			for (int i = 0; i < m_Slots.Count; i++) {
				if (m_Slots [i] != null) {
					m_Slots [i].UpdateLabel ();
				}
			}
		}

		/// <summary>
		/// Orders ships by where their first ability's id appears in AbilityOrder. Ships with no
		/// abilities, or with a first ability that is not listed, go last. Ties are broken by the
		/// ship's slot value.
		/// </summary>
		class ShipComparer : IComparer<Data.Descriptor.ShipDesc> {
			static string[] AbilityOrder = new string[]{ "MN", "SR", "BB" };

			/// <summary>
			/// Only abilities[0] is looked at, and AbilityOrder.Length serves as the shared rank
			/// for "after every listed id".
			/// </summary>
			int index(Data.Descriptor.ShipDesc x) {
				Data.Descriptor.AbilityDesc[] abilities = x.abilities;
				if (abilities.Length == 0) {
					return AbilityOrder.Length;
				}

				for (int i = 0; i < AbilityOrder.Length; i++) {
					if (AbilityOrder [i] == abilities [0].id) {
						return i;
					}
				}
					
				return AbilityOrder.Length;
			}

			public int Compare(Data.Descriptor.ShipDesc x, Data.Descriptor.ShipDesc y) {
				int ix = index (x);
				int iy = index (y);

				if (ix != iy) {
					return ix - iy;
				}

				return x.slot - y.slot;
			}
		}

		/// <summary>
		/// Copies into m_Ships before sorting, so the descriptor's own allShips array keeps its
		/// order; Resize lets the field take any fleet size, including zero.
		/// </summary>
		void SortFleet(Data.Descriptor.FleetDesc fleet) {
			Data.Descriptor.ShipDesc[] ships = fleet.allShips;

			System.Array.Resize (ref m_Ships, ships.Length);
			System.Array.Copy (ships, m_Ships, ships.Length);
			System.Array.Sort (m_Ships, new ShipComparer ());
		}

		void CreateSlots(bool dynamicCosts) {
			// Old slots are destroyed first so that a repeated Init does not stack duplicate slot
			// objects.
			ClearSlots ();

			Data.Descriptor.FleetDesc fleet = DataStore.LoadFleetDesc (m_Player.fleetDescId);
			SortFleet (fleet);

			for (int i = 0; i < m_Ships.Length; i++) {
				m_Slots.Add (CreateSlot (i, m_Ships [i], dynamicCosts));
			}
		}

		void ClearSlots() {
			for (int i = 0; i < m_Slots.Count; i++) {
				Destroy (m_Slots [i].gameObject);
			}
			m_Slots.Clear ();
		}

		public static PlayerDeployView Create(Transform parent, Transform shipSlotPrefab) {
			GameObject go = new GameObject ("PlayerDeployView");
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3 (-8, 8);
			go.transform.localRotation = new Quaternion ();
			go.transform.localScale = new Vector3 (1, 1, 1);

			var deployView = go.AddComponent<PlayerDeployView> ();
			deployView.m_ShipSlotPrefab = shipSlotPrefab;

			return deployView;
		}
	}
}
