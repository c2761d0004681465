/*
 * Runs fleet placement on the player's own grid. Enter builds a dock of slots and one hidden ship
 * view per fleet ship, then places five ships at random. Each frame Update re-checks placements
 * and reads the pointer: a press picks up a ship from the grid or the dock, a long hold or a move
 * becomes a drag that snaps to the cell under the pointer or floats off the grid, and a release
 * without a drag turns the ship a quarter turn about the grabbed compartment. Exit makes every
 * ship that is not docked part of the player's fleet, attaches it to the grid and destroys the
 * views. Index i in m_Ships and m_Slots names the same fleet ship throughout.
 */
using System.Collections.Generic;

using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.Data.Logic;
using Battleship.View;
using Battleship.View.Deploy;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.GameLogic.Player.States
{
    public class HDeployFleetState : PlayerState
    {
        /// <summary>
        /// Becomes true once a hold lasts over 0.5 s, the pointer moves more than 10 pixels, or it
        /// reaches a cell other than the grabbed one; until then a release counts as a tap that
        /// rotates the ship.
        /// </summary>
        private bool m_Dragging;

        private float m_DragTime;
        /// <summary>
        /// Grid cell under the grabbed compartment at press time, compared against later cells to
        /// detect a drag.
        /// </summary>
        private Coord m_DragCoord = default(Coord);
        /// <summary>
        /// Grabbed compartment's coordinate in the ship's unrotated frame; (0,0) when the ship is
        /// taken from the dock.
        /// </summary>
        private Coord m_Offset = new Coord(0, 0);

        /// <summary>
        /// Screen position at press, used for the 10-pixel movement test.
        /// </summary>
        private Vector3 m_MousePosition = default(Vector2);

        private List<UIPlayerShipView> m_Ships = new List<UIPlayerShipView>();
        /// <summary>
        /// Null whenever no ship is held; Reset clears it after every release that acted on a ship.
        /// </summary>
        private UIPlayerShipView m_SelectedShip;

        private PlayerDeployView m_Slots;

        public HDeployFleetState(Game game, GamePlayer player) : base(game, player)  {}

        public override void Enter()
        {
            base.Enter();

            // This cast assumes the player's grid view is a UIGridView, which supplies the
            // transform and the slot prefab.
            UIGridView playerGridview = (UIGridView)m_Player.UIGridView;

            FleetDesc fleetDesc = DataStore.LoadFleetDesc(m_Player.fleetDescId);
            ShipDesc[] shipDescs = fleetDesc.allShips;

            m_Ships.Clear();

            m_Slots = PlayerDeployView.Create(playerGridview.transform, playerGridview.m_DeployShipSlotPrefab);
            m_Slots.Init(m_Player, m_Game.GameModifiers.DynamicAbilityCosts);

            // Ship i is built from slot i's descriptor so the two lists share indexes.
            for(int i = 0; i < shipDescs.Length; ++i) {
                UIPlayerShipView ship = UIPlayerShipView.Create(playerGridview.m_ShipLayer);
                ship.Init(playerGridview, m_Slots[i].shipDesc, i);
                ship.Detach();
                ship.EnableRender(false);
                m_Ships.Add(ship);
            }

            Reset();

            // Auto deploy runs before HighlightErrors so the first frame already shows which
            // placements are valid.
            PerformAutoDeploy();
            HighlightErrors();
        }

        /// <summary>
        /// Each ship on the grid is checked against the grid and every other placed ship, and a
        /// result of 0 marks it valid. Temporary ships carry their list index as fleet index so
        /// each result maps back to m_Ships. Docked ships are skipped and keep their last flag.
        /// </summary>
        public void HighlightErrors() {
            List<Ship> deployed = new List<Ship>();
            for(int i = 0; i < m_Ships.Count; ++i) {
                if(!m_Slots[i].shipIsDocked) {
                    deployed.Add(m_Ships[i].CreateTempShip(i));
                }
            }
            Ship[] ships = deployed.ToArray();

            for(int i = 0; i < ships.Length; ++i) {
                int result = GridLogic.ShipPositionValid(m_Player.grid, ships[i], ships);
                m_Ships[ships[i].fleetIndex].SetValid(result == 0);
            }
        }

        /// <summary>
        /// Returns the slot owning the first collider on the "Ship" layer that the screen ray hits,
        /// or null when nothing on that layer is hit.
        /// </summary>
        public static PlayerShipSlot GetShipSlotByScreenPosition(Camera camera, Vector2 position) {
            Ray ray = camera.ScreenPointToRay(position);
            RaycastHit hit;
            int layer = LayerMask.GetMask("Ship");
            if(Physics.Raycast(ray, out hit, float.MaxValue, layer)) {
                GameObject collisionObject = hit.collider.gameObject;
                PlayerShipSlot slot = collisionObject.GetComponentInParent<PlayerShipSlot>();
                if(slot != null) {
                    return slot;
                }
            }
            return null;
        }

        /// <summary>
        /// Casts a ray from the pointer's point on the near clip plane, away from the camera, onto
        /// the plane y = 0, then converts the hit to the grid view's local space. If the ray never
        /// meets the plane the zero vector is returned.
        /// </summary>
        private Vector3 GetMousePosition() {
            Vector2 screenPosition = Input.mousePosition;
            Camera mainCam = GameController.Instance.MainCamera;
            Plane plane = new Plane(new Vector3(0.0f, 1.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
            Vector3 pointOnMousePlane = mainCam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, mainCam.nearClipPlane));
            Ray ray = new Ray(pointOnMousePlane, pointOnMousePlane - mainCam.transform.position);
            float enter;
            if(plane.Raycast(ray, out enter)) {
                Vector3 point = ray.GetPoint(enter);   
                Debug.DrawLine(mainCam.transform.position, point);
                UIGridView playerGridView = (UIGridView)m_Player.UIGridView;
                point = playerGridView.transform.InverseTransformPoint(point);
                return point;
            }
            return default(Vector3);
        }

        public override bool Update()
        {
            // Validity is refreshed every frame, so dragged or rotated ships update their error
            // display at once.
            HighlightErrors();
            m_Slots.UpdateLabels();

            if(Input.GetMouseButtonDown(0)) {
                m_MousePosition = Input.mousePosition;
                // For a ship already on the grid, the grabbed compartment's world cell is its
                // location plus the rotated offset.
                PlayerShipCompartmentView compartment = Utils.GetShipCompartmentByScreenPosition(GameController.Instance.MainCamera, Input.mousePosition);
                if(compartment != null && compartment.shipView != null) {
                    m_SelectedShip = compartment.shipView;
                    m_Offset = compartment.shipView.shipDesc[compartment.compartmentIndex].id;
                    m_DragCoord = compartment.shipView.location + compartment.shipView.rotation * m_Offset;
                }

                // Checked after the compartment test, so when both hit, the docked ship wins and
                // the offset resets to (0,0); the ship leaves its slot and appears floating at the
                // pointer.
                PlayerShipSlot slot = GetShipSlotByScreenPosition(GameController.Instance.MainCamera, Input.mousePosition);
                if(slot != null && slot.shipIsDocked) {
                    m_Offset = new Coord(0, 0);
                    int index = slot.index;
                    m_SelectedShip = m_Ships[index];
                    m_SelectedShip.SetFloating(true);
                    m_SelectedShip.EnableRender(true);
                    slot.SetDocked(false);
                    m_SelectedShip.transform.localPosition = GetMousePosition();
                }
            }
            
            if(Input.GetMouseButton(0) && m_SelectedShip != null) {
                m_DragTime += Time.deltaTime;

                if(!m_Dragging) {
                    if(m_DragTime > 0.5f) {
                        m_Dragging = true;
                    }

                    // sqrMagnitude above 100 means the pointer has moved more than 10 pixels from
                    // the press.
                    if((m_MousePosition - Input.mousePosition).sqrMagnitude > 100f) {
                        m_Dragging = true;
                    }
                
                    Cell cell = Utils.GetCellByScreenPosition(GameController.Instance.MainCamera, Input.mousePosition);
                    if(cell != null && cell.id != m_DragCoord) {
                        m_Dragging = true;
                    }
                }         

                // Over a cell, the ship snaps so the grabbed compartment sits on that cell:
                // pointer cell (6,4) with a rotated offset of (2,0) puts the ship's origin at
                // (4,4). Off the grid, its slot is marked docked and the ship floats at the
                // pointer, shifted by the rotated offset with x negated.
                if(m_Dragging) {
                    Cell cell = Utils.GetCellByScreenPosition(GameController.Instance.MainCamera, Input.mousePosition);
                    if(cell != null) {
                        Coord coord = cell.id;
                        Coord remap = coord - (m_SelectedShip.rotation * m_Offset);
                        m_SelectedShip.SetLocation(remap);
                        m_SelectedShip.SetFloating(false);
                        m_SelectedShip.EnableRender(true);
                        m_Slots[m_SelectedShip.index].SetDocked(false);
                    }
                    else {
                        Coord rotOffset = m_SelectedShip.rotation * m_Offset;
                        m_Slots[m_SelectedShip.index].SetDocked(true);
                        m_SelectedShip.SetFloating(true);
                        m_SelectedShip.transform.localPosition = GetMousePosition() + new Vector3(-rotOffset.x, rotOffset.y);
                    }
                }
            }

            // After a drag, a ship released off the grid is hidden and returns to its slot; a ship
            // released on the grid stays where it snapped.
            if(Input.GetMouseButtonUp(0)) {
                if(m_Dragging) {
                    if(m_SelectedShip != null && m_SelectedShip.isFloating) {
                        int index = m_SelectedShip.index;
                        m_SelectedShip.EnableRender(false);
                        m_Slots[index].SetDocked(true);
                    }
                    Reset();
                }
                else if(m_SelectedShip != null) {
                    // A tap steps the rotation to the next of four values, wrapping 3 back to 0.
                    // The location then moves by the old minus the new world cell of the grabbed
                    // compartment, so that compartment stays on the cell it was on: the new
                    // location plus the new rotated offset equals the old location plus the old
                    // rotated offset.
                    int rot = (int)m_SelectedShip.rotation;
                    rot = (rot + 1) % 4;

                    Coord oldCoord = m_SelectedShip.location + (m_SelectedShip.rotation * m_Offset);
                    m_SelectedShip.SetRotation((Coord.Rotation)rot);

                    Coord newCoord = m_SelectedShip.location + (((Coord.Rotation)rot) * m_Offset);

                    m_SelectedShip.SetLocation(m_SelectedShip.location + (oldCoord - newCoord));
                    Reset();
                }
            }
            // Never reports completion itself.
            return false;
        }

        public override void Exit()
        {
            // Here temporary ships are numbered by their position among the deployed ships, so
            // fleet indexes run from 0 with no gaps even when some slots stay docked.
            List<Ship> deployed = new List<Ship>();
            for(int i = 0; i < m_Ships.Count; ++i) {
                if(!m_Slots[i].shipIsDocked) {
                    deployed.Add(m_Ships[i].CreateTempShip(deployed.Count));
                }
            }
            Ship[] ships = deployed.ToArray();

            m_Player.fleet = ships;
            // Abilities load after the fleet is assigned; each ship is then resolved and attached,
            // and a failed attach only logs an error while the rest continue.
            m_Player.LoadAbilities();
            for(int i = 0; i < ships.Length; ++i) {
                m_Player.fleet[i].Resolve(m_Player);
                if(GridLogic.AttachShip(m_Player.grid, m_Player.fleet[i]) != 0) {
                    M.LogError("HDeployFleetState", "unable to attach ship");
                }
            }

            // Player logic is set up only after the whole fleet is on the grid.
            m_Player.Logic.Init(m_Game, m_Player);
            m_Player.FleetDirty = true;

            Reset();
            CleanUp();
        }

        private void CleanUp() {
            for(int i = 0; i < m_Ships.Count; ++i) {
                Object.Destroy(m_Ships[i].gameObject);
            }
            if(m_Slots != null) {
                Object.Destroy(m_Slots.gameObject);
            }
        }

        /// <summary>
        /// Docks every ship first, then chooses five distinct ships: a random index below the count
        /// minus those already chosen, then steps forward past ships whose floating flag marks them
        /// as chosen. The chosen ships are placed at random on the grid, and each view takes its
        /// ship's location and rotation and leaves its slot.
        /// </summary>
        public void PerformAutoDeploy() {
            for(int i = 0; i < m_Ships.Count; ++i) {
                m_Ships[i].SetFloating(false);
                m_Ships[i].EnableRender(false);
                m_Slots[i].SetDocked(true);
            }

            // Exactly five ships are chosen, whatever the fleet size.
            Ship[] ships = new Ship[5];
            for(int i = 0; i < 5; ++i) {
                int index = GameController.s_Random.Next(m_Ships.Count - i);
                for(; m_Ships[index].isFloating; ++index) {
                }
                m_Ships[index].SetFloating(true);
                ships[i] = m_Ships[index].CreateTempShip(index);
            }

            GridLogic.RandomPlaceShips(m_Player.grid, ships, false);

            for(int i = 0; i < ships.Length; ++i) {
                int index = ships[i].fleetIndex;
                UIPlayerShipView ship = m_Ships[index];
                ship.SetLocation(ships[i].location);
                ship.SetRotation(ships[i].rotation);
                ship.EnableRender(true);
                m_Slots[index].SetDocked(false);
            }
        }

        /// <summary>
        /// Re-places only the ships currently on the grid, keeping docked ships in their slots.
        /// </summary>
        public void PerformAutoRearrange() {
            List<Ship> deployed = new List<Ship>();
            for(int i = 0; i < m_Ships.Count; ++i) {
                if(!m_Slots[i].shipIsDocked) {
                    deployed.Add(m_Ships[i].CreateTempShip(i));
                }
            }
            Ship[] ships = deployed.ToArray();

            GridLogic.RandomPlaceShips(m_Player.grid, ships, false);

            for(int i = 0; i < ships.Length; ++i) {
                int index = ships[i].fleetIndex;
                UIPlayerShipView ship = m_Ships[index];
                ship.SetLocation(deployed[i].location);
                ship.SetRotation(deployed[i].rotation);
                ship.EnableRender(true);
                m_Slots[index].SetDocked(false);
            }
        }

        /// <summary>
        /// Clears drag and selection state only; ship positions and slots are left as they are.
        /// </summary>
        private void Reset() {
            m_Dragging = false;
            m_DragTime = 0f;
            m_SelectedShip = null;
            m_Offset = default(Coord);
            m_DragCoord = default(Coord);
        }

        public override bool ShowOwnGrid() {
            return true;
        }
    } // class HDeployFleetState
} // namespace Battleship.GameLogic.Player.States
