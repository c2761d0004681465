using UnityEngine;
using UnityEngine.UI;

using Battleship.Data;
using Battleship.Data.Logic;
using Battleship.Style;

namespace Battleship.View
{
    /// <summary>
    /// This MonoBehavior represents components visiable to the players about the cell data of an opponent's ship. 
    /// </summary>
	public class UIOpponentShipCellView : MonoBehaviour, IView
    {
        /// <summary>
        /// The view component will adopt to this particular compartment data.
        /// </summary>
        ShipCompartment m_Compartment = null;

        /// <summary>
        /// Block appearance.
        /// </summary>
        [SerializeField]
        GridStyle m_GridStyle = null;

        Image m_Image = null;
        Color m_Color = Color.white;

        float m_CellSize = 0.95f;
        float m_CellSpacing = 0.05f;

        public bool IsReady()
        {
            // The cell is ready only once the colour last applied matches the colour its state now
            // calls for, so a state change makes it not ready until the next Refresh.
            return (m_Color == (Color)GetColorForCompartment());
        }
        
        /// <summary>
        /// Gets the color take on by the ships' cell.
        /// </summary>
        /// <returns>The color for the cell.</returns>
        Color32 GetColorForCompartment()
        {
            // A destroyed ship takes precedence over radar detection, and an undetected
            // compartment stays white.
            if (GridLogic.IsShipDestroyed(m_Compartment.ship))
            {
                return m_GridStyle.m_HitColour;
            }

            if (m_Compartment.state == ShipCompartment.State.RADAR)
            {
                return m_GridStyle.m_RadarColour;
            }

            return Color.white;
        }

        /// <summary>
        /// Public refresh function.
        /// </summary>
        /// <param name="instant">If set to <c>true</c> instant.</param>
        public void Refresh(bool instant)
        {
            m_Color = GetColorForCompartment();
            m_Image.color = m_Color;
        }

        /// <summary>
        /// Init the specified UI Grid Ship Compartment data.
        /// </summary>
        /// <param name="compartment">The data.</param>
        public void Init(ShipCompartment compartment)
        {
            m_Compartment = compartment;

            Vector3 position = transform.localPosition;
            // The pitch is the cell size plus spacing, 0.95 + 0.05 = 1.0, so compartment id (3,2)
            // lands at (3,-2); y is negated so rows run downward.
            position.x = (m_CellSize + m_CellSpacing) * compartment.id.x;
            position.y = -(m_CellSize + m_CellSpacing) * compartment.id.y;
            transform.localPosition = position;
            // The depth scale is flattened to 0.1 while x and y keep full scale.
            transform.localScale = new Vector3(1.0f, 1.0f, 0.1f);
            m_Image = GetComponent<Image>();
            
            Refresh(true);
        }

        /// <summary>
        /// Destroy this instance.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }
        
        void Start()
        {
          
        }
	
        void Update()
        {
        }
    }
}
