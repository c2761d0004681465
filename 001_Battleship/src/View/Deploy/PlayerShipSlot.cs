/*
 * Shows one fleet ship in the deployment view as a scaled model of its compartments, a text label
 * listing its abilities, and a selected/docked state that turns it red. Init stores the owning
 * view, the ship and the index, then builds the model; building the model also applies the colours
 * and the label. When dynamic costs are on, each ability's displayed cost is reduced by how often
 * that ability appears on the undocked ships of all slots in the owning view.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.Data.Descriptor;
using System.Collections.Generic;

namespace Battleship.View.Deploy {
	public class PlayerShipSlot : MonoBehaviour {
		Data.Descriptor.ShipDesc m_Ship;
		int m_Index = -1;
		public Transform m_CompartmentPrefab;
		Transform m_Model;
		TextMesh m_Text;
		PlayerDeployView m_DeployView;
		/// <summary>
		/// True means the ship has been taken out of the dock; shipIsDocked is its inverse.
		/// </summary>
		bool m_Selected;
		bool m_DynamicCost;
		List<GameObject> m_Compartments = new List<GameObject> ();

		public int index {
			get {
				return m_Index;
			}
		}

		public Data.Descriptor.ShipDesc shipDesc {
			get {
				return m_Ship;
			}
		}

		public bool shipIsDocked {
			get {
				return !m_Selected;
			}
		}

		public void Init(PlayerDeployView deployView, ShipDesc ship, int i, bool dynamicCost) {
			m_DeployView = deployView;
			m_Ship = ship;
			m_Index = i;
			m_Text = GetComponentInChildren<TextMesh> ();

			CreateModel ();

			m_DynamicCost = dynamicCost;
		}

		/// <summary>
		/// Recolours and relabels only this slot; the cost labels of other slots need the owning
		/// view's UpdateLabels.
		/// </summary>
		public void SetDocked(bool docked) {
			m_Selected = !docked;

			UpdateColour ();
			UpdateLabel ();
		}

		void UpdateColour() {
			Color c = m_Selected ? Color.red : Color.gray;
			for (int i = 0; i < m_Compartments.Count; i++) {
				m_Compartments [i].GetComponent<MeshRenderer> ().material.color = c;
			}

			c = m_Selected ? Color.red : Color.white;
			m_Text.color = c;
		}

		public void UpdateLabel() {
			string text = string.Empty;
			for (int i = 0; i < m_Ship.abilities.Length; i++) {
				text += m_Ship.abilities [i].name + " ";

				if (m_DynamicCost) {
					text += " (" + GetAssumedCostForAbility (m_Ship.abilities[i]) + ")";
				}
			}

			m_Text.text = text;
		}

		/// <summary>
		/// Starts from the ability's plain cost, or from its dynamic cost when dynamic costs are
		/// on. It then subtracts the ability's count on every undocked ship in the view, this slot
		/// included. Example: a dynamic cost of 5 with two undocked ships that each hold the
		/// ability once gives 3.
		/// </summary>
		public int GetAssumedCostForAbility(AbilityDesc abilityDesc) {
			List<PlayerShipSlot> slots = m_DeployView.slots;

			int cost = abilityDesc.cost;
			if (m_DynamicCost) {
				cost = abilityDesc.dynamicCost;
			}

			for (int i = 0; i < slots.Count; i++) {
				var slot = slots [i];
				if (slot != null && !slot.shipIsDocked) {
					cost -= slot.shipDesc.GetCountForAbility (abilityDesc);
				}
			}
			return cost;	
		}

		void CreateModel() {
			ClearModel ();

			// The model holder is created once and reused on later rebuilds; only its compartment
			// children are replaced.
			if (m_Model == null) {
				m_Model = new GameObject ("model").transform;
				m_Model.parent = transform;
				m_Model.localPosition = new Vector3 ();
				m_Model.localScale = new Vector3 (0.33f, 0.33f, 1);
				m_Model.localRotation = new Quaternion ();
			}

			ShipCompartmentDesc compartment;
			// Finds the largest compartment x and y and halves them, truncating, to get a centre.
			// Each compartment is placed relative to that centre, with y flipped so that larger
			// ids go downward. Example: x ids 0..4 give a centre of 2, so x 0 sits at -2 and x 4
			// at +2.
			Coord m_GridLimits = new Coord (0, 0);
			for (int i = 0; i < m_Ship.compartments.Length; i++) {
				compartment = m_Ship.compartments [i];

				if (compartment.id.x > m_GridLimits.x) {
					m_GridLimits.x = compartment.id.x;
				}

				if (compartment.id.y > m_GridLimits.y) {
					m_GridLimits.y = compartment.id.y;
				}
			}
			Coord m = new Coord ((int)(m_GridLimits.x / 2.0f), (int)(m_GridLimits.y / 2.0f));
			for (int i = 0; i < m_Ship.compartments.Length; i++) {
				compartment = m_Ship.compartments [i];
				Transform t = GameObject.Instantiate (m_CompartmentPrefab, m_Model);
				t.localPosition = new Vector3 (compartment.id.x - m.x, -compartment.id.y + m.y);
				t.localScale = new Vector3 (1, 1, t.localScale.z);
				t.GetComponent<MeshRenderer> ().material.color = Color.gray;

				m_Compartments.Add (t.gameObject);
			}

			// Colour is applied after all compartments exist, so a rebuilt model keeps the current
			// selected state.
			UpdateColour ();
			UpdateLabel ();
		}

		void ClearModel() {
			for (int i = 0; i < m_Compartments.Count; i++) {
				Destroy (m_Compartments [i]);
			}
			m_Compartments.Clear ();
		}
	}
}
