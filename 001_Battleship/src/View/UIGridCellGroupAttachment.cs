/*
 * Shows a shape made of several cells as one attachment. The grid coordinates come from relative
 * offsets plus a location and a rotation, and one generic cell marker is created per offset.
 * m_Cells stays index-aligned with m_Coordinates. UpdateLayout moves child i to the location plus
 * the rotated offset i, and Contains reports the index of the offset hit. Any coordinate change
 * rebuilds the children through ClearCells.
 */
using UnityEngine;
using Battleship.View.Grid;
using Battleship.Data;
using System.Collections.Generic;

namespace Battleship.View
{
    public class UIGridCellGroupAttachment : MonoBehaviour, IGridCellGroupAttachment
    {
        protected Coord[] m_Coordinates;
        protected Coord m_Location;
        protected Coord.Rotation m_Rotation;
        /// <summary>
        /// One child per entry of m_Coordinates, in the same order; UpdateLayout indexes both with
        /// the same i.
        /// </summary>
        protected List<UIGridCellAttachment> m_Cells = new List<UIGridCellAttachment>();
        protected UIGridView m_GridView;
        protected GridAttachmentType m_AttachmentType;

        public Coord[] coordinates
        {
            get
            {
                return m_Coordinates;
            }
        }

        public Coord location
        {
            get
            {
                return m_Location;
            }
        }

        public Coord.Rotation rotation
        {
            get
            {
                return m_Rotation;
            }
        }

        public bool isVisible
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        public IGridView gridView {
            get
            {
                return m_GridView;
            }
        }

        public GridAttachmentType attachmentType
        {
            get
            {
                return m_AttachmentType;
            }
        }

        public virtual void Init(UIGridView gridView, GridAttachmentType attachmentType, Coord[] relativeCoordinates, Coord location, Coord.Rotation rotation)
        {
            // Clearing first removes children left by an earlier Init. m_GridView is assigned
            // before SetCoordinates because building children reads the view's prefab and layers.
            ClearCells();

            m_GridView = gridView;
            m_AttachmentType = attachmentType;
            m_Coordinates = relativeCoordinates;
            m_Location = location;
            m_Rotation = rotation;

            SetCoordinates(m_Coordinates);
        }

        public virtual void SetLocation(Coord location)
        {
            m_Location = location;
            UpdateLayout();
        }

        public virtual void SetRotation(Coord.Rotation rotation)
        {
            m_Rotation = rotation;
            UpdateLayout();
        }

        public void SetValid(bool valid)
        {
            // No op
        }

        public virtual void SetCoordinates(Coord[] coordinates)
        {
            m_Coordinates = coordinates;
            ClearCells();

            for (int i = 0; i < m_Coordinates.Length; i++)
            {
                // Children are parented to the ship layer, not to this object, so SetVisible on
                // the group toggles them directly. They are also never registered with the view.
                Transform shipAttachmentObj = Object.Instantiate<Transform>(m_GridView.m_GenericGridCellAttachmentPrefab, m_GridView.m_ShipLayer);
                UIGridCellAttachment shipAttachment = shipAttachmentObj.gameObject.GetComponent<UIGridCellAttachment>();

                // The cyan tint has alpha 128 of 255, about 50% opacity.
                shipAttachment.Init(m_GridView, GridAttachmentType.CUSTOM_TYPE, m_Coordinates[i], new Color32(0, 255, 255, 128));
                shipAttachment.Activate();
                m_Cells.Add(shipAttachment);
            }

            // Init gives each child its raw offset; this call moves them to the location plus the
            // rotated offsets.
            UpdateLayout();
        }

        public virtual int Contains(Vector2 worldPosition)
        {
            for (int i = 0; i < m_Coordinates.Length; ++i)
            {
                // Tests the grid's own cell views, not the child markers. Offsets that fall off
                // the grid give a null cell and are skipped, the first matching index wins, and -1
                // means no cell matched.
                Coord coord = m_Location + m_Coordinates[i] * m_Rotation;
                ICellView cell = m_GridView.GetCellByCoordinate(coord);

                if (cell != null)
                {
                    if (cell.Contains(worldPosition))
                    {
                        return i;
                    }
                }
            }


            return -1;
        }

        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
            for (int i = 0; i < m_Cells.Count; ++i)
            {
                // The children live on the ship layer rather than under this object, so
                // deactivating this object alone would leave them showing.
                m_Cells[i].gameObject.SetActive(visible);
            }
        }

        public virtual void UpdateLayout()
        {
            for (int i = 0; i < m_Coordinates.Length; ++i)
            {
                Coord coord = m_Location + m_Coordinates[i] * m_Rotation;
                // Relies on m_Cells having as many entries as m_Coordinates, which SetCoordinates
                // ensures.
                m_Cells[i].SetLocation(coord);
            }
        }

        public virtual void Activate()
        {
            UpdateLayout();
        }

        protected virtual void ClearCells()
        {
            for (int i = 0; i < m_Cells.Count; ++i)
            {
                m_Cells[i].Deactivate();
            }

            m_Cells.Clear();
        }

        public virtual void Deactivate()
        {
            // Children are cleared before Destroy, because destroying this object does not reach
            // children parented elsewhere.
            ClearCells();
            m_GridView.UnregisterAttachment(this);
            Destroy(gameObject);
        }
    }
}
