/*
 * Previews a surgical strike as a one-cell movable selection with rotator and highlights hidden
 * and arrows left on. Init builds the selection, and location changes re-lay it out with no
 * rotation. Contains hit-tests through the selection; Deactivate unregisters, destroys the
 * selection and then this object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;
using Battleship.View.Grid;

namespace Battleship.View
{
    public class UIGridPreviewSurgicalStrikeAttachment : MonoBehaviour, IGridCellAttachment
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

        public void Init(UIGridView gridView, GridAttachmentType type, Coord location)
        {
            m_GridView = gridView;
            m_Location = location;
            m_AttachmentType = type;

            // A one-element shape so the selection covers only the location's cell.
            SetCoordinates(new Coord[] { new Coord() });
        }

        public void Deactivate()
        {
            (m_GridView as UIGridView).UnregisterAttachment(this);
            _ClearOutline();

            Destroy(this.gameObject);
        }

        private void _ClearOutline()
        {
            if (m_Selection != null)
            {
                m_Selection.Destroy();
                m_Selection = null;
            }
        }

        public bool Contains(Vector2 worldPosition)
        {
            // No selection means no hit.
            if (m_Selection == null) { return false; }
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

        public void Activate()
        {
            UpdateLayout();
        }

        public void UpdateLayout()
        {
            if (m_Selection != null)
            {
                m_Selection.UpdateLayout(m_GridView, m_Location, Coord.Rotation.R0);
            }
        }
    }
}
