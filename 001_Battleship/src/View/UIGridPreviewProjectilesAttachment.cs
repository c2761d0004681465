/*
 * Draws a green outline around a group of cells, using line renderers placed on the grid view's
 * top layer, and acts as a cell-group attachment. Init stores the grid view, type and coordinates
 * and resets location and rotation. It then calls SetCoordinates, which replaces the outline with
 * one line renderer per outline loop built from the coordinates. Location and rotation are stored,
 * but UpdateLayout does nothing, so the outline stays where SetCoordinates placed it. Deactivate
 * unregisters from the grid view, removes the line renderers and destroys this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using Battleship.Data;
using Battleship.View.Grid;

namespace Battleship.View
{
    public class UIGridPreviewProjectilesAttachment : MonoBehaviour, IGridCellGroupAttachment
    {
        public Coord[] coordinates { get { return m_Coordinates; } }
        public Coord location { get { return m_Location; } }
        public Coord.Rotation rotation { get { return m_Rotation; } }
        public bool isVisible { get { return gameObject.activeSelf; } }
        public IGridView gridView { get { return m_GridView; } }
        public GridAttachmentType attachmentType { get { return m_AttachmentType; } }

        protected UIGridView m_GridView;
        protected GridAttachmentType m_AttachmentType;
        protected Coord[] m_Coordinates;
        protected Coord m_Location;
        protected Coord.Rotation m_Rotation;

        protected List<UILineRenderer> m_GridOutline = new List<UILineRenderer>();

        /// <summary>
        /// Must run before the other methods, since SetCoordinates reads cell size and position
        /// from m_GridView.
        /// </summary>
        public void Init(UIGridView gridView, GridAttachmentType type, Coord[] coordinates)
        {
            m_GridView = gridView;
            m_Coordinates = coordinates;
            m_Rotation = Coord.Rotation.R0;
            m_Location = new Coord();
            m_AttachmentType = type;

            SetCoordinates(coordinates);
        }

        public void UpdateLayout()
        {        
        }

        /// <summary>
        /// Line renderers live on the grid view's top layer, not under this object, so they are
        /// destroyed explicitly before this object.
        /// </summary>
        public void Deactivate()
        {
            (m_GridView as UIGridView).UnregisterAttachment(this);
            _ClearOutline();

            Destroy(gameObject);
        }

        private void _ClearOutline()
        {
            for (int i = 0; i < m_GridOutline.Count; i++)
            {
                GameObject.Destroy(m_GridOutline[i].gameObject);
            }
            m_GridOutline.Clear();
        }

        public void SetValid(bool valid)
        {

        }

        /// <summary>
        /// Never reports a hit.
        /// </summary>
        public int Contains(Vector2 worldPosition)
        {
            return -1;
        }

        public void SetCoordinates(Coord[] coordinates)
        {
            m_Coordinates = coordinates;
            _ClearOutline();

            float size = m_GridView.cellSize;
            float spacing = m_GridView.cellSpacing;

            Vector2 worldCellPos = m_GridView.GetCellStartPos();

            // Create the outline
            float lineSize = base.transform.InverseTransformVector(Vector3.left).x;
            // Each outline loop gets its own renderer, offset from the grid's cell start position
            // by cell size and spacing; line thickness is derived from this transform's scale.
            LineUtils.Outline[] outlines = LineUtils.CreateNormalisedOutline(m_Coordinates);
            for (int i = 0; i < outlines.Length; i++)
            {
                UILineRenderer lineRenderer = LineUtils.CreateEmptyLineRenderer(m_GridView.m_TopLayer, "outline");
                lineRenderer.Points = outlines[i].Offset(worldCellPos, size, spacing, 0f);
                // Draws the points as one connected strip.
                lineRenderer.LineList = false;
                lineRenderer.color = Color.green;
                lineRenderer.LineCaps = true;
                lineRenderer.LineThickness = lineSize * 5f;

                m_GridOutline.Add(lineRenderer);
            }

            UpdateLayout();
        }

        public void SetLocation(Coord location)
        {
            m_Location = location;
            UpdateLayout();
        }

        public void SetRotation(Coord.Rotation rotation)
        {
            m_Rotation = rotation;
            UpdateLayout();
        }

        /// <summary>
        /// The line renderers are not children of this object, so they are toggled separately.
        /// </summary>
        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
            for (int i = 0; i < m_GridOutline.Count; i++)
            {
                m_GridOutline[i].gameObject.SetActive(visible);
            }
        }

        public void Activate()
        {
            UpdateLayout();
        }
    }
}
