/*
 * Builds a UI picture of a ship from its descriptor and style as child objects of this transform.
 * Init clears earlier children and lists, computes the ship's bounds and a center offset from the
 * compartment coordinates, then adds a filled square per compartment under a "fill" container.
 * Under an "outline" container it adds solid or dotted outline, cell outline and crosshair line
 * renderers, and optionally an icon image, each only when the style's values allow it. Every piece
 * is shifted by center so the ship sits in the middle. SetColours and SetAsSunk recolour the
 * renderers and fills recorded in the lists during Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using Battleship.Style;
using Battleship.Data;
using Battleship.Data.Descriptor;

namespace Battleship.UI.Elements
{
    #region ShipPreview
    public class ShipPreview : MonoBehaviour
    {
        /// <summary>
        /// Descriptor, style, outline pieces and compartment coordinates from the last Init, read
        /// by all the _Create methods.
        /// </summary>
        ShipDesc m_ShipDescriptor;
        LineUtils.Outline[] m_ShipOutline;
        ShipStyle.Style m_ShipStyle;
        Coord[] m_ShipCoords;

        /// <summary>
        /// Overwritten in Init with the style's cell outline thickness, so the serialized value
        /// only matters before Init.
        /// </summary>
        [SerializeField]
        private float m_CellSpacing = 0f;

        /// <summary>
        /// Containers for fills and line renderers; created once and rebuilt after _Clear destroys
        /// them.
        /// </summary>
        RectTransform m_Outline;
        RectTransform m_Fill;

        /// <summary>
        /// Record what Init built so SetColours can recolour it; emptied by _Clear.
        /// </summary>
        private List<UILineRenderer> m_ShipOutlineRenderers = new List<UILineRenderer>();
        private List<UILineRenderer> m_CellOutlineRenderers = new List<UILineRenderer>();
        private List<UILineRenderer> m_CellCrosshairsRenderers = new List<UILineRenderer>();
        private List<Image> m_Fills = new List<Image>();

        // ------------------------------
        // MEMBERS : IMAGE LAYERS
        private Image m_Image;

        /// <summary>
        /// Full width and height of the ship in local units, used to size the icon.
        /// </summary>
        Vector2 m_Bounds;

        // ------------------------------
        // MEMBERS : OVERRIDES - TEMP

        [SerializeField]
        private float m_CellSize = 70.0f;

        /// <summary>
        /// Offset added to every part's position so the ship's middle lands at this transform's
        /// origin.
        /// </summary>
        public Vector2 center { get; set; }

        // ------------------------------
        // STATE

        bool m_Sunk = false;

        // ========================================================
        // ========================================================

        public void SetSize(float cellSize)
        {
            // Only affects parts built by a later Init, since existing parts keep their size.
            m_CellSize = cellSize;
        }

        public void Init(ShipDesc shipDescriptor, ShipStyle.Style shipStyle)
        {
            _Clear();

            // ------------------------------------
            m_ShipDescriptor = shipDescriptor;

            if (shipStyle != null)
            {
                m_ShipStyle = shipStyle;
            }

            // ------------------------------------
            m_CellSpacing = shipStyle.cellOutlineThickness;
            // Bounds use m_CellSpacing, so the spacing taken from the style just above must be set
            // first.
            _CalculateBounds();

            // ------------------------------------
            m_ShipCoords = new Coord[m_ShipDescriptor.compartments.Length];
            // Coordinates of each compartment, in descriptor order, feed both the outline pieces
            // and the cell outline.
            for (int c = 0; c < (m_ShipCoords.Length); c++)
            {
                m_ShipCoords[c] = m_ShipDescriptor.compartments[c].id;
            }

            // Each element of this array gets its own renderer in the outline, dotted outline and
            // crosshair steps.
            m_ShipOutline = LineUtils.CreateNormalisedOutlineSegmented(m_ShipCoords);


            // ------------------------------------
            // FILLS
            _SetupFillContainer();
            // Fills are built before the outline container exists, so fills come earlier in the
            // child order.
            _CreateFill();

            // ------------------------------------
            // OUTLINE
            _SetupOutlineContainer();

            // A dotted outline takes precedence: it is drawn when there is more than one dot and
            // the dot ratio is below 1; otherwise a solid outline is drawn if its thickness is
            // positive.
            if (shipStyle.outlineDottedNum > 1.0f && shipStyle.outlineDottedRatio < 1.0f)
            {
                _CreateDottedOutline();
            }
            else if (shipStyle.outlineThickness > 0)
            {
                _CreateOutline();
            }

            // Cell outlines are skipped for zero or negative thickness, so a style can turn them
            // off.
            if (shipStyle.cellOutlineThickness > 0)
            {
                _CreateCellOutline();
            }

            // Crosshairs need both a positive length and thickness.
            if (shipStyle.crosshairLength > 0 && shipStyle.crosshairThickness > 0)
            {
                _CreateCrosshairs();
            }

            // ------------------------------------
            // BG IMAGE
            if (shipStyle.showImage)
            {
                // The icon is only built here when the style asks for it; SetAsSunk can add it
                // later.
                _SetupImage();
            }
        }

        // ========================================================
        // ========================================================

        public void SetAsSunk()
        {
            // Fixed red for outlines and cell lines and a translucent red fill (alpha 102 of 255).
            SetColours(new Color32(186, 8, 8, 255), new Color32(186, 8, 8, 255), new Color32(254, 34, 34, 102));
            // Makes sure the icon exists even for styles with showImage off.
            _SetupImage();
        }

        /// <summary>
        /// Crosshairs share the cell outline colour; dotted outlines are stored with the cell
        /// outline renderers, so they take the cell outline colour too.
        /// </summary>
        public void SetColours(Color outlineColour, Color cellOutlineColour, Color fillColour)
        {
            for (int i = 0; i < m_ShipOutlineRenderers.Count; i++)
            {
                m_ShipOutlineRenderers[i].color = outlineColour;
            }

            for (int i = 0; i < m_CellOutlineRenderers.Count; i++)
            {
                m_CellOutlineRenderers[i].color = cellOutlineColour;
            }
            for (int i = 0; i < m_CellCrosshairsRenderers.Count; i++)
            {
                m_CellCrosshairsRenderers[i].color = cellOutlineColour;
            }

            for (int i = 0; i < m_Fills.Count; i++)
            {
                m_Fills[i].color = fillColour;
            }
        }

        // ========================================================
        // ========================================================

        void _CalculateBounds()
        {
            Coord minPos;
            Coord maxPos;

            // Minimum and maximum compartment coordinates over the whole ship.
            m_ShipDescriptor.CalculateMinMaxCoord(out minPos, out maxPos);

            // Distance between neighbouring cell centres. Worked case: cell size 70, spacing 2,
            // compartments x 0 to 2 on row 0 give cellSpace 72, min (-35,-35), max (179,35),
            // center (-72,0) after the x flip and bounds 214 by 70, so compartments land at x -72,
            // 0 and 72.
            float cellSpace = m_CellSize + m_CellSpacing;

            float halfCellSize = (m_CellSize / 2.0f);
            var minVal = new Vector2((minPos.x * (cellSpace)) - halfCellSize, (minPos.y * (cellSpace)) - halfCellSize);
            var maxVal = new Vector2((maxPos.x * (cellSpace)) + halfCellSize, (maxPos.y * (cellSpace)) + halfCellSize);

            Vector2 centerPos = minVal + ((maxVal - minVal) / 2.0f);
            // Only x is negated because compartments are placed at +x but -y, so the y centre
            // already points the right way.
            centerPos.x = -centerPos.x;

            center = centerPos;

            m_Bounds.x = maxVal.x - minVal.x;
            m_Bounds.y = maxVal.y - minVal.y;
        }

        void _Clear()
        {
            // Children are collected before destroying, so removal does not shift the indices
            // still being read.
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < transform.childCount; i++)
                children.Add(transform.GetChild(i).gameObject);
            // Destroyed containers and icon then compare equal to null in Unity, which makes the
            // setup methods build new ones.
            children.ForEach(child => DestroyImmediate(child));

            m_ShipOutlineRenderers.Clear();
            m_CellCrosshairsRenderers.Clear();
            m_CellOutlineRenderers.Clear();
            m_Fills.Clear();
        }

        void _SetupFillContainer()
        {
            // Container sits at the parent's origin with zero size; compartment positions are
            // relative to it.
            if (m_Fill == null)
            {
                var fillGO = new GameObject("fill", typeof(RectTransform));
                m_Fill = fillGO.transform as RectTransform;
                m_Fill.SetParent(transform);
                m_Fill.localScale = Vector3.one;
                m_Fill.anchoredPosition = new Vector2(0.0f, 0.0f);
                m_Fill.sizeDelta = Vector2.zero;
            }
        }

        void _SetupOutlineContainer()
        {
            if (m_Outline == null)
            {
                var outlineGO = new GameObject("outline", typeof(RectTransform));
                m_Outline = outlineGO.transform as RectTransform;
                m_Outline.SetParent(transform);
                m_Outline.localScale = Vector3.one;
                m_Outline.anchoredPosition = new Vector2(0.0f, 0.0f);
                m_Outline.sizeDelta = Vector2.zero;
            }
        }

        void _SetupImage()
        {
            // Built once per Init; sized to the ship bounds and centred at the origin.
            if (m_Image == null)
            {
                var iconGO = new GameObject("icon", typeof(RectTransform));
                var icon = iconGO.transform as RectTransform;
                icon.SetParent(transform);
                icon.anchoredPosition = Vector2.zero;
                icon.sizeDelta = m_Bounds;
                icon.localScale = Vector3.one;

                m_Image = iconGO.AddComponent<Image>();
                // Sprite name is the ship descriptor id plus "_UI".
                m_Image.sprite = ResourceManager.LoadShipTexture(m_ShipDescriptor.id + "_UI");

                if (m_Image.sprite == null)
                {
                    // With no sprite the image is made fully transparent instead of showing a
                    // plain white box.
                    m_Image.color = new Color32(0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// The child is named by the compartment index and anchored at the container centre, so
        /// localPosition is center plus the grid offset, with y flipped so higher y goes down.
        /// </summary>
        RectTransform _CreateCompartment(int i, ShipCompartmentDesc shipCompartment)
        {
            var cellSize = m_CellSize;
            var offset = m_CellSpacing;

            var fillGO = new GameObject(i.ToString(), typeof(RectTransform));
            var fill = fillGO.transform as RectTransform;
            fill.SetParent(m_Fill);
            fill.anchorMin = new Vector2(0.5f, 0.5f);
            fill.anchorMax = new Vector2(0.5f, 0.5f);
            fill.sizeDelta = new Vector2(cellSize, cellSize);
            fill.localPosition = center + new Vector2((shipCompartment.id.x * (cellSize + offset)), -shipCompartment.id.y * (cellSize + offset));
            fill.localScale = Vector3.one;

            var image = fillGO.AddComponent<Image>();
            // Starts in the style's fill colour and is recorded for later SetColours calls.
            image.color = m_ShipStyle.fillColour;
            m_Fills.Add(image);

            return fill;
        }

        void _CreateFill()
        {
            Coord compartments;
            Coord maxCoord;
            m_ShipDescriptor.CalculateMinMaxCoord(out compartments, out maxCoord);

            Vector2 startPos = new Vector2(-m_CellSize / 2.0f, m_CellSize / 2.0f);
            // One square per compartment, in descriptor order.
            for (int c = 0; c < (m_ShipDescriptor.compartments.Length); c++)
            {
                _CreateCompartment(c, m_ShipDescriptor.compartments[c]);
            }
        }

        /// <summary>
        /// The renderer is stretched over the whole outline container with zero offsets, so its
        /// points are in the container's local space. It starts white with bevel joins and caps;
        /// callers set the real colour.
        /// </summary>
        UILineRenderer CreateEmptyLineRenderer()
        {
            var outlineGO = new GameObject("outline", typeof(RectTransform));
            outlineGO.transform.SetParent(m_Outline.transform);
            var lineRect = outlineGO.transform as RectTransform;

            lineRect.localScale = Vector3.one;
            lineRect.anchorMin = new Vector2(0.0f, 0.0f);
            lineRect.anchorMax = new Vector2(1.0f, 1.0f);
            lineRect.offsetMin = new Vector2(0.0f, 0.0f);
            lineRect.offsetMax = new Vector2(0.0f, 0.0f);

            UILineRenderer lineRenderer = outlineGO.AddComponent<UILineRenderer>();
            lineRenderer.color = Color.white;
            lineRenderer.LineJoins = UILineRenderer.JoinType.Bevel;
            lineRenderer.LineCaps = true;

            return lineRenderer;
        }

        /// <summary>
        /// One solid renderer per outline piece, placed with the same center, cell size and spacing
        /// as the fills.
        /// </summary>
        void _CreateOutline()
        {
            for (int i = 0; i < m_ShipOutline.Length; i++)
            {
                UILineRenderer lineRenderer = CreateEmptyLineRenderer();
                {
                    lineRenderer.color = m_ShipStyle.outlineColour;

                    lineRenderer.Points = m_ShipOutline[i].Offset(center, m_CellSize, m_CellSpacing, 0.0f);
                    lineRenderer.LineThickness = m_ShipStyle.outlineThickness;

                    m_ShipOutlineRenderers.Add(lineRenderer);
                }
            }
        }

        /// <summary>
        /// Each renderer gets the cell grid lines of all compartments from CreateCellOutline;
        /// LineList draws the points as separate pairs.
        /// </summary>
        void _CreateCellOutline()
        {
            for (int i = 0; i < m_ShipOutline.Length; i++)
            {
                UILineRenderer lineRenderer = CreateEmptyLineRenderer();
                {
                    lineRenderer.color = m_ShipStyle.cellOutlineColour;
                    lineRenderer.Points = LineUtils.CreateCellOutline(m_ShipCoords, center, m_CellSize, m_ShipStyle.cellOutlineThickness);
                    lineRenderer.LineThickness = m_ShipStyle.cellOutlineThickness;
                    lineRenderer.LineList = true;
                    lineRenderer.LineCaps = true;

                    m_CellOutlineRenderers.Add(lineRenderer);
                }
            }
        }

        /// <summary>
        /// halfThickness is a third of the thickness, and halfPointOffset is 0.5 when the whole
        /// part of the thickness is odd, else 0. Worked case: thickness 3 and length 5 give 1 and
        /// 0.5, so each horizontal arm runs from -5.5 to +5.5 around the point.
        /// </summary>
        void _CreateCrosshairs()
        {
            float length = m_ShipStyle.crosshairLength;
            float thickness = m_ShipStyle.crosshairThickness;
            float halfThickness = thickness / 3.0f;

            float halfPointOffset = (((int)thickness % 2) / 2.0f);

            List<Vector2> pointsRenderer = new List<Vector2>();

            for (int i = 0; i < m_ShipOutline.Length; i++)
            {
                Vector2[] offsetPoints = m_ShipOutline[i].Offset(center, m_CellSize, m_CellSpacing, 0.0f);
                for (int j = 0; j < offsetPoints.Length; j++)
                {
                    // Each outline point adds two pairs, a horizontal and a vertical segment,
                    // drawn as a line list without caps.
                    pointsRenderer.Add(offsetPoints[j] + new Vector2(-halfThickness - length + halfPointOffset, 0));
                    pointsRenderer.Add(offsetPoints[j] + new Vector2(+halfThickness + length - halfPointOffset, 0));

                    pointsRenderer.Add(offsetPoints[j] + new Vector2(0, -halfThickness - length + halfPointOffset));
                    pointsRenderer.Add(offsetPoints[j] + new Vector2(0, +halfThickness + length - halfPointOffset));
                }

                UILineRenderer lineRenderer = CreateEmptyLineRenderer();

                lineRenderer.LineList = true;
                lineRenderer.LineThickness = m_ShipStyle.crosshairThickness;
                lineRenderer.LineCaps = false;
                lineRenderer.color = m_ShipStyle.crosshairColour;
                lineRenderer.Points = pointsRenderer.ToArray();
                m_CellCrosshairsRenderers.Add(lineRenderer);
            }
        }

        void _CreateDottedOutline()
        {
            // Dots are laid out for an edge of one cell plus spacing, with the crosshair length
            // kept clear at each end. Worked case: outer 72, crosshair 6, 4 dots, ratio 0.6 give
            // total 60, segment 15, dot 9, gap 6 and centerPos 0, so the dots cover 9 to 18
            // through 54 to 63 along the edge.
            float outerSize = m_CellSize + m_CellSpacing;
            float crosshairLength = m_ShipStyle.crosshairLength;
            float totalSize = outerSize - ((2 * m_ShipStyle.crosshairLength));
            float dottedSegment = totalSize / m_ShipStyle.outlineDottedNum;
            // Dot and gap are cut to whole units; centerPos splits the leftover evenly. Ratio 0.55
            // gives dot 8 and gap 6, a repeat of 14, and a shift of (60 - 56) / 2 = 2.
            float totalDotSize = (int)(dottedSegment * m_ShipStyle.outlineDottedRatio);
            float totalSpaceSize = (int)(dottedSegment * (1.0f - m_ShipStyle.outlineDottedRatio));

            float totalSegment = totalDotSize + totalSpaceSize;

            float centerPos = (totalSize - totalSegment * m_ShipStyle.outlineDottedNum) / 2.0f;

            for (int i = 0; i < m_ShipOutline.Length; i++)
            {
                Vector2[] offsetPoints = m_ShipOutline[i].Offset(center, m_CellSize, m_CellSpacing, 0.0f);

                List<Vector2> points = new List<Vector2>();

                Vector2 prevPoint = offsetPoints[0];
                for (int j = 1; j < offsetPoints.Length; j++)
                {
                    var curPoint = offsetPoints[j];

                    for (int n = 0; n < m_ShipStyle.outlineDottedNum; n++)
                    {
                        // Positions are measured from the previous point toward the current one,
                        // each starting half a gap after the reserved crosshair length.
                        Vector2 start = prevPoint + ((curPoint - prevPoint).normalized * (n * totalSegment + ((totalSpaceSize / 2) + crosshairLength + centerPos)));
                        Vector2 end = prevPoint + ((curPoint - prevPoint).normalized * ((n * totalSegment) + ((totalSpaceSize / 2) + totalDotSize + crosshairLength + centerPos)));

                        points.Add(start);
                        points.Add(end);
                    }

                    prevPoint = curPoint;
                }

                UILineRenderer lineRenderer = CreateEmptyLineRenderer();
                lineRenderer.LineList = true;
                lineRenderer.LineThickness = m_ShipStyle.outlineThickness;
                lineRenderer.LineCaps = false;
                lineRenderer.color = m_ShipStyle.outlineColour;
                lineRenderer.Points = points.ToArray();
                m_CellOutlineRenderers.Add(lineRenderer);
            }
        }
    }
    #endregion ShipPreview
}
