using UnityEngine;

using Battleship.Data;

namespace Battleship.View
{
    /// <summary>
    /// This MonoBehavior represents components visiable to the players about an opponent's ship.
    /// </summary>
    public class UIOpponentShipView : MonoBehaviour, IView
    {
        /// <summary>
        /// The prefab used to generate the Child views. A Child view knows how to adopt a Ship Cell's data.
        /// </summary>
        [SerializeField]
        private GameObject m_CellViewPrefab = null;

        /// <summary>
        /// An array of Child views. A Child view knows how to adopt a Ship Cell's data.
        /// </summary>
        private UIOpponentShipCellView[] m_CellViews;

        /// <summary>
        /// The y-axis spacing between ships in the view.
        /// </summary>
        private float m_ShipSpacingY = 5.5f;

        /// <summary>
        /// Init the specified UI Grid ship.
        /// </summary>
        /// <param name="index">Ship Index.</param>
        /// <param name="ship">Ship Model's data. -- See: Model in Battleship.Data.Ship ---</param>
        public void Init(int index, Ship ship)
        {
            m_CellViews = new UIOpponentShipCellView[ship.compartmentList.Length];

            // Ships are stacked downward 5.5 units apart, so index 2 sits at y = -11.
            transform.localPosition = new Vector3(0, index * m_ShipSpacingY * -1);
            transform.localScale = new Vector3(1, 1, 1);
            
            for (int i = 0; i < ship.compartmentList.Length; ++i)
            {
                GameObject cell = Instantiate(m_CellViewPrefab);
                // Setting parent directly keeps the world position, so the local position and
                // rotation are reset right after to place the cell relative to the ship before
                // Init offsets it.
                cell.transform.parent = transform;
                cell.transform.localPosition = Vector3.zero;
                cell.transform.localRotation = Quaternion.identity;
                
                m_CellViews[i] = cell.GetComponent<UIOpponentShipCellView>();
                m_CellViews[i].Init(ship.compartmentList[i]);
            }
        }

        /// <summary>
        /// Determines whether this instance is ready.
        /// </summary>
        /// <returns><c>true</c> if this instance is ready; otherwise, <c>false</c>.</returns>
        public bool IsReady()
        {
            // This throws if Init has not run yet, because m_CellViews is still null.
            for (int i = 0; i < m_CellViews.Length; ++i)
            {
                if (!m_CellViews[i].IsReady())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Destroy this instance.
        /// </summary>
        public void Destroy()
        {
            // Each cell is destroyed before this object, and the same applies before Init: a null
            // m_CellViews makes this throw.
            for (int i = 0; i < m_CellViews.Length; ++i)
            {
                m_CellViews[i].Destroy();
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Public refresh function.
        /// </summary>
        /// <param name="instant">If set to <c>true</c> instant.</param>
        public void Refresh(bool instant)
        {
            for (int i = 0; i < m_CellViews.Length; ++i)
            {
                m_CellViews[i].Refresh(instant);
            }
        }
    }
}
