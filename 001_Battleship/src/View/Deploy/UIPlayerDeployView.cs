/*
 * Builds the row of ship slots a player uses while deploying a fleet. Init stores the player and
 * mode, then CreateSlots loads the fleet description and sorts a copy of its ships. It then sets
 * up the ability cost panel and instantiates one slot prefab per ship in sorted order. Slot clicks
 * are relayed through OnSlotClickedEvent, and GetSlotAtPosition maps a world point to a slot.
 * Create builds the GameObject in code, and Init must follow before any slots exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.View.Deploy
{
    public class UIPlayerDeployView : MonoBehaviour, IView
    {
        public Transform m_ShipSlotPrefab;

        private GamePlayer m_Player;

        private List<UIPlayerShipSlot> m_Slots = new List<UIPlayerShipSlot>();
        
        private ShipDesc[] m_Ships = new ShipDesc[0];

        private AbilitiesCostPanel m_AbilitiesCostPanel;
        private bool m_ShowCosts;
        private bool m_ClassicMode;

        /// <summary>
        /// Orders ships by where their first ability's id appears in AbilityOrder, placing ships
        /// with no abilities or an unlisted first ability last, then orders by slot. For example, a
        /// first ability "SR" ranks 1 and sorts before "BB" at rank 2, and two ships of rank 3 sort
        /// by slot.
        /// </summary>
        private class ShipComparer : IComparer<ShipDesc>
        {
            private static string[] AbilityOrder = {
                "MN",
                "SR",
                "BB"
            };

            private int index(ShipDesc x)
            {
                var abilities = x.abilities;
                if (abilities.Length == 0) {
                    return AbilityOrder.Length;
                }

                for (var i = 0; i < AbilityOrder.Length; ++i) {
                    if (AbilityOrder[i] == abilities[0].id) {
                        return i;
                    }
                }

                return AbilityOrder.Length;
            }
            
            public int Compare(ShipDesc x, ShipDesc y)
            {
                var ex = index(x);
                var ey = index(y);
                if (ex != ey) {
                    return ex - ey;
                }

                return x.slot - y.slot;
            }
        }

        private Vector2 largestShipBounds = Vector2.zero;

        private bool readyToStart;
        
        public event Action<UIPlayerShipSlot> OnSlotClickedEvent;

        public List<UIPlayerShipSlot> slots => m_Slots;
        public UIPlayerShipSlot this[int i] => m_Slots[i];

        public void Init(GamePlayer player, AbilitiesCostPanel abilityCostPanel, bool classicMode, bool dynamicCosts)
        {
            m_Player = player;
            m_ClassicMode = classicMode;
            m_ShowCosts = !classicMode;
            m_AbilitiesCostPanel = abilityCostPanel;
            CreateSlots(dynamicCosts);
        }

        private UIPlayerShipSlot CreateSlot(int i, ShipDesc ship, List<AbilityCost> costEntries, Coord largestShipBounds, bool dynamicCosts)
        {
            var slot = Instantiate(m_ShipSlotPrefab, transform).gameObject;

            var shipSlot = slot.GetComponent<UIPlayerShipSlot>();

            shipSlot.Init(this, ship, costEntries, largestShipBounds, i, dynamicCosts);

            return shipSlot;
        }
        
        private void HandleSlotClicked(UIPlayerShipSlot slot)
        {
            OnSlotClickedEvent?.Invoke(slot);
        }

        /// <summary>
        /// Slots are updated only when the state changes. readyToStart starts false, so a first
        /// call with false does nothing.
        /// </summary>
        public void UpdateSlotsState(bool valid)
        {
            if (readyToStart == valid)
                return;

            for (int i = 0; i < m_Slots.Count; i++)
            {
                if (m_Slots[i] != null)
                    m_Slots[i].UpdateState(valid);
            }

            readyToStart = valid;
        }

        public void UpdateLabels()
        {
            for (int i = 0; i < m_Slots.Count; i++)
            {
                if (m_Slots[i] != null)
                    m_Slots[i].UpdateLabel();
            }
        }

        /// <summary>
        /// Ships are copied into m_Ships before sorting, so the fleet description's own array keeps
        /// its order. m_Ships is resized to the source length first.
        /// </summary>
        private void SortFleet(FleetDesc fleet)
        {
            var rawShips = fleet.ships;
            // for botwars and classic shooting stars, we need both allShips and ships descrs
            if (!m_ClassicMode) {
                rawShips = fleet.allShips;
            }
            
            System.Array.Resize(ref m_Ships, rawShips.Length);
            System.Array.Copy(rawShips, m_Ships, rawShips.Length);
            System.Array.Sort(m_Ships, new ShipComparer());
        }
        
        private void CreateSlots(bool dynamicCosts)
        {
            ClearSlots();

            var fleetDesc = DataStore.LoadFleetDesc(m_Player.fleetDescId);

            SortFleet(fleetDesc);

            // init battle screen ability costs
            if (m_AbilitiesCostPanel != null) {
                // In non-classic mode the panel also gets the player and dynamicCosts so it can
                // show costs. In classic mode it only receives the ship list.
                if (m_ShowCosts) {
                    m_AbilitiesCostPanel.Init(m_Ships, m_Player, dynamicCosts);
                } else {
                    m_AbilitiesCostPanel.Init(m_Ships);
                }
            }

            // smallestShipPos and largestShipPos are kept across all ships, so largestRowLength
            // ends as the span of compartment coordinates over the whole fleet, not the largest
            // single ship. For example, one ship at x 1 to 3 and another at x 0 to 2 give an x
            // span of 3. With no ships it stays (0, 0).
            var largestRowLength = new Coord(0, 0);
            if (largestShipBounds == Vector2.zero) {
                var smallestShipPos = new Coord(20, 20);
                var largestShipPos = new Coord(0, 0);

                for (var i = 0; i < m_Ships.Length; i++) {
                    var shipDescriptor = m_Ships[i];
                    
                    // determines bounds for shapes
                    for (var j = 0; j < shipDescriptor.compartments.Length; j++) {
                        var compartment = shipDescriptor.compartments[j];

                    if (compartment.id.x < smallestShipPos.x)
                        smallestShipPos.x = compartment.id.x;

                    if (compartment.id.y < smallestShipPos.y)
                        smallestShipPos.y = compartment.id.y;

                    if (compartment.id.x > largestShipPos.x)
                        largestShipPos.x = compartment.id.x;

                    if (compartment.id.y > largestShipPos.y)
                        largestShipPos.y = compartment.id.y;
                }

                var innerRowLength = new Coord(largestShipPos.x - smallestShipPos.x, largestShipPos.y - smallestShipPos.y);
                
                if (innerRowLength.x > largestRowLength.x)
                    largestRowLength.x = innerRowLength.x;

                if (innerRowLength.y > largestRowLength.y)
                    largestRowLength.y = innerRowLength.y;
                }
            }
            
            for (var i = 0; i < m_Ships.Length; i++)
            {
                // Cost entries are looked up only when a panel exists and costs are shown;
                // otherwise slots receive null.
                var costEntries = m_AbilitiesCostPanel != null && m_ShowCosts 
                    ? m_AbilitiesCostPanel.GetAbilityCostsByIds(m_Ships[i].abilities) 
                    : null;
                
                m_Slots.Add(CreateSlot(i, m_Ships[i], costEntries, largestRowLength, dynamicCosts));
            }
        }

        /// <summary>
        /// Each slot's GameObject goes through Unity's Object.Destroy, which removes it at the end
        /// of the frame, while the list is emptied at once.
        /// </summary>
        public void ClearSlots()
        {
            for (var i = 0; i < m_Slots.Count; i++)
            {
                Destroy(m_Slots[i].gameObject);
            }
            m_Slots.Clear();
        }

        /// <summary>
        /// Builds a bare view under parent at local position (-8, 8) with unit scale. Its slot list
        /// stays empty until Init is called.
        /// </summary>
        public static UIPlayerDeployView Create(Transform parent, Transform shipSlotPrefab)
        {
            var go = new GameObject("PlayerDeployView");
            go.transform.parent = parent;
            go.transform.localPosition = new Vector3(-8f, 8f);
            go.transform.localRotation = new Quaternion();
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            
            var playerDeployView = go.AddComponent<UIPlayerDeployView>();
            playerDeployView.m_ShipSlotPrefab = shipSlotPrefab;

            return playerDeployView;
        }

        /// <summary>
        /// The point is first tested against this view's own rect, so points outside the panel
        /// return null without checking slots. Otherwise the first slot whose rect contains the
        /// point is returned. Both transforms must be RectTransforms for the casts.
        /// </summary>
        public UIPlayerShipSlot GetSlotAtPosition(Vector2 worldPosition)
        {
            // is it inside our panel ?
            RectTransform rectTransform = (RectTransform)transform;
            Vector3 localPoint = rectTransform.InverseTransformPoint(worldPosition);

            if (!rectTransform.rect.Contains(localPoint))
            {
                return null;
            }

            for(var i = 0; i < m_Slots.Count; i++)
            {
                rectTransform = (RectTransform)m_Slots[i].transform;
                localPoint = rectTransform.InverseTransformPoint(worldPosition);

                if (rectTransform.rect.Contains(localPoint))
                {
                    return m_Slots[i];
                }
            }

            return null;
        }

        /// <summary>
        /// IView members: IsReady always reports true, while Refresh and Destroy do nothing.
        /// </summary>
        public void Refresh(bool instant)
        {
        }

        public bool IsReady()
        {
            return true;
        }

        public void Destroy()
        {
            
        }
    }
}
