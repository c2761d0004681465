/*
 * Mirrors the opponent's fleet as a stack of ship views. Init builds one ship view per fleet
 * entry. When the opponent's FleetDirty flag is set, Refresh destroys and rebuilds all the ship
 * views and clears the flag, then refreshes each view. IsReady stays false while the flag is set
 * or while any ship view shows out-of-date colours.
 */
using UnityEngine;
using Battleship.Data;

namespace Battleship.View {
	/// <summary>
	/// Opponent view.
	/// 
	/// A construct to display known opponent state to the player.
	/// </summary>
	public class OpponentView : MonoBehaviour, IView
	{
		[SerializeField]
		GameObject m_OpponentShipViewPrefab;

		OpponentShipView[] m_ShipViews;
		Data.GamePlayer m_Opponent;

		/// <summary>
		/// Init the specified opponent.
		/// </summary>
		/// <param name="opponent">Opponent.</param>
		public void Init(Battleship.Data.GamePlayer opponent)
		{
			m_Opponent = opponent;

			// The view array matches the fleet's length at this moment; a later change in fleet
			// size is picked up only through FleetDirty.
			m_ShipViews = new OpponentShipView[opponent.fleet.Length];
			for (int i = 0; i < opponent.fleet.Length; i++)
			{
				GameObject go = GameObject.Instantiate(m_OpponentShipViewPrefab);
				go.transform.parent = this.transform;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;

				m_ShipViews[i] = go.GetComponent<OpponentShipView>();
				m_ShipViews[i].Init(i, opponent.fleet[i]);
			}
		}

		public bool IsReady()
		{
			// A pending fleet change means the ship views may not match the fleet, so readiness
			// waits for Refresh.
			if (m_Opponent.FleetDirty)
			{
				return false;
			}

			for (int i = 0; i < m_ShipViews.Length; i++)
			{
				if (!m_ShipViews[i].IsReady())
				{
					return false;
				}
			}
			
			return true;
		}

		public void Refresh(bool instant)
		{
			// The rebuild mirrors Init, so each ship's index, and with it its vertical position,
			// follows the current fleet order.
			if (m_Opponent.FleetDirty)
			{
				for (int i = 0; i < m_ShipViews.Length; i++)
				{
					m_ShipViews[i].Destroy();
				}

				m_ShipViews = new OpponentShipView[m_Opponent.fleet.Length];
				for (int i = 0; i < m_Opponent.fleet.Length; i++)
				{
					GameObject go = GameObject.Instantiate(m_OpponentShipViewPrefab);
					go.transform.parent = this.transform;
					go.transform.localRotation = Quaternion.identity;
					go.transform.localPosition = Vector3.zero;

					m_ShipViews[i] = go.GetComponent<OpponentShipView>();
					m_ShipViews[i].Init(i, m_Opponent.fleet[i]);
				}

				// Clearing the flag here means the rebuild happens once each time the flag is set.
				m_Opponent.FleetDirty = false;
			}

			for (int i = 0; i < m_ShipViews.Length; i++)
			{
				m_ShipViews[i].Refresh(instant);
			}			
		}

		public void Destroy()
		{
			for (int i = 0; i < m_ShipViews.Length; i++)
			{
				m_ShipViews[i].Destroy();
			}

			GameObject.Destroy(gameObject);
		}
	}
}
