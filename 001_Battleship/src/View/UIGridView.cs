using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Battleship.Style;
using UnityEngine.UI.Extensions;
using Battleship.Data;
using Battleship.View.Grid;
using FENLEREN.Debugging;

namespace Battleship.View
{
    /// <summary>
    /// The position queries cast this component's transform to RectTransform, so the view has to
    /// sit on a UI object.
    /// </summary>
    public class UIGridView : MonoBehaviour, IGridView, IView
    {
        /// <summary>
        /// Starts at 3, but _LayoutCells overwrites it with the layout's spacing, so this value
        /// only holds before the first layout pass.
        /// </summary>
        private float m_CellSpacing = 3;
        private float m_CellSize;
        private float m_CellOutlineSize;
        private float m_CellOffsetX;
        private float m_CellOffsetY;

        /// <summary>
        /// These three values are summed by gridMargins; nothing in this class reassigns them.
        /// </summary>
        private float m_GridRulersThickness = 22;
        private float m_GridOutlineThickness = 5;
        private float m_GridOutlineSpacing = 10;
        /// <summary>
        /// Copied into every cell during _LayoutCells, and in Construct it decides which colour set
        /// is active.
        /// </summary>
        private bool m_Defence;
        private Data.Grid m_GridData;
        private GamePlayer m_Player;
        /// <summary>
        /// Taken from the grid data in Construct and again in Refresh when the grid is dirty; w is
        /// the column count and h the row count, and w * h sizes m_Cells.
        /// </summary>
        public Battleship.Data.Bounds m_GridBounds;
        public Transform m_CellPrefab;
        public Transform m_ShipCompartmentPrefab;
        public Transform m_DeployShipSlotPrefab;
        public Transform m_GenericGridCellAttachmentPrefab;
        public Transform m_GenericGridCellGroupAttachmentPrefab;
        private int m_Id;

        [SerializeField]
        private GridStyle m_GridStyle;

        [SerializeField]
        private RectTransform m_CurrentGridPlaceholder;
        /// <summary>
        /// Records which placeholder was current at the last Redraw. It stays null after Construct,
        /// so the first Refresh with a placeholder set always triggers a Redraw, and IsReady
        /// reports false until then.
        /// </summary>
        private RectTransform m_PreviousGridPlaceholder;


        public RectTransform m_CellLayer;
        public RectTransform m_SlightlyAboveCellLayer;
        public RectTransform m_ShipLayer;
        public RectTransform m_TopLayer;

        [SerializeField]
        private RectTransform m_BackgroundGridPlaceholderRectTransform;

        [SerializeField]
        private RectTransform m_RulersPlaceholderRectTransform;

        [SerializeField]
        private RectTransform m_OutlinePlaceholderRectTransform;

        //layout
        public UICellView[] m_Cells;
        private Vector3 m_CellStartPos;
        /// <summary>
        /// Indexed by each ship's fleet index. It starts empty, so CreateShipView can only work
        /// after CreatePlayerFleet has allocated one slot per ship.
        /// </summary>
        private UIPlayerShipView[] m_PlayerFleet = new UIPlayerShipView[0];
        /// <summary>
        /// Holds any kind of attachment; the cell queries filter it by type, and Redraw asks every
        /// entry to update its layout.
        /// </summary>
        private List<IGridAttachment> m_Attachments = new List<IGridAttachment>();

        private Vector2[] m_OutlinePoints = null;
        private UILineRenderer m_GridOutlineRenderer;


        private Vector2[] m_GridLinePoints = null;
        private int lineDrawCount = 0;

        /// <summary>
        /// Raised by HandleCellClicked with the clicked cell.
        /// </summary>
        public event Action<UICellView> OnCellClickedEvent = null;

        public PlayerGridColours m_PlayerGridColours;
        public PlayerGridColours m_OpponentGridColours;
        /// <summary>
        /// Chosen once in Construct: the player colours for a defence grid, the opponent colours
        /// otherwise.
        /// </summary>
        private PlayerGridColours m_ActivePlayerGridColours;

        // Public API //

        public float cellSize
        {
            get { return m_CellSize; }
        }

        public float cellSpacing
        {
            get { return m_CellSpacing; }
        }

        public float gridMargins
        {
            // With the initial field values this is 22 + 10 + 5 = 37 units of margin around the
            // cells.
            get { return m_GridRulersThickness + m_GridOutlineSpacing + m_GridOutlineThickness; }
        }

        public bool isDefence
        {
            get { return m_Defence; }
        }

        /// <summary>
        /// Created in Construct with this view as its target, so it is unset before Construct runs.
        /// </summary>
        public IGridAttachmentFactory attachmentFactory { get; private set; }

        public GridStyle gridStyle
        {
            get { return m_GridStyle; }
        }

        public UIPlayerShipView[] playerShipView
        {
            get { return m_PlayerFleet; }
        }

        private UIGridViewLayout m_Layout = new UIGridViewLayout();
        public UIGridViewLayout layout
        {
            get { return m_Layout; }
        }

        public PlayerGridColours activePlayerColours {
            get {
                return m_ActivePlayerGridColours;
            }
        }

        /// <summary>
        /// The list does not reject duplicates; registering the same attachment twice makes Redraw
        /// update it twice.
        /// </summary>
        public void RegisterAttachment(IGridAttachment attachment)
        {
            m_Attachments.Add(attachment);
        }

        public void UnregisterAttachment(IGridAttachment attachment)
        {
            // Removes only the first matching entry, and does nothing if the attachment was never
            // registered.
            m_Attachments.Remove(attachment);
        }

        /// <summary>
        /// Scans every registered attachment, keeps only those that are cell attachments at the
        /// given coordinate, and returns a new list that is empty when nothing matches.
        /// </summary>
        public List<IGridCellAttachment> GetCellAttachments(Coord cellId)
        {
            List<IGridCellAttachment> results = new List<IGridCellAttachment>();
            for (int i = 0; i < m_Attachments.Count; i++)
            {
                IGridCellAttachment cellAttachment = m_Attachments[i] as IGridCellAttachment;

                if (cellAttachment == null)
                {
                    continue;
                }

                if (cellAttachment.location == cellId)
                {
                    results.Add(cellAttachment);
                }
            }

            return results;
        }

        /// <summary>
        /// Same scan as the overload above, but an attachment must match both the coordinate and
        /// the attachment type.
        /// </summary>
        public List<IGridCellAttachment> GetCellAttachments(Coord cellId, GridAttachmentType attachmentType)
        {
            List<IGridCellAttachment> results = new List<IGridCellAttachment>();
            for (int i = 0; i < m_Attachments.Count; i++)
            {
                IGridCellAttachment cellAttachment = m_Attachments[i] as IGridCellAttachment;

                if (cellAttachment == null)
                {
                    continue;
                }

                if ((cellAttachment.location == cellId) && (cellAttachment.attachmentType == attachmentType))
                {
                    results.Add(cellAttachment);
                }
            }

            return results;
        }

        /// <summary>
        /// A null placeholder is ignored. Redraw runs at once only after Construct has bound grid
        /// data; before that, the new placeholder is just stored and used when Construct lays out
        /// the grid.
        /// </summary>
        public void SetGridPlaceholder(Transform placeholder)
        {
            if (placeholder == null) return;
            m_CurrentGridPlaceholder = placeholder.GetComponent<RectTransform>();
            if (m_GridData != null)
            {
                Redraw();
            }
        }

        private Rect _GetCellRect(int r, int c, float cellSize, float offset = 0.0f)
        {
            float level = m_CellOutlineSize;
            float left = m_CellOffsetX - offset + c * (cellSize + m_CellOutlineSize);
            float right = left + cellSize + offset;
            float top = m_CellOffsetY - offset + r * (cellSize + m_CellOutlineSize);
            float bottom = top + cellSize + offset;

            return new Rect(left, top, (right - left), (bottom - top));
        }

        private void _ClearCells()
        {
            if (m_Cells == null)
            {
                return;
            }

            for (int i = 0; i < m_Cells.Length; i++)
            {
                m_Cells[i].Destroy();
            }

            m_Cells = new UICellView[m_GridBounds.w * m_GridBounds.h];
        }

        public bool IsSmallGridView()
        {
            return m_Layout.smallGridView;
        }

        /// <summary>
        /// Lays out the cell views for the current placeholder. Any existing cell is reparented and
        /// reused, and only empty slots get a new instance from the prefab.
        /// </summary>
        private void _LayoutCells()
        {
            M.Log("UI.UIGridView", "_LayoutCells");

            UIGridViewLayout layout = m_Layout;

            // Has to run before anything below, because the size, spacing and start position
            // copied next, and the fleet visibility, all come from this calculation.
            layout.Calculate(m_CurrentGridPlaceholder, m_GridData.descriptor);

            // Show/Hide the fleet depending on whether there's enough space in the layout to render it.
            if (m_PlayerFleet != null) {
                for (int i = 0; i < m_PlayerFleet.Length; i++) {
                    if (m_PlayerFleet[i] != null) {
                        // Ship views are hidden whenever the layout reports a small grid view and
                        // shown again once there is room.
                        m_PlayerFleet[i].EnableRender(!layout.smallGridView);
                    }
                }
            }

            m_CellSize = layout.cellSize;
            m_CellSpacing = layout.cellSpacing;
            m_CellStartPos = layout.cellStartPos;

            int numCells = m_GridBounds.w * m_GridBounds.h;
            for (int i = 0; i < numCells; i++)
            {
                // Converts the flat index back to row and column; with w = 10, i = 23 gives r = 2
                // and c = 3.
                int r = i / m_GridBounds.w;
                int c = i % m_GridBounds.w;

                // Grid positions without data get no view, and their slot in m_Cells is left as it
                // was.
                if (m_GridData[r, c] == null)
                {
                    continue;
                }

                UICellView cell = m_Cells[i];

                if (cell != null)
                {
                    cell.transform.SetParent(m_CurrentGridPlaceholder);
                }
                else
                {
                    cell = Instantiate(m_CellPrefab, m_CurrentGridPlaceholder).GetComponent<UICellView>();
                }

                RectTransform rect = cell.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(m_CellSize, m_CellSize);
                cell.rectTransform = rect;

                // Columns grow to the right and rows grow downward (negative y); with cell size 30
                // and spacing 3, r = 2, c = 3 sits at start + (99, -66).
                cell.transform.localPosition = m_CellStartPos + new Vector3((m_CellSize + m_CellSpacing) * c, -(m_CellSize + m_CellSpacing) * r);
                cell.transform.localScale = Vector3.one;
                cell.data = m_GridData[r, c];
                cell.gridView = this;
                cell.defence = m_Defence;
                cell.gridStyle = m_GridStyle;
                // The cell gets its data, owner, defence flag and style before this refresh so it
                // draws from the new values.
                cell.Refresh(true);
                m_Cells[i] = cell;

            }
        }

        private void _SetupGridPlaceholder()
        {
            // Forces the placeholder into a centered square using its shorter side, so an 800 by
            // 600 area becomes 600 by 600.
            float size = Mathf.Min(m_CurrentGridPlaceholder.rect.width, m_CurrentGridPlaceholder.rect.height);
            m_CurrentGridPlaceholder.anchorMin = new Vector2(0.5f, 0.5f);   // centered
            m_CurrentGridPlaceholder.anchorMax = new Vector2(0.5f, 0.5f);   // centered
            m_CurrentGridPlaceholder.pivot = new Vector2(0.5f, 0.5f);   // centered
            m_CurrentGridPlaceholder.sizeDelta = new Vector2(size, size);

            // The outline placeholder copies the squared placeholder's centre anchors, pivot,
            // position and size, so outline points line up with the cells.
            m_OutlinePlaceholderRectTransform.anchorMin = m_CurrentGridPlaceholder.anchorMax;
            m_OutlinePlaceholderRectTransform.anchorMax = m_CurrentGridPlaceholder.anchorMax;
            m_OutlinePlaceholderRectTransform.pivot = m_CurrentGridPlaceholder.pivot;
            m_OutlinePlaceholderRectTransform.anchoredPosition = m_CurrentGridPlaceholder.anchoredPosition;
            m_OutlinePlaceholderRectTransform.sizeDelta = m_CurrentGridPlaceholder.sizeDelta;
        }

        private void _SetupShipLayer()
        {
            // Created on demand as a child of this view when no ship layer was assigned.
            if (m_ShipLayer == null)
            {
                GameObject newGameObject = new GameObject("ShipLayer", typeof(RectTransform));
                newGameObject.transform.SetParent(transform);
                newGameObject.transform.localScale = Vector3.one;

                m_ShipLayer = newGameObject.transform as RectTransform;
            }

            // Copies the placeholder's centred anchoring, pivot, position and size, so ship views
            // can use the same local coordinates as the cells.
            m_ShipLayer.anchorMin = m_CurrentGridPlaceholder.anchorMin;   // centered
            m_ShipLayer.anchorMax = m_CurrentGridPlaceholder.anchorMin;
            m_ShipLayer.pivot = m_CurrentGridPlaceholder.pivot;
            m_ShipLayer.anchoredPosition = m_CurrentGridPlaceholder.anchoredPosition;
            m_ShipLayer.sizeDelta = m_CurrentGridPlaceholder.sizeDelta;
        }

        private void _SetupSlightlyAboveCellLayer()
        {
            // this has to be above the grid outline placeholder, which is above the cell layer.
            if (m_SlightlyAboveCellLayer == null)
            {
                // Created on demand, like the ship and top layers.
                GameObject newGameObject = new GameObject("SlightlyAboveCellLayer", typeof(RectTransform));
                newGameObject.transform.SetParent(transform);
                newGameObject.transform.localScale = Vector3.one;

                m_SlightlyAboveCellLayer = newGameObject.transform as RectTransform;
                // A newly created layer is moved from the last child slot to the sibling index the
                // outline placeholder reports. The ship and top layers are set up after it and,
                // when created, are appended at the end, so they draw above it.
                m_SlightlyAboveCellLayer.SetSiblingIndex(m_OutlinePlaceholderRectTransform.GetSiblingIndex());
            }

            m_SlightlyAboveCellLayer.anchorMin = m_CurrentGridPlaceholder.anchorMin;   // centered
            m_SlightlyAboveCellLayer.anchorMax = m_CurrentGridPlaceholder.anchorMin;
            m_SlightlyAboveCellLayer.pivot = m_CurrentGridPlaceholder.pivot;
            m_SlightlyAboveCellLayer.anchoredPosition = m_CurrentGridPlaceholder.anchoredPosition;
            m_SlightlyAboveCellLayer.sizeDelta = m_CurrentGridPlaceholder.sizeDelta;
        }

        private void _SetupTopLayer()
        {
            if (m_TopLayer == null)
            {
                GameObject newGameObject = new GameObject("TopLayer", typeof(RectTransform));
                newGameObject.transform.SetParent(transform);
                newGameObject.transform.localScale = Vector3.one;

                m_TopLayer = newGameObject.transform as RectTransform;
            }

            // Aligned exactly like the ship layer, so content on it shares the cell coordinate
            // space.
            m_TopLayer.anchorMin = m_CurrentGridPlaceholder.anchorMin;   // centered
            m_TopLayer.anchorMax = m_CurrentGridPlaceholder.anchorMin;
            m_TopLayer.pivot = m_CurrentGridPlaceholder.pivot;
            m_TopLayer.anchoredPosition = m_CurrentGridPlaceholder.anchoredPosition;
            m_TopLayer.sizeDelta = m_CurrentGridPlaceholder.sizeDelta;
        }

        /// <summary>
        /// Rebuilds all grid decoration from the current layout results. Each extra renderer and
        /// label is created as a child of the main outline renderer, so the cleanup loop at the
        /// start removes everything the previous call created.
        /// </summary>
        private void _DrawGridOutline()
        {
            if (m_GridOutlineRenderer == null)
            {
                m_GridOutlineRenderer = m_OutlinePlaceholderRectTransform.GetComponent<UILineRenderer>();
            }

            List<Vector2[]> outlines = m_Layout.gridOutlines;

            // first destroy all the current child LINE renderers.
            for (int i = 0; i < m_GridOutlineRenderer.transform.childCount; i++)
            {
                Destroy(m_GridOutlineRenderer.transform.GetChild(i).gameObject);
            }

            // Grid outline rectangles.
            for (int i = 1; i < outlines.Count; i++)
            {
                UILineRenderer lineRenderer = CreateEmptyLineRenderer("GridOutline");

                lineRenderer.color = m_ActivePlayerGridColours.m_GridOutlineColour;
                lineRenderer.LineCaps = true;
                lineRenderer.LineList = false;
                lineRenderer.LineJoins = UILineRenderer.JoinType.Miter;
                lineRenderer.Points = outlines[i];
                lineRenderer.LineThickness = m_Layout.gridBorderOutlineThickness;
            }

            // Main Grid outline rectangle.
            m_GridOutlineRenderer.color = m_ActivePlayerGridColours.m_GridOutlineColour;
            m_GridOutlineRenderer.LineCaps = true;
            m_GridOutlineRenderer.LineList = false;
            m_GridOutlineRenderer.LineJoins = UILineRenderer.JoinType.Miter;
            m_GridOutlineRenderer.LineThickness = m_Layout.gridBorderOutlineThickness;
            // The layout must supply at least one outline, because index 0 is read
            // unconditionally.
            m_GridOutlineRenderer.Points = outlines[0];

            // Grid rulers (A-J along vertical and 1-10 along horizontal).
            if (m_Layout.gridRulers.Length > 0) {
                // Ruler markings.
                UILineRenderer gridRulersLineRenderer = CreateEmptyLineRenderer("GridRulersOutline");
                // With LineList on, the points are taken in pairs and each pair is drawn as a
                // separate segment, so a ruler holds many unconnected tick marks.
                gridRulersLineRenderer.LineList = true;
                gridRulersLineRenderer.LineCaps = false;
                gridRulersLineRenderer.color = new Color32(41, 41, 41, 255);
                gridRulersLineRenderer.LineThickness = m_Layout.gridRulersThickness;
                gridRulersLineRenderer.Points = m_Layout.gridRulers;

                if (m_Layout.gridSmallRulers.Length > 0)
                {
                    // Small (1/3) ruler markings.
                    UILineRenderer gridSmallRulersLineRenderer = CreateEmptyLineRenderer("GridSmallRulersOutline");
                    gridSmallRulersLineRenderer.LineList = true;
                    gridSmallRulersLineRenderer.LineCaps = false;
                    gridSmallRulersLineRenderer.color = new Color32(41, 41, 41, 255);
                    gridSmallRulersLineRenderer.LineThickness = m_Layout.gridSmallRulersThickness;
                    gridSmallRulersLineRenderer.Points = m_Layout.gridSmallRulers;
                }

                // Vertical rule labels.
                if (m_Layout.gridRulersLabelsV.Length > 0) {
                    for (int i = 0; i < m_Layout.gridRulersLabelsV.Length; i++) {
                        // Row labels are letters counted from character code 65, so i = 0 gives
                        // "A" and i = 9 gives "J".
                        string label = ((char)(65 + i)).ToString();

                        // The label prefab is loaded from Resources on every iteration, and each
                        // instance is parented to the outline renderer so the next redraw clears
                        // it.
                        Transform prefab = Resources.Load<Transform>("Grid/GridRulerLabel");
                        GameObject rulerLabelInstance = (GameObject)Instantiate(prefab.gameObject, m_GridOutlineRenderer.transform);

                        TextMeshProUGUI rulerText = rulerLabelInstance.GetComponent<TextMeshProUGUI>();
                        rulerText.text = label;
                        // Font size scales linearly with the cell size set in _LayoutCells, so
                        // this needs a layout pass to have run first.
                        rulerText.fontSize = 0.2535211f * cellSize;
                        // Row labels are as wide as the ruler and as tall as a cell; column labels
                        // below swap these two dimensions.
                        rulerText.rectTransform.sizeDelta = new Vector2(m_Layout.gridRulersLabelSize, m_Layout.cellSize);
                        rulerText.rectTransform.anchoredPosition = m_Layout.gridRulersLabelsV[i];
                    }
                }

                // Horizontal rule labels.
                if (m_Layout.gridRulersLabelsH.Length > 0) {
                    for (int i = 0; i < m_Layout.gridRulersLabelsH.Length; i++) {
                        // Column labels are 1-based numbers: i = 0 gives "1".
                        string label = (i + 1).ToString();

                        Transform prefab = Resources.Load<Transform>("Grid/GridRulerLabel");
                        GameObject rulerLabelInstance = (GameObject)Instantiate(prefab.gameObject, m_GridOutlineRenderer.transform);

                        TextMeshProUGUI rulerText = rulerLabelInstance.GetComponent<TextMeshProUGUI>();
                        rulerText.text = label;
                        rulerText.fontSize = 0.2535211f * cellSize;
                        rulerText.rectTransform.sizeDelta = new Vector2(m_Layout.cellSize, m_Layout.gridRulersLabelSize);
                        rulerText.rectTransform.anchoredPosition = m_Layout.gridRulersLabelsH[i];
                    }
                }
            }
            

            // Cell board patterns.
            if (m_Layout.cellPattern.Length > 0) {
                UILineRenderer gridCellPatternLineRenderer = CreateEmptyLineRenderer("GridCellPattern");
                gridCellPatternLineRenderer.color = m_ActivePlayerGridColours.m_CellPatternColour;
                gridCellPatternLineRenderer.LineList = true;
                gridCellPatternLineRenderer.LineThickness = m_Layout.cellPatternThickness;
                gridCellPatternLineRenderer.LineCaps = true;
                gridCellPatternLineRenderer.Points = m_Layout.cellPattern;
            }

            // Cell board outlines.
            if (m_Layout.cellOutline.Length > 0) {
                UILineRenderer gridCellOutlineLineRenderer = CreateEmptyLineRenderer("GridCellOutline");
                gridCellOutlineLineRenderer.color = m_ActivePlayerGridColours.m_GridCellOutlineColour;
                gridCellOutlineLineRenderer.LineList = true;
                gridCellOutlineLineRenderer.LineThickness = m_Layout.cellOutlineThickness;
                gridCellOutlineLineRenderer.LineCaps = true;
                gridCellOutlineLineRenderer.Points = m_Layout.cellOutline;
            }

            // Cell board crosshairs.
            if (m_Layout.cellCrosshairs.Length > 0) {
                UILineRenderer gridCellCrosshairsLineRenderer = CreateEmptyLineRenderer("GridCellCrosshairs");
                gridCellCrosshairsLineRenderer.color = m_ActivePlayerGridColours.m_GridCellOutlineColour;
                gridCellCrosshairsLineRenderer.LineList = true;
                gridCellCrosshairsLineRenderer.LineThickness = m_Layout.cellCrosshairThickness;
                gridCellCrosshairsLineRenderer.LineCaps = true;
                gridCellCrosshairsLineRenderer.Points = m_Layout.cellCrosshairs;
            }
        }

        /// <summary>
        /// Makes a child that stretches over the whole outline renderer (anchors 0 to 1, zero
        /// offsets), so its points share the parent's coordinate space.
        /// </summary>
        private UILineRenderer CreateEmptyLineRenderer(string name = "outline")
        {
            GameObject newGameObject = new GameObject(name, typeof(RectTransform));
            newGameObject.transform.SetParent(m_GridOutlineRenderer.transform);

            RectTransform rt = newGameObject.transform as RectTransform;
            rt.localScale = Vector3.one;
            rt.anchorMin = new Vector2(0, 0);
            rt.anchorMax = new Vector2(1, 1);
            rt.offsetMin = new Vector2(0, 0);
            rt.offsetMax = new Vector2(0, 0);

            UILineRenderer newLineRenderer = newGameObject.AddComponent<UILineRenderer>();
            newLineRenderer.color = m_GridOutlineRenderer.color;
            newLineRenderer.LineJoins = UILineRenderer.JoinType.Miter;
            // Raycasts are turned off so the lines never catch clicks meant for the cells
            // underneath.
            newLineRenderer.raycastTarget = false;

            return newLineRenderer;
        }


        // Public Instance API //
        public void Construct(int id, bool defence, GamePlayer player)
        {
            // Entry point that must run before any other method, since it binds the player, grid
            // data, bounds and cell array the rest reads.
            attachmentFactory = new UIGridAttachmentFactory(this);

            m_Id = id;

            m_Player = player;
            m_GridData = player.grid;
            m_Defence = defence;

            m_GridBounds = m_GridData.bounds;

            m_Cells = new UICellView[m_GridBounds.w * m_GridBounds.h];

            // Any GraphicRaycaster on this object is switched off here.
            GraphicRaycaster graphicRaycaster = GetComponent<GraphicRaycaster>();
            if (graphicRaycaster != null)
            {
                graphicRaycaster.enabled = false;
            }

            // Hands this view to the player object.
            m_Player.SetUIGridView(this);

            m_ActivePlayerGridColours = m_PlayerGridColours;
            if (!defence) {
                m_ActivePlayerGridColours = m_OpponentGridColours;
            }

            // Layout only happens if a placeholder is already assigned; otherwise
            // SetGridPlaceholder triggers it later. Unlike Redraw, the outline is only drawn when
            // an outline placeholder exists.
            if (m_CurrentGridPlaceholder != null)
            {
                _SetupGridPlaceholder();
                _LayoutCells();
                if (m_OutlinePlaceholderRectTransform != null)
                {
                    _DrawGridOutline();
                }
                _SetupSlightlyAboveCellLayer();
                _SetupShipLayer();
                _SetupTopLayer();
            }
        }

        /// <summary>
        /// Full rebuild in a fixed order: the placeholder must be squared before layout, layout
        /// must run before outlines because they read its results and the new cell size, and the
        /// layers copy the placeholder's final rect.
        /// </summary>
        public void Redraw()
        {
            _SetupGridPlaceholder();
            _LayoutCells();
            _DrawGridOutline();

            // Marks this placeholder as drawn, which clears the placeholder-changed condition
            // checked by Refresh and IsReady.
            m_PreviousGridPlaceholder = m_CurrentGridPlaceholder;

            _SetupSlightlyAboveCellLayer();
            _SetupShipLayer();
            _SetupTopLayer();

            if (m_PlayerFleet != null)
            {
                for (int i = 0; i < m_PlayerFleet.Length; i++)
                {
                    if (m_PlayerFleet[i] != null)
                    {
                        m_PlayerFleet[i].Refresh(true);
                    }
                }
            }

            // Every registered attachment, not only cell attachments, is asked to re-place itself
            // against the new layout.
            for (int i = 0; i < m_Attachments.Count; i++)
            {
                m_Attachments[i].UpdateLayout();
            }
        }

        /// <summary>
        /// Replaces any existing ship views and allocates one slot per ship in the player's fleet.
        /// Views are created up front only for the local player; for others the slots stay null
        /// until CreateShipView fills them.
        /// </summary>
        public void CreatePlayerFleet(bool localPlayer)
        {
            _ClearPlayerFleet();

            m_PlayerFleet = new UIPlayerShipView[m_Player.fleet.Length];

            if (localPlayer)
            {
                for (int i = 0; i < m_Player.fleet.Length; i++)
                {
                    GameObject g = new GameObject("Ship");
                    // Needs the ship layer, which Construct or Redraw set up, to exist already.
                    g.transform.parent = m_ShipLayer.transform;
                    g.transform.rotation = new Quaternion();
                    g.transform.localPosition = new Vector3();
                    g.transform.localScale = new Vector3(1, 1, 1);
                    UIPlayerShipView view = g.AddComponent<UIPlayerShipView>();
                    view.Init(this, m_Player.fleet[i]);
                    // New ship views start with input disabled and their fill hidden.
                    view.EnableInput(false);
                    view.ShowFill(false);
                    m_PlayerFleet[i] = view;
                }
            }
        }

        /// <summary>
        /// Destroys each existing ship view's object and nulls its slot; the array itself is
        /// replaced by the caller.
        /// </summary>
        private void _ClearPlayerFleet()
        {
            for (int i = 0; i < m_PlayerFleet.Length; i++)
            {

                if (m_PlayerFleet[i] != null)
                {
                    Destroy(m_PlayerFleet[i].gameObject);
                    m_PlayerFleet[i] = null;
                }
            }
        }

        /// <summary>
        /// Creates the view for a ship on first request and returns the cached view on every later
        /// call. The fleet index must fall inside the array CreatePlayerFleet allocated.
        /// </summary>
        public UIPlayerShipView CreateShipView(Ship ship)
        {
            int shipIndex = ship.fleetIndex;
            if (m_PlayerFleet[shipIndex] == null)
            {
                GameObject g = new GameObject("Ship");
                g.transform.parent = m_ShipLayer.transform;
                g.transform.rotation = new Quaternion();
                g.transform.localPosition = new Vector3();
                g.transform.localScale = new Vector3(1, 1, 1);
                UIPlayerShipView view = g.AddComponent<UIPlayerShipView>();
                view.Init(this, m_Player.fleet[shipIndex]);
                view.EnableInput(false);
                view.ShowFill(false);
                m_PlayerFleet[shipIndex] = view;
            }

            return m_PlayerFleet[shipIndex];
        }

        /// <summary>
        /// Destroys the cell views and drops the grid and player references. Refresh and IsReady
        /// read the player, so Construct has to run again before they are used.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < m_Cells.Length; i++)
            {
                if (m_Cells[i] != null)
                {
                    m_Cells[i].Destroy();
                }
            }

            m_GridData = null;
            m_Player = null;
        }

        /// <summary>
        /// Inverse of the row-major mapping in _LayoutCells; there is no range check, and the
        /// result is null where the grid has no cell.
        /// </summary>
        public UICellView GetCellView(int r, int c)
        {
            return m_Cells[r * m_GridBounds.w + c];
        }

        public ICellView GetCellByCoordinate(Coord coord)
        {
            for (int i = 0; i < m_Cells.Length; i++)
            {
                UICellView cell = m_Cells[i];
                // Linear scan comparing each cell's data id with the coordinate; returns null when
                // no cell matches.
                if (cell != null && cell.data.id == coord)
                {
                    return cell;
                }
            }

            return null;
        }

        /// <summary>
        /// Treats coord.x as the column and coord.y as the row, using the same step as
        /// _LayoutCells, and returns a point in the placeholder's local space.
        /// </summary>
        public Vector2 GetPositionForCoordinate(Coord coord)
        {
            Vector2 coordOffset = new Vector2(coord.x * (cellSize + m_CellSpacing), -coord.y * (cellSize + m_CellSpacing));
            Vector2 cellStartPos = new Vector2(m_CellStartPos.x, m_CellStartPos.y);

            return cellStartPos + coordOffset;
        }

        /// <summary>
        /// Same point as GetPositionForCoordinate, converted to world space through the current
        /// placeholder.
        /// </summary>
        public Vector2 GetWorldPositionForCoordinate(Coord coord)
        {
            Vector2 coordOffset = new Vector2(coord.x * (cellSize + m_CellSpacing), -coord.y * (cellSize + m_CellSpacing));
            Vector2 cellStartPos = new Vector2(m_CellStartPos.x, m_CellStartPos.y);

            return m_CurrentGridPlaceholder.TransformPoint((Vector3)(cellStartPos + (Vector2)coordOffset));
        }


        public Vector2 GetWorldCellStartPos()
        {
            Vector2 cellStartPosWorldSpace = (Vector2)m_CurrentGridPlaceholder.transform.TransformPoint(m_CellStartPos);
            return cellStartPosWorldSpace;
        }

        public Vector2 GetCellStartPos()
        {
            return (Vector2)m_CellStartPos;
        }

        /// <summary>
        /// Returns null at once for points outside this view's own rect; otherwise returns the
        /// first cell, in array order, whose enlarged rect contains the point.
        /// </summary>
        public ICellView GetCellByPosition(Vector2 worldPosition)
        {
            RectTransform gridTransform = transform as RectTransform;
            Vector3 positionInGridBounds = gridTransform.InverseTransformPoint(worldPosition);
            if (!gridTransform.rect.Contains(positionInGridBounds))
            {
                return null;
            }

            float spacingOffset = m_CellSpacing / 2;
            for (int i = 0; i < m_Cells.Length; i++)
            {
                if (m_Cells[i] != null)
                {
                    Vector3 positionInRectBounds = m_Cells[i].rectTransform.InverseTransformPoint(worldPosition);

                    Rect rect = m_Cells[i].rectTransform.rect;
                    // Each cell rect is enlarged by the cell spacing, and horizontally it reaches
                    // half the spacing past each side, so points in the gaps between cells still
                    // resolve to a cell.
                    rect.Set(rect.x - spacingOffset, rect.y + spacingOffset, rect.width + m_CellSpacing, rect.height + m_CellSpacing);
                    if (rect.Contains(positionInRectBounds))
                    {
                        return m_Cells[i];
                    }
                }
            }

            return null;
        }

        public UIPlayerShipCompartmentView GetShipCompartmentByPosition(Vector2 worldPosition) {
            RectTransform gridTransform = transform as RectTransform;
            Vector3 positionInGridBounds = gridTransform.InverseTransformPoint(worldPosition);
            if (!gridTransform.rect.Contains(positionInGridBounds))
            {
                return null;
            }

            // Compartments are gathered fresh on every call from the ship layer's children, so
            // newly added ships are found without registering them.
            UIPlayerShipCompartmentView[] shipCompartments = m_ShipLayer.GetComponentsInChildren<UIPlayerShipCompartmentView>();

            for (int i = 0; i < shipCompartments.Length; i++)
            {
                if (shipCompartments[i] != null)
                {
                    RectTransform compartmentRectTransform = shipCompartments[i].transform as RectTransform;
                    Vector3 positionInRectBounds = compartmentRectTransform.InverseTransformPoint(worldPosition);
                    // Each compartment is tested in its own local space, so rotated ship views are
                    // handled by the inverse transform.
                    if (compartmentRectTransform.rect.Contains(positionInRectBounds))
                    {
                        return shipCompartments[i];
                    }
                }
            }

            return null;
        }

       
        public void HandleCellClicked(UICellView cell)
        {
            lineDrawCount++;
            if (m_OutlinePoints != null)
            {
                List<Vector2> points = new List<Vector2>();
                for (int i = 0; i < lineDrawCount; i++)
                {
                    points.Add(m_OutlinePoints[i]);
                }

                m_GridOutlineRenderer.Points = points.ToArray();
            }

            // Passes the clicked cell to every subscriber; with none attached, nothing else
            // happens.
            if (OnCellClickedEvent != null)
            {
                OnCellClickedEvent(cell);
            }
        }

        // IView //
        public bool IsReady()
        {
            if (m_Player.grid.IsDirty || m_PreviousGridPlaceholder != m_CurrentGridPlaceholder)
            {
                return false;
            }

            for (int i = 0; i < m_Cells.Length; i++)
            {
                if (m_Cells[i] != null && !m_Cells[i].IsReady())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Redraws first when the placeholder changed, so the data refresh below works on freshly
        /// laid out cells.
        /// </summary>
        public void Refresh(bool instant)
        {
            if ((m_CurrentGridPlaceholder != null) && (m_PreviousGridPlaceholder != m_CurrentGridPlaceholder))
            {
                Redraw();
            }

            if (m_Player.grid.IsDirty)
            {
                // Bounds are re-read from the grid, and each cell slot with grid data gets the
                // current cell object.
                m_GridBounds = m_Player.grid.bounds;

                int numCells = m_GridBounds.h * m_GridBounds.w;
                for (int i = 0; i < numCells; i++)
                {
                    int r = i / m_GridBounds.w;
                    int c = i % m_GridBounds.w;

                    if (m_Player.grid[r, c] == null)
                    {
                        continue;
                    }

                    // This assumes a view already exists in every slot that has grid data.
                    m_Cells[i].data = m_Player.grid[r, c];
                    m_Cells[i].Refresh(instant);
                }

                for (int i = 0; i < m_PlayerFleet.Length; i++)
                {
                    if (m_PlayerFleet[i] != null)
                    {
                        // Ship views are rebound to the player's current ship objects by fleet
                        // index.
                        m_PlayerFleet[i].SetShip(m_Player.fleet[i]);
                    }
                }

                // Clearing the flag only after cells and ships are rebound means a dirty grid is
                // copied in exactly once.
                m_Player.grid.IsDirty = false;
            }

            // The fleet dirty flag is cleared only when this grid belongs to the local player.
            if (m_Player.playerId == GameController.Instance.GetGame().GetLocalPlayer().playerId && m_Player.FleetDirty)
            {
                m_Player.FleetDirty = false;
            }

            // Every cell and ship view is refreshed on each call; on a dirty pass the cells above
            // are refreshed twice.
            for (int i = 0; i < m_Cells.Length; i++)
            {
                if (m_Cells[i] != null)
                {
                    m_Cells[i].Refresh(instant);
                }
            }

            for (int i = 0; i < m_PlayerFleet.Length; i++)
            {
                if (m_PlayerFleet[i] != null)
                {
                    m_PlayerFleet[i].Refresh(instant);
                }
            }
        }

        public GridStyle GetStyle()
        {
            return m_GridStyle;
        }

        /// <summary>
        /// Only the defence flag changes; the colour set picked in Construct stays, and Redraw
        /// pushes the new flag into every cell through _LayoutCells.
        /// </summary>
        public void ForceDefensive()
        {
            m_Defence = true;
            Redraw();
        }
    }
}
