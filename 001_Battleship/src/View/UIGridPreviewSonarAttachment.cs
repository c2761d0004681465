/*
 * Previews a sonar target as a one-cell movable selection with rotator, arrows and highlights
 * hidden, plus a blue line around the 3×3 neighbourhood of the location. UpdateLayout relays the
 * location to the selection, collects the neighbourhood cells that exist in the grid, and redraws
 * the line only when they form one outline loop. SetVisible hides the whole object with its
 * children; Deactivate unregisters, destroys the selection and then this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Battleship.Data;
using Battleship.View.Grid;

namespace Battleship.View
{
    public class UIGridPreviewSonarAttachment : MonoBehaviour, IGridCellAttachment
    {
        public Coord location { get { return m_Location; } }
        public IGridView gridView { get { return m_GridView; } }
        public GridAttachmentType attachmentType { get { return m_AttachmentType; } }
        public bool isVisible { get { return gameObject.activeSelf; } }

        protected UIGridView m_GridView;
        protected Coord m_Location;
        protected GridAttachmentType m_AttachmentType;
        private UIGridPreviewMovableSelection m_Selection;
        private UILineRenderer m_Region;

        public void Init(UIGridView gridView, GridAttachmentType type, Coord location)
        {
            m_GridView = gridView;
            m_Location = location;
            m_AttachmentType = type;

            // The region line is a child of this object, so SetVisible and destroying this object
            // cover it.
            m_Region = LineUtils.CreateEmptyLineRenderer(transform as RectTransform, "SonarRegion");
            m_Region.color = new Color32(31, 87, 165, 255);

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
            if(m_Selection != null)
            {
                m_Selection.Destroy();
                m_Selection = null;
            }
        }

        public bool Contains(Vector2 worldPosition)
        {
            if(m_Selection == null) { return false; }
            return m_Selection.Contains(worldPosition) >= 0;
        }

        public void SetLocation(Coord location)
        {
            m_Location = location;
            UpdateLayout();
        }

        /// <summary>
        /// Scans offsets -1..1 row by row and keeps only coordinates the grid returns a cell for. A
        /// location in a grid corner gives 4 cells, on an edge 6, and inside 9.
        /// </summary>
        private Coord[] _GetRegion()
        {            
            List<Coord> region = new List<Coord>();

            // Search the neighbourhood
            int[] offsets = new int[] { -1, 0, 1 };           
            for (int i = 0; i < offsets.Length; i++)
            {
                for (int j = 0; j < offsets.Length; j++)
                {
                    Coord coordinate = m_Location + new Coord(offsets[j], offsets[i]);
                    ICellView cell = m_GridView.GetCellByCoordinate(coordinate);
                    if(cell != null)
                    {
                        region.Add(coordinate);
                    }
                }
            }

            return region.ToArray();
        }

        public void SetCoordinates(Coord[] coordinates)
        {
            _ClearOutline();
            m_Selection = new UIGridPreviewMovableSelection(transform as RectTransform, coordinates, m_GridView);
            m_Selection.EnableRotator(false);
            // Unlike the single-shot preview, arrows are hidden too.
            m_Selection.EnableArrows(false);
            m_Selection.EnableHighlight(false);
            UpdateLayout();
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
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

            Coord[] region = _GetRegion();
            LineUtils.Outline[] outlines = LineUtils.CreateNormalisedOutline(region);

            // Any count other than one, including zero, leaves the previous line unchanged.
            if (outlines.Length != 1) { return; }

            // Set the world position using the canvas as reference
            Vector2 worldCellPos = m_GridView.GetWorldCellStartPos();

            // Set the local position using the panel a reference
            Vector2 localCellPos = m_Region.transform.parent.InverseTransformPoint(worldCellPos);

            // Create the outline
            float lineSize = base.transform.TransformVector(Vector3.left).x;
            // Thickness is 5 times the transformed unit vector's x, so it follows this transform's
            // scale; half of it goes to Offset, where the projectiles outline passes 0.
            float thickness = 5f * lineSize;
            Vector2[] outline = outlines[0].Offset(localCellPos, m_GridView.cellSize, m_GridView.cellSpacing, thickness / 2f);

            m_Region.Points = outline;
            m_Region.LineThickness = thickness;
            m_Region.LineList = false;
            m_Region.LineCaps = true;
        }
    }
}
