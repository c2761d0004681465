/*
 * Shows one opponent ship as a set of compartment cells. Init positions the ship by its index and
 * creates one cell view from the prefab for each compartment. IsReady, Refresh and Destroy are
 * each forwarded to all the cells, and Destroy then also removes this object.
 */
using UnityEngine;
using Battleship.Data;

namespace Battleship.View {
	public class OpponentShipView : MonoBehaviour, IView {
		[SerializeField]
		GameObject m_CellViewPrefab;
        OpponentShipCellView[] m_CellViews;

		float m_ShipSpacingY = 5.5f;

		/// <summary>
		/// Init the specified index and ship.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="ship">Ship.</param>
		public void Init(int index, Ship ship)
		{
			m_CellViews = new OpponentShipCellView[ship.compartmentList.Length];

            // Ships stack downward 5.5 units apart; for example, index 2 sits at y -11.
            transform.localPosition = new Vector3(0, index * m_ShipSpacingY * -1);
            transform.localScale = new Vector3(1, 1, 1);
            for (int i = 0; i < ship.compartmentList.Length; i++)
            {
                GameObject go = GameObject.Instantiate(m_CellViewPrefab);
                // Each cell is parented first and then moved to the ship's origin, so the offset
                // the cell sets in its own Init is relative to this ship.
                go.transform.parent = this.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;

                m_CellViews [i] = go.GetComponent<OpponentShipCellView> ();
				m_CellViews [i].Init (ship.compartmentList[i]);
            }
		}

		/// <summary>
		/// Ready only when every cell's colour matches its compartment's current state.
		/// </summary>
		public bool IsReady()
		{
			for (int i = 0; i < m_CellViews.Length; i++)
			{
				if (!m_CellViews[i].IsReady())
				{
					return false;
				}
			}

			return true;
		}

		public void Destroy()
		{
			for (int i = 0; i < m_CellViews.Length; i++)
			{
				m_CellViews[i].Destroy();
			}
			
			GameObject.Destroy(gameObject);
		}

		public void Refresh(bool instant)
		{
			for (int i = 0; i < m_CellViews.Length; i++)
			{
				m_CellViews[i].Refresh(instant);
			}
		}
	}
}
