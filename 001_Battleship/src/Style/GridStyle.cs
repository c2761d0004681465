/*
 * A ScriptableObject palette for board drawing, plus the rules that pick which colour a ship
 * compartment or grid cell shows. Each pair of overloads applies the same precedence to two view
 * types. The UICellView cell overload adds one step: it reads the GameController singleton and,
 * once the game has ended, shows defence ships in the opponent ship colour. The defence flag
 * separates the board where mines, decoys, ships and shields are drawn from the view where only
 * shot results and radar reveals appear.
 */
using UnityEngine;
using FENLEREN;
using Battleship.View;
using Battleship.Data;
using Battleship.Data.Logic;

namespace Battleship.Style
{
    public class GridStyle : ScriptableObject
    {
        public Color32 m_WaterColour;

        public Color32 m_ShipColour;

        public Color32 m_OpponentShipColour;

        public Color32 m_ShipOutlineColour;

        public Material m_ShipOutlineMaterial = null;

        public Color32 m_GhostShipColour;

        public Color32 m_MissColour;

        public Color32 m_HitColour;

        public Color32 m_NearMissColour;

        public Color32 m_MineColour;

        public Color32 m_ExplodedMineColour;

        public Color32 m_DestroyedShipColour;

        public Color32 m_RadarColour;

        public Color32 m_ShieldColour;

        public Color32 m_BrokenShieldColour;

        public Color32 m_DecoyColour;

        /// <summary>
        /// Hits outrank shields. A hit compartment shows the destroyed colour if its whole ship is
        /// destroyed, otherwise the hit colour. If not hit, the cell's shield state decides, and
        /// the plain ship colour is the fallback. The compartment is found by indexing the view's
        /// ship with view.compartmentIndex.
        /// </summary>
        public Color32 GetShipCompartmentColour(UIPlayerShipCompartmentView view, Cell cell)
        {
            ShipCompartment compartment = view.shipView.ship[view.compartmentIndex];
            if (compartment.state == ShipCompartment.State.HIT)
            {
                if (GridLogic.IsShipDestroyed(view.shipView.ship))
                {
                    return m_DestroyedShipColour;
                }
                return m_HitColour;
            }
            else if (cell.state == Cell.State.BROKEN_SHIELD)
            {
                return m_BrokenShieldColour;
            }
            else if (cell.state == Cell.State.SHIELD)
            {
                return m_ShieldColour;
            }
            return m_ShipColour;
        }

        /// <summary>
        /// Same precedence as the UIPlayerShipCompartmentView overload, applied to the non-UI
        /// compartment view.
        /// </summary>
        public Color32 GetShipCompartmentColour(PlayerShipCompartmentView view, Cell cell)
        {
            ShipCompartment compartment = view.shipView.ship[view.compartmentIndex];
            if (compartment.state == ShipCompartment.State.HIT)
            {
                if (GridLogic.IsShipDestroyed(view.shipView.ship))
                {
                    return m_DestroyedShipColour;
                }
                return m_HitColour;
            }
            else if (cell.state == Cell.State.BROKEN_SHIELD)
            {
                return m_BrokenShieldColour;
            }
            else if (cell.state == Cell.State.SHIELD)
            {
                return m_ShieldColour;
            }
            return m_ShipColour;
        }

        /// <summary>
        /// Checks run top to bottom and the first match wins. Example: with defence false, an unhit
        /// ship cell in SHIELD state matches nothing and gets the water colour, so the ship stays
        /// hidden. With defence true, the same cell gets the shield colour.
        /// </summary>
        public Color32 GetCellColour(bool defence, CellView cell)
        {
            if (cell.data.state == Cell.State.HIT)
            {
                if (GridLogic.IsShipDestroyed(cell.data.ship))
                {
                    return m_DestroyedShipColour;
                }
                return m_HitColour;
            }
            // A hit decoy uses the ordinary hit colour, so from the colour alone it looks like a
            // hit ship.
            if (cell.data.state == Cell.State.HIT_DECOY)
            {
                return m_HitColour;
            }
            // Radar reveals show only when defence is false. This check comes after the hit
            // checks, so a hit cell keeps its hit colour even if its compartment was revealed.
            if (cell.data.ship != null && !defence)
            {
                if (cell.data.GetShipCompartment().state == ShipCompartment.State.RADAR)
                {
                    return m_RadarColour;
                }
            }
            if (cell.data.state == Cell.State.EXPLODED_MINE)
            {
                return m_ExplodedMineColour;
            }
            // Probed cells share the miss colour.
            if (cell.data.state == Cell.State.MISS || cell.data.state == Cell.State.PROBE)
            {
                return m_MissColour;
            }
            if (cell.data.state == Cell.State.NEAR_MISS)
            {
                return m_NearMissColour;
            }
            // When defence is false, a broken shield shows as a normal shield. When defence is
            // true, it gets the broken-shield colour only if the cell holds a ship.
            if (cell.data.state == Cell.State.BROKEN_SHIELD && !defence)
            {
                return m_ShieldColour;
            }
            // Mines, decoys, ships and shields are drawn only when defence is true; when defence
            // is false these cells fall through to water.
            if (defence)
            {
                if (cell.data.state == Cell.State.MINE)
                {
                    return m_MineColour;
                }
                if (cell.data.state == Cell.State.DECOY)
                {
                    return m_DecoyColour;
                }
                if (cell.data.ship != null)
                {
                    if (cell.data.state == Cell.State.SHIELD)
                    {
                        return m_ShieldColour;
                    }
                    if (cell.data.state == Cell.State.BROKEN_SHIELD)
                    {
                        return m_BrokenShieldColour;
                    }
                    return m_ShipColour;
                }
            }
            // Cells that matched no rule, including empty cells and hidden ships when defence is
            // false, are drawn as water.
            return m_WaterColour;
        }

        /// <summary>
        /// Same order of checks as the CellView overload, with one extra step for ships after the
        /// game has ended.
        /// </summary>
        public Color32 GetCellColour(bool defence, UICellView cell)
        {
            if (cell.data.state == Cell.State.HIT)
            {
                if (GridLogic.IsShipDestroyed(cell.data.ship))
                {
                    return m_DestroyedShipColour;
                }
                return m_HitColour;
            }

            if (cell.data.state == Cell.State.HIT_DECOY)
            {
                return m_HitColour;
            }

            if (cell.data.ship != null && !defence)
            {
                if (cell.data.GetShipCompartment().state == ShipCompartment.State.RADAR)
                {
                    return m_RadarColour;
                }
            }

            if (cell.data.state == Cell.State.EXPLODED_MINE)
            {
                return m_ExplodedMineColour;
            }

            if (cell.data.state == Cell.State.MISS || cell.data.state == Cell.State.PROBE)
            {
                return m_MissColour;
            }

            if (cell.data.state == Cell.State.NEAR_MISS)
            {
                return m_NearMissColour;
            }

            if (cell.data.state == Cell.State.BROKEN_SHIELD && !defence)
            {
                return m_ShieldColour;
            }

            if (defence)
            {
                if (cell.data.state == Cell.State.MINE)
                {
                    return m_MineColour;
                }
                if (cell.data.state == Cell.State.DECOY)
                {
                    return m_DecoyColour;
                }
                if (cell.data.ship != null)
                {
                    if (cell.data.state == Cell.State.SHIELD)
                    {
                        return m_ShieldColour;
                    }
                    if (cell.data.state == Cell.State.BROKEN_SHIELD)
                    {
                        return m_BrokenShieldColour;
                    }
                    // After the game has ended, an unhit, unshielded ship cell with defence true
                    // switches from the ship colour to the opponent ship colour.
                    if (Singleton<GameController>.Instance.GetGame().m_Ended)
                    {
                        return m_OpponentShipColour;
                    }

                    return m_ShipColour;
                }
            }
            return m_WaterColour;
        }
    }
}
