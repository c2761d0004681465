/*
 * Drives one square of a ship's UI model. Init ties it to its owning ship view and to its
 * compartment index, caches its Collider and Image, and makes the Image and any child text label
 * ignore raycasts, hiding the label as well. The colour is either taken from the ship view's grid
 * style for a given cell or set directly. The last colour applied is cached so that IsUpdated can
 * tell whether the style would now give a different one.
 */
using UnityEngine.UI;
using TMPro;
using Battleship.Data;
using UnityEngine;

namespace Battleship.View
{
    public class UIPlayerShipCompartmentView : MonoBehaviour, IView
    {
        private UIPlayerShipView m_ShipView;
        public UIPlayerShipView shipView { get { return m_ShipView; } }

        private int m_CompartmentIndex;
        public int compartmentIndex { get { return m_CompartmentIndex; } }

        Collider m_Collider;
        Color m_Colour;

        Image m_Image;

        [SerializeField]
        GameObject m_DeploySplashObj;

        #region IView
        /// <summary>
        /// The compartment index is the position in the descriptor's compartment list, which the
        /// ship view uses to place this square.
        /// </summary>
        public void Init(UIPlayerShipView shipView, int compartmentIndex)
        {
            m_ShipView = shipView;
            m_CompartmentIndex = compartmentIndex;

            m_Collider = this.gameObject.GetComponent<Collider>();
            m_Image = this.gameObject.GetComponent<Image>();
            m_Image.raycastTarget = false;

            TextMeshProUGUI coordLabel = base.GetComponentInChildren<TextMeshProUGUI>();
            if (coordLabel != null)
            {
                coordLabel.gameObject.SetActive(false);
                coordLabel.raycastTarget = false;
            }
        }

        public void EnableInput(bool enable)
        {
        }

        public void Refresh(bool instant)
        {

        }

        /// <summary>
        /// Compares against the cached colour rather than the Image, so a colour set through
        /// SetColour also counts.
        /// </summary>
        public bool IsUpdated(Cell cell)
        {
            return m_Colour == m_ShipView.style.GetShipCompartmentColour(this, cell);
        }

        public void UpdateColour(Cell cell)
        {
            m_Colour = m_ShipView.style.GetShipCompartmentColour(this, cell);
            m_Image.color = m_Colour;
        }

        public void SetColour(Color c)
        {
            m_Colour = c;
            m_Image.color = c;
        }

        public bool IsReady()
        {
            return true;
        }

        public void Destroy()
        {

        }

        #endregion

        /// <summary>
        /// Deactivating first makes the following activation take effect even when the splash
        /// object is already active. Without it, calling SetActive(true) on an active object does
        /// nothing.
        /// </summary>
        internal void TriggerSplash()
        {
            m_DeploySplashObj.SetActive(false);
            m_DeploySplashObj.SetActive(true);
        }
    }
}
