/*
 * Stands for one compartment inside a player's ship view. It knows its owning ship view and its
 * compartment index, can switch its collider on or off for input, and caches the colour it last
 * applied. The owning ship view's style picks that colour from this compartment and a grid cell.
 * IsUpdated reports whether the cached colour still matches the style's pick.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.View.Grid;

using Battleship.Style;

namespace Battleship.View {
	public class PlayerShipCompartmentView : MonoBehaviour, IView {
		UIPlayerShipView m_ShipView;
		public UIPlayerShipView shipView {
			get {
				return m_ShipView;
			}
		}

		int m_CompartmentIndex;
		public int compartmentIndex {
			get {
				return m_CompartmentIndex;
			}
		}
		Collider m_Collider;
		public void Init(UIPlayerShipView shipView, int compartmentIndex) {
			m_ShipView = shipView;
			m_CompartmentIndex = compartmentIndex;

			m_Collider = gameObject.GetComponent<Collider> ();
		}

		public void EnableInput(bool enable) {
			// With the collider disabled, physics raycasts no longer hit this compartment.
			m_Collider.enabled = enable;
		}


		public void Refresh (bool instant)
		{
			
		}

		Color m_Colour;
		public bool IsUpdated(Cell cell) {
			return m_Colour == (Color)m_ShipView.style.GetShipCompartmentColour (this, cell);
		}

		public void UpdateColour(Cell cell)
		{
			m_Colour = (Color)m_ShipView.style.GetShipCompartmentColour (this, cell);

			GetComponent<MeshRenderer> ().material.color = m_Colour;
		}

		/// <summary>
		/// Sets a colour directly without asking the style, so a later IsUpdated may return false.
		/// </summary>
		public void SetColour(Color c) {
			m_Colour = c;
			GetComponent<MeshRenderer> ().material.color = c;
		}

		/// <summary>
		/// Always ready; whether the colour is in sync is reported separately by IsUpdated.
		/// </summary>
		public bool IsReady()
		{
			return true;
		}

		public void Destroy()
		{			
		}
	}
}
