/*
 * Previews a single-shot target as a translucent icon on one cell plus a one-cell movable
 * selection with rotator and highlights hidden and arrows left on. Init creates the icon and the
 * selection; UpdateLayout centres the icon on the location's cell and lays the selection out there
 * with no rotation. Contains hit-tests through the selection, and Deactivate unregisters, destroys
 * the selection and then this object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;
using Battleship.View.Grid;

namespace Battleship.View
{    
    public class UIGridPreviewSingleShotAttachment : MonoBehaviour, IGridCellAttachment
    {
        public Coord location { get { return m_Location; } }
        public IGridView gridView { get { return m_GridView; } }
        public GridAttachmentType attachmentType { get { return m_AttachmentType; } }
        /// <summary>
        /// Always reports visible; SetVisible does nothing.
        /// </summary>
        public bool isVisible { get { return true; } }

        protected UIGridView m_GridView;
        protected Coord m_Location;
        protected GridAttachmentType m_AttachmentType;
        private UIGridPreviewMovableSelection m_Selection;
        private Image m_Icon;

        /// <summary>
        /// Must run first: it creates m_Icon and m_Selection, which UpdateLayout and SetValid use.
        /// </summary>
        public void Init(UIGridView gridView, GridAttachmentType type, Coord location)
        {
            m_GridView = gridView;
            m_Location = location;
            m_AttachmentType = type;

            m_Icon = UIGridPreviewMovableSelection.CreateEmptyImage(transform as RectTransform, Image.Type.Simple, "SingleShotIcon");
            m_Icon.sprite = Resources.Load<Sprite>("Textures/GridAttachments/SingleShot");
            m_Icon.color = new Color32(255, 255, 255, 100);

            // A one-element shape so the selection covers exactly the location's cell.
            SetCoordinates(new Coord[] { new Coord() });
        }

        public void Deactivate()
        {
            (m_GridView as UIGridView).UnregisterAttachment(this);
            _ClearOutline();

            Destroy(gameObject);
        }

        private void _ClearOutline()
        {
            if(m_Selection != null)
            {
                m_Selection.Destroy();
                m_Selection = null;
            }
        }

        public bool Contains(Vector2 worldPosition)
        {
            // No selection means no hit.
            if(m_Selection == null) { return false; }
            return m_Selection.Contains(worldPosition) >= 0;
        }

        public void SetLocation(Coord location)
        {
            m_Location = location;
            UpdateLayout();
        }

        /// <summary>
        /// Any earlier selection is destroyed before the new one is built.
        /// </summary>
        public void SetCoordinates(Coord[] coordinates)
        {
            _ClearOutline();
            m_Selection = new UIGridPreviewMovableSelection(transform as RectTransform, coordinates, m_GridView);
            m_Selection.EnableRotator(false);
            m_Selection.EnableHighlight(false);
            UpdateLayout();
        }

        public void SetVisible(bool visible)
        {

        }

        /// <summary>
        /// Needs a selection, which Init always creates.
        /// </summary>
        public void SetValid(bool valid)
        {
            m_Selection.SetValid(valid);
        }

        public void Activate()
        {
            UpdateLayout();
        }

        public void UpdateLayout()
        {
            // The icon is one cell square; the grid position is converted through world space into
            // the icon parent's space.
            m_Icon.rectTransform.sizeDelta = new Vector2(m_GridView.cellSize, m_GridView.cellSize);
            // Set the world position using the canvas as reference
            Vector2 worldPos = m_GridView.GetWorldPositionForCoordinate(m_Location);

            // Set the local position using the panel a reference
            Vector2 localPos = m_Icon.rectTransform.parent.InverseTransformPoint(worldPos);

            Vector2 size = m_Icon.rectTransform.sizeDelta / 2f;
            size.y = -size.y;

            // Update layout. Center of the cell
            m_Icon.rectTransform.localPosition = localPos;

            // The selection ignores rotation for a single shot.
            if (m_Selection != null) { m_Selection.UpdateLayout(m_GridView, m_Location, Coord.Rotation.R0); }
        }
    }
}
