/*
 * Lays out one ShipPreview per fleet ship in a grid inside this RectTransform. Both Init overloads
 * fill m_Ships and rebuild: existing children are destroyed, the grid size is derived from the
 * ship count and m_Limit, a shared cell size and ship style are computed, and each preview is
 * positioned from the top-left corner. Built previews stay reachable by index through
 * GetShipPreview until the next rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Battleship.Data;
using Battleship.Data.Descriptor;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Battleship.Style;

namespace Battleship.UI.Elements {
    public class FleetPreview : MonoBehaviour {
        public ShipStyle m_ShipStyle;

        private List<ShipPreview> m_ShipPreview = new List<ShipPreview>();

        private ShipDesc[] m_Ships = new ShipDesc[0];
        /// <summary>
        /// Ships per line. With m_LimitCols set, the column count is fixed at m_Limit and rows are
        /// added; otherwise the row count is fixed and columns are added.
        /// </summary>
        public int m_Limit = 5;
        public bool m_LimitCols = true;

        public void Init(FleetDesc fleet) {
            m_Ships = fleet.ships;
            _InitFleet();
        }

        /// <summary>
        /// Copies the descriptor of each ship in the player's fleet, keeping the fleet order.
        /// </summary>
        public void Init(GamePlayer gamePlayer) {
            var ships = gamePlayer.fleet;
            m_Ships = new ShipDesc[ships.Length];
            for(int i = 0; i < m_Ships.Length; i++) {
                m_Ships[i] = ships[i].descriptor;
            }
            _InitFleet();
        }

        public ShipPreview GetShipPreview(int index) {
            if(index >= 0 && index < m_ShipPreview.Count) {
                return m_ShipPreview[index];
            }
            return null;
        }

        private ShipPreview _CreateShipPreview(ShipDesc shipDesc, int r, int c, float width, float height, float scale) {
            var go = new GameObject(shipDesc.id, typeof(RectTransform));
            go.transform.SetParent(transform);
            var rt = go.transform as RectTransform;

            var shipPreview = go.AddComponent<ShipPreview>();

            // A top-left anchor and pivot make anchoredPosition an offset from the container's
            // top-left corner, so a negative y moves down one cell height per row.
            rt.localScale = Vector3.one;
            rt.anchorMin = new Vector2(0.0f, 1.0f);
            rt.anchorMax = new Vector2(0.0f, 1.0f);
            rt.pivot = new Vector2(0.0f, 1.0f);
            rt.anchoredPosition = new Vector2(c * width, -r * height);
            rt.sizeDelta = new Vector2(width, height);

            // The preview is first initialised with a freshly constructed style. The line
            // thickness of its UILineRenderers is then multiplied by scale.
            shipPreview.Init(shipDesc, new Style.ShipStyle.Style());

            var lineRenderer = shipPreview.GetComponentsInChildren<UILineRenderer>();
            for(int j = 0; j < lineRenderer.Length; j++) {
                lineRenderer[j].LineThickness *= scale;

            }

            return shipPreview;
        }

        private void _Clear() {
            List<GameObject> children = new List<GameObject>();

            // Children are gathered before destruction because DestroyImmediate removes each one
            // at once, which would shift indices under a loop over GetChild.
            for(int i = 0; i < transform.childCount; i++) {
                children.Add(transform.GetChild(i).gameObject);
            }

            for(int i = 0; i < children.Count; i++) {
                DestroyImmediate(children[i]);
            }

            m_ShipPreview.Clear();
        }

        private float _CalculateLayout() {
            var localCorners = new Vector3[4];
            var worldCorners = new Vector3[4];

            var rt = transform as RectTransform;
            rt.GetLocalCorners(localCorners);
            rt.GetWorldCorners(worldCorners);

            var localWidth = localCorners[2].x - localCorners[0].x;
            var localHeight = localCorners[2].y - localCorners[0].x;

            var worldWidth = worldCorners[2].x - worldCorners[0].x;
            var worldHeight = worldCorners[2].y - worldCorners[0].y;

            // Returns the inverse of the x scale of the first CanvasScaler transform found on this
            // object or a parent, e.g. 2 for a canvas scaled to 0.5. Such a CanvasScaler must
            // exist.
            var canvasScaler = GetComponentInParent<CanvasScaler>();
            var canvasScale = 1 / canvasScaler.transform.localScale[0];

            var transScale = Vector3.up;
            transScale = rt.TransformVector(transScale);

            return canvasScale;
        }

        private void _InitFleet() {
            _Clear();

            var ships = m_Ships;

            var rt = transform as RectTransform;
            int count = ships.Length;

            int rows, cols;

            if(!m_LimitCols) {
                // Rounded up: for example 7 ships with m_Limit 5 gives 2. At least one line is
                // kept, so the cell size stays finite.
                cols = Math.Max(1, (count + m_Limit - 1) / m_Limit);
                rows = m_Limit;
            } else {
                rows = Math.Max(1, (count + m_Limit - 1) / m_Limit);
                cols = m_Limit;
            }

            var height = rt.rect.height;
            var width = rt.rect.width;

            var cellWidth = width / cols;
            var cellHeight = height / rows;

            var relativeBounds = new Data.Bounds();

            for(int i = 0; i < ships.Length; i++) {
                Coord min, max;
                ships[i].CalculateMinMaxCoord(out min, out max);
                relativeBounds.w = System.Math.Max(relativeBounds.w, max.x - min.x + 1);
                relativeBounds.h = System.Math.Max(relativeBounds.h, max.y - min.y + 1);
            }

            //max size
            relativeBounds.w = 3;
            relativeBounds.h = 4;

            // Sizing uses a fixed 3 by 4 ship box plus one cell of margin on each axis.
            float previewCellWidth = cellWidth / (relativeBounds.w + 1);
            float previewCellHeight = cellHeight / (relativeBounds.h + 1);

            // With a single column, the height gets two cells of margin instead of one.
            if(cols == 1) {
                previewCellWidth = cellWidth / (relativeBounds.w + 1);
                previewCellHeight = cellHeight / (relativeBounds.h + 2);
            }

            float min1 = previewCellHeight;
            float min2 = cellHeight;
            if(previewCellWidth < previewCellHeight) {
                min1 = previewCellWidth;
                min2 = cellWidth;
            }

            // The smaller of the two preview cell sizes is used for every ship. For example, a
            // cell of 200 by 100 gives 50 and 20, so 20 is used.
            var cellSize = min1;

            var scale = _CalculateLayout();
            // The style is requested for cellSize divided by scale, with scale itself passed
            // along; e.g. 20 with scale 2 requests 10.
            var style = m_ShipStyle.GetStyle(cellSize / scale, scale);

            for(int s = 0; s < ships.Length; s++) {
                var ship = ships[s];

                int c, r;

                if(m_LimitCols) {
                    c = s / m_Limit;
                    r = s % m_Limit;
                } else {
                    r = s / m_Limit;
                    c = s % m_Limit;
                }

                // With m_LimitCols set, the preview's x offset comes from s % m_Limit and its y
                // offset from s / m_Limit. For 7 ships and m_Limit 5, the seventh ship sits in
                // column 1, row 1. Without m_LimitCols the two swap and lines fill top to bottom.
                var shipPreview = _CreateShipPreview(ship, c, r, cellWidth, cellHeight, scale);
                shipPreview.SetSize(cellSize);
                shipPreview.Init(ship, style);

                var lineRenderer = shipPreview.GetComponentsInChildren<UILineRenderer>();
                for(int i = 0; i < lineRenderer.Length; i++) {
                    lineRenderer[i].LineThickness *= scale;

                }

                m_ShipPreview.Add(shipPreview);
            }
        }
    }
}
