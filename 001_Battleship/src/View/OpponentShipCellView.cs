/*
 * Colours one known compartment of an opponent ship. It uses the hit colour once the whole ship is
 * destroyed, the radar colour if the compartment was revealed by radar, and white otherwise.
 * Refresh stores the colour it applied, and IsReady compares that stored colour with a fresh
 * computation. So IsReady turns false as soon as the compartment's state changes and becomes true
 * again after the next Refresh.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.Style;
using Battleship.Data.Logic;

namespace Battleship.View {
	public class OpponentShipCellView : MonoBehaviour, IView {
		private ShipCompartment m_Compartment;
		Color m_Color = Color.white;

		[SerializeField]
		private GridStyle m_GridStyle;

		float m_CellSize = 0.95f;
		float m_CellSpacing = 0.05f;

		public bool IsReady()
		{
			return m_Color == (Color)GetColorForCompartment ();
		}

		Color32 GetColorForCompartment() {
			Color32 c = Color.white;
			// A destroyed ship takes priority over the radar state.
			if (GridLogic.IsShipDestroyed (m_Compartment.ship)) {
				c = m_GridStyle.m_HitColour;
			}
			else
			{
				if (m_Compartment.state == ShipCompartment.State.RADAR) {
					c = m_GridStyle.m_RadarColour;
				}
			}
			return c;
		}

		public void Refresh(bool instant)
		{	
			m_Color = (Color)GetColorForCompartment ();
			GetComponent<MeshRenderer>().material.color = m_Color;
		}

		public void Init(ShipCompartment compartment) {
			m_Compartment = compartment;

			// Cells step by size plus spacing (1 unit), along x and downward along y, by
			// compartment id, relative to the parent ship view.
			Vector3 v = transform.localPosition;
			v.x = (m_CellSize + m_CellSpacing) * compartment.id.x;
			v.y = -(m_CellSize + m_CellSpacing) * compartment.id.y;

			transform.localPosition = v;

			transform.localScale = new Vector3 (1, 1, 0.1f);

			// Applies the colour immediately, so a new cell is ready right after Init.
			Refresh (true);
		}

		public void Destroy()
		{
			GameObject.Destroy(gameObject);
		}

		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}
	}
}
