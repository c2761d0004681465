/*
 * Builds and places the UI for one ship on a UIGridView. Init stores the grid, the compartment
 * prefab and the style, then calls CreateModel and UpdateTransform. CreateModel makes a "model"
 * child with one compartment view per descriptor compartment plus an outline, and a separate
 * "icon" image sized to the ship's bounding box. m_State is a bit mask indexed by the State
 * values. The invalid bit picks the colours, and the floating bit stops UpdateTransform from
 * moving the view. A detached view keeps its own location and rotation in place of the ship's.
 * Refresh lays everything out again from the grid's current cell size and spacing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Battleship.UI;
using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.Style;

namespace Battleship.View
{
    public class UIPlayerShipView : MonoBehaviour, IView
    {
        /// <summary>
        /// Each value is a bit position, not a mask: the flag for a state is 1 &lt;&lt; value, so
        /// FLOATING (2) is mask 4 and INVALID (4) is mask 16.
        /// </summary>
        public enum State
        {
            ATTACHED    = 0,
            DETACHED    = 1,
            FLOATING    = 2,
            LOCKED      = 3,
            INVALID     = 4
        };

        /// <summary>
        /// A view built from a descriptor alone has no ship here, so code that reads m_Ship falls
        /// back to the view's own location and rotation or returns early.
        /// </summary>
        [SerializeField] private Ship           m_Ship;
        [SerializeField] private ShipDesc       m_ShipDesc;

        private GameObject  m_Model;

        private UILineRenderer m_Outline;
        private Image m_Image;

        private GridStyle          m_Style;
        private Transform          m_CompartmentPrefab;
        private UIGridView         m_Grid;

        /// <summary>
        /// The normalised outline from CreateModel, kept so _UpdateOutline can scale it again
        /// without recomputing it from the compartments.
        /// </summary>
        private LineUtils.Outline  m_CachedOutline;
        
        public GameObject shipIcon { get; private set; }

        public GameObject model { get { return m_Model; } }
        public Ship ship { get { return m_Ship; } }
        public ShipDesc shipDesc { get { return m_ShipDesc; } }
        public GridStyle style { get { return m_Style; } }
        public UIGridView gridView { get { return m_Grid; } }
        public int index { get { return m_Index; } }

        /// <summary>
        /// Tests a single bit. For example, with m_State = 4 only isFloating is true, and with 18
        /// (2 + 16) both isDetached and isInvalid are true.
        /// </summary>
        public bool isFloating { get { return (m_State & (1 << (int)State.FLOATING)) != 0; } }
        public bool isDetached { get { return (m_State & (1 << (int)State.DETACHED)) != 0; } }
        public bool isLocked { get { return (m_State & (1 << (int)State.LOCKED)) != 0; } }
        public bool isInvalid { get { return (m_State & (1 << (int)State.INVALID)) != 0; } }
        public bool isVisible { get { return this.gameObject.activeSelf; } }

        private Coord m_Location;
        public Coord location { get { return m_Location; } }

        private Coord.Rotation m_Rotation;
        public Coord.Rotation rotation { get { return m_Rotation; } }

        public List<UIPlayerShipCompartmentView> m_Compartments = new List<UIPlayerShipCompartmentView>();

        /// <summary>
        /// The starting value 1 is bit 0, the ATTACHED position, so none of the four getters
        /// reports true until a setter or Detach changes the mask.
        /// </summary>
        private int m_State = (int)State.DETACHED;

        private int m_Index;

        /// <summary>
        /// Degrees indexed by the integer value of Coord.Rotation. UpdateTransform negates them, so
        /// the lookup needs a rotation value from 0 to 3.
        /// </summary>
        private static int[] s_Rotation = new int[]
        {
            0, 90, 180, 270
        };

        /// <summary>
        /// Pairs compartment view i with the ship's compartment i, relying on CreateModel having
        /// added the views in descriptor order. It returns null when no compartment id equals the
        /// coordinate, and it needs a ship, so views built from a descriptor alone cannot use it.
        /// </summary>
        public UIPlayerShipCompartmentView this[Coord coord]
        {
            get
            {
                for (int i = 0; i < m_Compartments.Count; i++)
                {
                    if (this.ship[i].id == coord)
                        return m_Compartments[i];
                }

                return null;
            }
        }

        /// <summary>
        /// Anchors at the centre and steps cell plus spacing per coordinate, with y negated so grid
        /// rows go down the screen. For example, with cell 50 and spacing 4, coordinate (2,1) lands
        /// at (108, -54).
        /// </summary>
        private UIPlayerShipCompartmentView CreateCompartment(Coord coordinate)
        {
            GameObject compartmentObj = Instantiate(m_CompartmentPrefab, m_Model.transform).gameObject;
            RectTransform rt = compartmentObj.GetComponent<RectTransform>();
            float cell = m_Grid.cellSize;
            float spacing = m_Grid.cellSpacing;
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(cell, cell);
            rt.localPosition = new Vector3(coordinate.x * (cell + spacing), -coordinate.y * (cell+spacing), 0);
            return compartmentObj.GetComponent<UIPlayerShipCompartmentView>();
        }

        /// <summary>
        /// Uses the same layout as CreateCompartment but reads the coordinate through the stored
        /// compartment index. This lets Refresh resize existing squares without creating them
        /// again.
        /// </summary>
        private void _UpdateCompartmentGeometry(UIPlayerShipCompartmentView compartmentView)
        {
            RectTransform rt = compartmentView.gameObject.GetComponent<RectTransform>();
            float cell = m_Grid.cellSize;
            float spacing = m_Grid.cellSpacing;
            Coord coordinate = m_ShipDesc[compartmentView.compartmentIndex].id;
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(cell, cell);
            rt.localPosition = new Vector3(coordinate.x * (cell + spacing), -coordinate.y * (cell + spacing), 0);
        }

        private void _UpdateCompartmentsGeometry()
        {
            for (int i = 0; i < m_Compartments.Count; i++)
            {
                _UpdateCompartmentGeometry(m_Compartments[i]);
            }
        }

        /// <summary>
        /// Skips the work when CreateModel has not yet made an outline. Otherwise it scales the
        /// cached outline again for the current cell size and spacing.
        /// </summary>
        private void _UpdateOutline()
        {
            if (m_Outline != null)
            {
                m_Outline.transform.localPosition = Vector2.zero;

                float thickness = m_Grid.layout.cellCrosshairThickness;
                m_Outline.Points = m_CachedOutline.Offset(Vector2.zero, m_Grid.cellSize, m_Grid.cellSpacing, 0.0f);
                m_Outline.LineThickness = thickness;
            }
        }

        /// <summary>
        /// Exits when neither a ship nor a descriptor is set. The model, icon and outline objects
        /// are created only on the first call. Each call reloads the sprite, rebuilds the
        /// compartments, recomputes the outline points and reapplies the colours. It reads m_Grid
        /// throughout, so an Init overload must have set the grid first.
        /// </summary>
        private void CreateModel()
        {
            if (m_Ship == null && m_ShipDesc == null)
                return;

            if (m_Model == null)
            {
                m_Model = new GameObject("model");
                m_Model.transform.SetParent(this.transform);
                m_Model.transform.localPosition = new Vector3();
                m_Model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                m_Model.transform.localRotation = new Quaternion();
            }
            
            // The icon lives under this transform rather than under the model, so it is not
            // affected by ShowFill, and it is created only once, guarded by m_Image.
            if (m_Image == null)
            {
                GameObject goIcon = new GameObject("icon", new System.Type[] { typeof(RectTransform) });
                shipIcon = goIcon;
                goIcon.transform.SetParent(this.transform);
                goIcon.transform.localPosition = new Vector3();
                goIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                goIcon.transform.localRotation = new Quaternion();
                RectTransform rt = goIcon.transform as RectTransform;

                Coord min, max;
                m_ShipDesc.CalculateMinMaxCoord(out min, out max);

                // Works out the bounding box in cells and finds its centre in UI units. For
                // example, with min (0,0), max (2,0), cell 50 and spacing 4: w=3 and h=1 give a
                // size of 150x50, minPos is (-25,-25), maxPos is (133,25), and the centre comes to
                // (54,0), on the middle compartment.
                int w = max.x - min.x + 1, h = max.y - min.y + 1;
                rt.sizeDelta = new Vector2(w * m_Grid.cellSize, h * m_Grid.cellSize);

                float cellWithSpacing = m_Grid.cellSize + m_Grid.cellSpacing;
                float halfCell = m_Grid.cellSize / 2.0f;

                Vector2 minPos = new Vector2((min.x * cellWithSpacing) - halfCell, (min.y * cellWithSpacing) - halfCell);
                Vector2 maxPos = new Vector2((max.x * cellWithSpacing) + halfCell, (max.y * cellWithSpacing) + halfCell);

                Vector2 centrePos = minPos + ((maxPos - minPos) / 2.0f);
                centrePos.y = -centrePos.y;

                rt.anchoredPosition = centrePos;

                m_Image = goIcon.AddComponent<Image>();
                m_Image.raycastTarget = false;
            }

            // The sprite name is the descriptor id in upper case with a fixed suffix.
            m_Image.sprite = ResourceManager.LoadShipTexture(m_ShipDesc.id.ToUpper() + "_UI");

            // When no sprite is found, alpha 0 keeps the Image from drawing its plain rectangle.
            if (m_Image.sprite == null)
            {
                m_Image.color = new Color32(255, 0, 0, 0);
            }

            ShipCompartmentDesc[] shipCompartmentDescs = m_ShipDesc.compartments;

            // Destroys earlier compartment objects before clearing the list, so a rebuild leaves
            // only the new ones under the model.
            for (int i = 0; i < m_Compartments.Count; i++)
            {
                if (m_Compartments[i] != null)
                    UnityEngine.Object.Destroy(m_Compartments[i].gameObject);
            }
            m_Compartments.Clear();

            // The loop index becomes the compartment index, which ties each view to its descriptor
            // entry and to the ship's compartment at the same index.
            for(int i = 0; i < shipCompartmentDescs.Length; i++)
            {
                Coord compartmentCoord = shipCompartmentDescs[i].id;
                
                UIPlayerShipCompartmentView compartmentView = CreateCompartment(compartmentCoord);
                compartmentView.Init(this, i);
                
                m_Compartments.Add(compartmentView);
            }

            if(m_Outline == null)
            {
                GameObject goOutline = new GameObject("outline");
                goOutline.transform.parent = m_Model.transform;
                goOutline.transform.localPosition = Vector2.zero;
                goOutline.transform.localScale = Vector3.one;
                goOutline.transform.localRotation = new Quaternion();

                m_Outline = goOutline.AddComponent<UILineRenderer>(); 
            }

            float thickness = m_Grid.layout.cellCrosshairThickness;

            Coord[] shipCompCoords = new Coord[m_ShipDesc.compartments.Length];
            for (int i = 0; i < shipCompCoords.Length; i++)
                shipCompCoords[i] = m_ShipDesc.compartments[i].id;

            // Only the first outline returned is drawn and cached, so a shape that yields several
            // outlines shows just that one.
            LineUtils.Outline[] lineSegments = LineUtils.CreateNormalisedOutline(shipCompCoords);
            m_Outline.Points = lineSegments[0].Offset(Vector2.zero, m_Grid.cellSize, m_Grid.cellSpacing, 0.0f);

            m_Outline.color = m_Style.m_ShipOutlineColour;
            m_Outline.LineThickness = thickness;
            m_Outline.LineCaps = true;
            m_Outline.LineJoins = UILineRenderer.JoinType.Miter;

            // _UpdateOutline offsets this cached outline again when the grid's cell metrics
            // change.
            m_CachedOutline = lineSegments[0];

            _UpdateColour();
        }

        /// <summary>
        /// The lock bit is mask 8. _UpdateColour does not read it, so locking leaves the colours as
        /// they are.
        /// </summary>
        public void SetLocked(bool locked)
        {
            if (locked)
                m_State |= 1 << (int)State.LOCKED;
            else
                m_State &= ~(1 << (int)State.LOCKED);

            _UpdateColour();
        }

        /// <summary>
        /// Colours come from the grid's active player colours, and only the invalid flag changes
        /// them. It needs the outline, so CreateModel must have run first.
        /// </summary>
        private void _UpdateColour()
        {
            Color fillColour = m_Grid.activePlayerColours.m_ShipFillColour;
            Color outlineColour = m_Grid.activePlayerColours.m_ShipOutlineColour;

            if (isInvalid)
            {
                fillColour = m_Grid.activePlayerColours.m_InvalidShipFillColour;
                outlineColour = m_Grid.activePlayerColours.m_InvalidShipOutlineColour;
            }

            _SetColour(fillColour);
            m_Outline.color = outlineColour;
        }

        private void _SetColour(Color colour)
        {
            for (int i = 0; i < m_Compartments.Count; i++)
            {
                m_Compartments[i].SetColour(colour);
            }
        }

        public void EnableInput(bool enable)
        {
            for(int i = 0; i < m_Compartments.Count; i++)
            {
                m_Compartments[i].EnableInput(enable);
            }
        }

        public void TriggerDeploySplash()
        {
            for(int i = 0; i < m_Compartments.Count; i++)
            {
                m_Compartments[i].TriggerSplash();
            }
        }

        public void SetScale(float scaleMult)
        {
            this.transform.localScale = Vector3.one * scaleMult;
        }

        public void EnableRender(bool render)
        {
            this.gameObject.SetActive(render);
        }

        #region Detach/attach
        /// <summary>
        /// Sets the detached bit (mask 2) and copies the ship's current location and rotation.
        /// Later calls to SetLocation and SetRotation then move only this view while the ship keeps
        /// its own values. Without a ship, the earlier location and rotation are kept.
        /// </summary>
        public void Detach()
        {
            m_State |= 1 << (int)State.DETACHED;

            if(m_Ship != null)
            {
                m_Location = m_Ship.location;
                m_Rotation = m_Ship.rotation;
            }

            UpdateTransform();
        }

        /// <summary>
        /// Clearing the floating bit lets UpdateTransform apply the new location straight away. A
        /// view with a ship shows this location only while detached.
        /// </summary>
        public void SetLocation(Coord coord)
        {
            m_State &= ~(1 << (int)State.FLOATING);
            m_Location = coord;
            UpdateTransform();
        }

        /// <summary>
        /// Repeats CreateModel's icon sizing and centring so the icon follows changes to the grid's
        /// cell size and spacing.
        /// </summary>
        void _UpdateImage()
        {
            if (m_Image != null)
            {
                RectTransform rt = m_Image.transform as RectTransform;

                Coord min, max;
                m_ShipDesc.CalculateMinMaxCoord(out min, out max);

                int w = max.x - min.x + 1, h = max.y - min.y + 1;
                rt.sizeDelta = new Vector2(w * m_Grid.cellSize, h * m_Grid.cellSize);

                float cellWithSpacing = m_Grid.cellSize + m_Grid.cellSpacing;
                float halfCell = m_Grid.cellSize / 2.0f;

                Vector2 minPos = new Vector2((min.x * cellWithSpacing) - halfCell, (min.y * cellWithSpacing) - halfCell);
                Vector2 maxPos = new Vector2((max.x * cellWithSpacing) + halfCell, (max.y * cellWithSpacing) + halfCell);

                Vector2 centrePos = minPos + ((maxPos - minPos) / 2.0f);
                centrePos.y = -centrePos.y;

                rt.anchoredPosition = centrePos;
            }
        }
        #endregion

        #region IView
        /// <summary>
        /// Each step reads the grid's current cell size and spacing, so calling this after the grid
        /// is resized lays out the squares, outline, icon and position again.
        /// </summary>
        public void Refresh(bool instant)
        {
            for (int i = 0; i < m_Compartments.Count; i++)
            {
                m_Compartments[i].Refresh(instant);
            }
            _UpdateCompartmentsGeometry();
            _UpdateOutline();
            _UpdateImage();
            UpdateTransform();
        }

        /// <summary>
        /// Rebuilds the model only when there was no ship before or the id differs. The descriptor
        /// is always taken from the new ship, and the ship must not be null, because its id is read
        /// first.
        /// </summary>
        public void SetShip(Ship ship)
        {
            bool changed = m_Ship == null || m_Ship.id != ship.id;

            m_Ship = ship;
            m_ShipDesc = m_Ship.descriptor;

            if(changed)
            {
                this.CreateModel();
            }

            UpdateTransform();
        }

        /// <summary>
        /// True for an empty compartment list; otherwise true once every compartment reports ready.
        /// </summary>
        public bool IsReady()
        {
            for (int i = 0; i < m_Compartments.Count; i++)
            {
                if (!m_Compartments[i].IsReady())
                    return false;
            }
            return true;
        }

        public void Destroy()
        {
            for (int i = 0; i < m_Compartments.Count; i++)
            {
                m_Compartments[i].Destroy();
            }
        }
        #endregion

        /// <summary>
        /// Like SetLocation, it clears floating so the new rotation is applied at once.
        /// </summary>
        public void SetRotation(Coord.Rotation rotation)
        {
            m_State &= ~(1 << (int)State.FLOATING);
            m_Rotation = rotation;
            UpdateTransform();
        }

        /// <summary>
        /// Hides only the compartment squares; the outline and the icon stay as they are.
        /// </summary>
        public void ShowFill(bool show)
        {
            for(int i = 0; i < m_Compartments.Count; i++)
            {
                m_Compartments[i].gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Needs CreateModel to have made the outline first.
        /// </summary>
        public void ShowOutline(bool show)
        {
            m_Outline.gameObject.SetActive(show);
        }

        public void Init(UIGridView grid, Ship ship)
        {
            m_Grid = grid;
            m_CompartmentPrefab = grid.m_ShipCompartmentPrefab;
            m_Style = grid.gridStyle;
            m_Ship = ship;
            m_ShipDesc = ship.descriptor;
            this.CreateModel();
            UpdateTransform();
        }

        /// <summary>
        /// Makes a view with no ship. Its position comes from m_Location and m_Rotation, which
        /// start at their default values until SetLocation or SetRotation is called.
        /// </summary>
        public void Init(UIGridView grid, ShipDesc shipDesc, int index)
        {
            m_Grid = grid;
            m_CompartmentPrefab = grid.m_ShipCompartmentPrefab;
            m_Style = grid.gridStyle;
            m_ShipDesc = shipDesc;
            m_Index = index;
            this.CreateModel();
            UpdateTransform();
        }

        /// <summary>
        /// Shares the other view's grid, prefab, style and Ship object but builds its own model.
        /// The index is taken from the ship's fleet index, so the other view must have a ship.
        /// </summary>
        public void Init(UIPlayerShipView other)
        {
            m_Grid = other.m_Grid;
            m_CompartmentPrefab = other.m_CompartmentPrefab;
            m_Style = other.m_Style;
            m_Ship = other.m_Ship;
            m_ShipDesc = m_Ship.descriptor;
            m_Index = m_Ship.fleetIndex;
            this.CreateModel();
            UpdateTransform();
        }

        /// <summary>
        /// Uses this view's own location and rotation, which match the ship only if Detach copied
        /// them or they were set to the same values.
        /// </summary>
        public Ship CreateTempShip(int fleetIndex)
        {
            Ship tempShip = ShipDesc.CreateShipInstance(fleetIndex, m_ShipDesc);
            tempShip.location = m_Location;
            tempShip.rotation = m_Rotation;
            return tempShip;
        }

        /// <summary>
        /// The invalid bit (mask 16) is what makes _UpdateColour switch to the invalid fill and
        /// outline colours.
        /// </summary>
        public void SetValid(bool valid)
        {
            if (valid)
                m_State &= ~(1 << (int)State.INVALID);
            else
                m_State |= 1 << (int)State.INVALID;

            _UpdateColour();
        }

        /// <summary>
        /// While the floating bit is set, UpdateTransform leaves the transform alone, so the caller
        /// can move it freely. SetLocation and SetRotation clear the bit.
        /// </summary>
        public void SetFloating(bool floating)
        {
            if (floating)
                m_State |= 1 << (int)State.FLOATING;
            else
                m_State &= ~(1 << (int)State.FLOATING);

            _UpdateColour();
        }

        /// <summary>
        /// With a ship, the view uses its own location and rotation while detached and the ship's
        /// otherwise; without a ship it always uses its own. The angle is negated, so rotation 1
        /// gives z = -90, a quarter turn clockwise on screen.
        /// </summary>
        public void UpdateTransform()
        {
            if (isFloating)
                return;

            if (m_Ship != null)
            {
                Coord shipCoord = isDetached ? m_Location : m_Ship.location;
                Vector2 position = m_Grid.GetPositionForCoordinate(shipCoord);
                this.transform.localPosition = new Vector3(position.x, position.y, 0.0f);

                Coord.Rotation shipRotation = isDetached ? m_Rotation : m_Ship.rotation;
                this.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -s_Rotation[(int)shipRotation]);
            }
            else
            {
                Coord shipCoord = m_Location;
                Vector2 position = m_Grid.GetPositionForCoordinate(shipCoord);
                this.transform.localPosition = new Vector3(position.x, position.y, 0.0f);

                Coord.Rotation shipRotation = m_Rotation;
                this.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -s_Rotation[(int)shipRotation]);
            }
        }

        /// <summary>
        /// Creates a bare view under the parent with identity rotation, zero position and unit
        /// scale. An Init overload must follow before the view can draw or be positioned.
        /// </summary>
        public static UIPlayerShipView Create(RectTransform parent)
        {
            GameObject go = new GameObject("Ship", new System.Type[] { typeof(RectTransform) });
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(parent.transform);
            rt.rotation = new Quaternion();
            rt.localPosition = new Vector3();
            rt.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            return go.AddComponent<UIPlayerShipView>();
        }
    }
}
