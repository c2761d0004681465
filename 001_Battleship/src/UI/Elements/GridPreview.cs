/*
 * Draws a static arena preview: translucent squares for each arena cell plus line-rendered grid
 * outlines, cell separators and crosshairs. Init clears earlier children, fixes the layout
 * parameters and colours, and makes sure the fill and outline containers exist. Layout then asks
 * UIGridViewLayout for geometry from this RectTransform and the arena and builds the lines, before
 * _CreateFill places the cells. Cell positions reuse the size, spacing and start position that
 * Layout computed, so Layout must run before _CreateFill.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using Battleship.Data;
using Battleship.Data.Descriptor;
using View = Battleship.View;

namespace Battleship.UI.Elements {
    public class GridPreview : MonoBehaviour {
        private ArenaDesc m_ArenaDesc;

        /// <summary>
        /// Containers for the cell squares and the line renderers.
        /// </summary>
        private RectTransform m_Outline, m_Fill;

        [SerializeField]
        private float m_CellSpacing, m_CellSize = 70, m_CrosshairSize = 5, m_GridBorderThickness = 5, m_GridBorderOffset = 2, m_GridCellOutlineThickness = 2;
        public bool m_ButtonColours;

        /// <summary>
        /// Geometry from the last Calculate call: cell size, spacing, start position, and the
        /// outline, separator and crosshair point lists.
        /// </summary>
        private View.UIGridViewLayout m_Layout = new View.UIGridViewLayout();

        [SerializeField]
        private View.UIGridViewLayout.Params m_LayoutParams = new View.UIGridViewLayout.Params();

        /// <summary>
        /// Colours applied to cells and lines; _SetupLayoutParams overwrites all four on each Init.
        /// </summary>
        [System.Serializable()]
        public class Colours {
            public Color32 GridBorderColour = Color.white;
            public Color32 CellColour = Color.blue;
            public Color32 CellSeperatorColour = Color.white;
            public Color32 CellCrosshairColour = Color.white;
        }

        [SerializeField]
        private Colours m_Colours = new Colours();

        public void Init(ArenaDesc arenaDesc) {
            // Destroying every child also destroys the fill and outline containers, which the
            // setup methods below then recreate.
            _Clear();

            m_ArenaDesc = arenaDesc;

            var cells = new Coord[m_ArenaDesc.cells.Length];
            for(int i = 0; i < cells.Length; i++) {
                cells[i] = m_ArenaDesc.cells[i].id;
            }

            _SetupLayoutParams();

            _SetupFillContainer();
            _SetupOutlineContainer();

            Layout();

            _CreateFill();
        }

        void _SetupLayoutParams() {
            // Parameters are set on every Init, replacing the separator, crosshair and outline
            // values of the serialized instance. Crosshairs are turned off.
            m_LayoutParams.AutoAdjustSizes = false;

            m_LayoutParams.CellCroshairs = false;
            m_LayoutParams.CellSeperatorThickness = 1;

            m_LayoutParams.CellSeperator = true;
            m_LayoutParams.CellCrosshairsThickness = 1;
            m_LayoutParams.CellCrosshairsSize = 3;

            m_LayoutParams.GridOutlineBorderOffset = 2;
            m_LayoutParams.GridOutlineBorderThickness = 2;

            // m_ButtonColours switches the line colours to white. The cell fill is white at alpha
            // 60 of 255 in both cases.
            if(!m_ButtonColours) {
                m_Colours.CellColour = new Color32(255, 255, 255, 60);

                m_Colours.CellCrosshairColour = new Color32(9, 75, 127, 255);
                m_Colours.CellSeperatorColour = new Color32(9, 75, 127, 128);
                m_Colours.GridBorderColour = new Color32(9, 75, 127, 255);
            } else {
                m_Colours.CellColour = new Color32(255, 255, 255, 60);

                m_Colours.CellCrosshairColour = new Color32(255, 255, 255, 255);
                m_Colours.CellSeperatorColour = new Color32(255, 255, 255, 128);
                m_Colours.GridBorderColour = new Color32(255, 255, 255, 255);
            }

        }

        void _SetupFillContainer() {
            // Unity's overloaded == reports a destroyed object as null, so the container is
            // recreated after _Clear.
            if(m_Fill == null) {
                var go = new GameObject("fill", typeof(RectTransform));
                m_Fill = go.transform as RectTransform;

                m_Fill.SetParent(transform);
                m_Fill.localScale = Vector3.one;
                m_Fill.anchoredPosition = new Vector2(0, 0);
                m_Fill.sizeDelta = Vector2.zero;
            }
        }

        private RectTransform _CreateCell(Coord coord) {
            var rt = m_Layout.cellSize;
            var rp = m_Layout.cellSpacing;

            var go = new GameObject(coord.ToString(), typeof(RectTransform));
            var child = go.transform as RectTransform;
            child.SetParent(m_Fill);
            child.anchorMin = new Vector2(0.5f, 0.5f);
            child.anchorMax = new Vector2(0.5f, 0.5f);

            child.sizeDelta = new Vector2(rt, rt);

            // Cells are placed on a square pitch of size plus spacing, with x going right and y
            // going down from cellStartPos. For example, size 70, spacing 2, start (-100, 100) and
            // coord (2, 3) give (44, -116).
            child.localPosition = new Vector3(m_Layout.cellStartPos.x, m_Layout.cellStartPos.y) +
                new Vector3((coord.x) * (rt + rp), -(coord.y) * (rt + rp));

            child.localScale = Vector3.one;

            var img = go.AddComponent<Image>();
            img.color = m_Colours.CellColour;
            return child;
        }

        private UILineRenderer CreateEmptyLineRenderer() {
            var go = new GameObject("outline", typeof(RectTransform));

            go.transform.SetParent(m_Outline.transform);

            var rt = go.transform as RectTransform;
            rt.localScale = Vector3.one;
            // Stretched over the outline container with zero offsets, so its points share that
            // container's coordinate space.
            rt.anchorMin = new Vector2(0, 0);
            rt.anchorMax = new Vector2(1, 1);
            rt.offsetMin = new Vector2(0, 0);
            rt.offsetMax = new Vector2(0, 0);

            var lr = go.AddComponent<UILineRenderer>();
            lr.color = Color.white;
            lr.LineJoins = UILineRenderer.JoinType.Miter;
            lr.LineCaps = true;
            return lr;
        }

        void _SetupOutlineContainer() {
            if(m_Outline == null) {
                var go = new GameObject("outline", typeof(RectTransform));
                m_Outline = go.transform as RectTransform;

                m_Outline.SetParent(transform);
                m_Outline.localScale = Vector3.one;
                m_Outline.anchoredPosition = new Vector2(0, 0);
                m_Outline.sizeDelta = Vector2.zero;
            }
        }

        void _CreateFill() {
            var bounds = m_ArenaDesc.bounds;

            // One cell per arena cell entry, in the descriptor's order.
            for(int i = 0; i < m_ArenaDesc.cells.Length; i++) {
                var tile = _CreateCell(m_ArenaDesc.cells[i].id);
            }
        }

        private void _Clear() {
            List<GameObject> children = new List<GameObject>();

            for(int i = 0; i < transform.childCount; i++) {
                children.Add(transform.GetChild(i).gameObject);
            }

            // Collected first because DestroyImmediate removes children at once and would shift
            // indices during the loop.
            for(int i = 0; i < children.Count; i++) {
                DestroyImmediate(children[i]);
            }
        }

        /// <summary>
        /// Each call adds new line renderers under m_Outline without removing earlier ones; Init
        /// clears them beforehand.
        /// </summary>
        public void Layout() {
            m_Layout.Calculate(transform as RectTransform, m_ArenaDesc, m_LayoutParams);

            // Each grid outline becomes its own connected polyline.
            for(int i = 0; i < m_Layout.gridOutlines.Count; i++) {
                var outline = CreateEmptyLineRenderer();
                outline.Points = m_Layout.gridOutlines[i];
                outline.LineThickness = m_Layout.gridBorderOutlineThickness;
                outline.color = m_Colours.GridBorderColour;
            }

            // Separator and crosshair renderers are created only when their point lists are
            // non-empty.
            if(m_Layout.cellOutline.Length > 0) {
                var cellOutline = CreateEmptyLineRenderer();
                cellOutline.Points = m_Layout.cellOutline;
                cellOutline.LineThickness = m_Layout.cellOutlineThickness;
                // LineList draws the points as separate pairs, one segment per pair, so the
                // separators are not joined into one path.
                cellOutline.LineList = true;
                cellOutline.color = m_Colours.CellSeperatorColour;
            }

            if(m_Layout.cellCrosshairs.Length > 0) {
                var cellCrosshairs = CreateEmptyLineRenderer();
                cellCrosshairs.Points = m_Layout.cellCrosshairs;
                cellCrosshairs.LineThickness = m_Layout.cellCrosshairThickness;
                cellCrosshairs.LineList = true;
                cellCrosshairs.color = m_Colours.CellCrosshairColour;
            }
        }
    }
}
