/*
 * Drives one grid cell's 3D view from its Cell data. The colour comes from gridStyle for the
 * attack or defence side, a probed cell shows the number
 * GridLogic.GetNumIntactCompartmentsNearLocation returns, and the matching compartment in the
 * player's ship UI is recoloured along with the cell. Refresh either applies the new look at once
 * or, for shot-result states, flies a projectile to the cell and applies the look when the
 * animation ends. m_Ready is what IsReady reports: it turns false whenever the shown look lags the
 * data and true again only after an update is applied.
 */
using Battleship.Animation;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using Battleship.Style;
using UnityEngine;
using FENLEREN.Utils;
using System;
using Battleship.View.Grid;

namespace Battleship.View
{
    public class CellView : MonoBehaviour, ICellView, IView
    {
        /// <summary>
        /// Starts true. IsReady only ever clears it, and only Refresh or the end of the
        /// post-animation delay set it again.
        /// </summary>
        private bool m_Ready = true;

        /// <summary>
        /// Stays set while a projectile is in flight and during the delay after it, so further
        /// Refresh calls do not start a second projectile.
        /// </summary>
        private bool m_Animating = false;
        private Color m_CurrentColor = Color.white;

        [SerializeField] private TextMesh m_Text;

        public GridStyle gridStyle;

        [SerializeField] private Highlight m_Highlight;

        public bool defence;

        public Cell m_Data;
        private GameObject m_Projectile;

        public Cell data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        public void Refresh(bool instant)
        {
            if (m_CurrentColor != gridStyle.GetCellColour(defence, this))
            {
                if (instant)
                {
                    _UpdateCellColour();
                }
                else
                {
                    m_Ready = false;
                }
            }

            if (data.state == Cell.State.HIT || data.state == Cell.State.MISS || data.state == Cell.State.EXPLODED_MINE
                || data.state == Cell.State.BROKEN_SHIELD || data.state == Cell.State.HIT_DECOY)
            {
                // A projectile starts only when an update is pending and none is in flight. A cell
                // that already shows its colour and is ready is left alone.
                if (!m_Ready && !m_Animating)
                {
                    // Show projectiles
                    if (data.state != Cell.State.PROBE && data.state != Cell.State.MINE && data.state != Cell.State.SHIELD)
                    {
                        m_Animating = true;

                        m_Projectile = (GameObject) Instantiate(Resources.Load("Animation/Projectile"));
                        // Parenting to the camera places the projectile at a fixed offset from the
                        // view. Unparenting then leaves it at that world position, so it does not
                        // follow later camera moves.
                        m_Projectile.transform.parent = Camera.main.transform;
                        m_Projectile.transform.localPosition = new Vector3(0, -7f, 8);
                        m_Projectile.transform.parent = null;

                        m_Projectile.GetComponent<IAnimation>()
                            .Play(_OnAnimationFinished, transform.position);
                    }
                    else
                    {
                        _UpdateCellColour();
                        m_Ready = true;
                    }
                }
            }
            else
            {
                // Any other state is applied immediately, with no animation, even when Refresh was
                // not asked to be instant.
                _UpdateCellColour();
                m_Ready = true;
            }
        }

        public void Destroy()
        {
            // Resolves to UnityEngine.Object.Destroy, which removes the whole cell object.
            Destroy(gameObject);
        }

        private bool ColorsEqual(Color a, Color b)
        {
            // Compares each channel exactly, so any difference at all marks the cell as not ready.
            if (a.r != b.r || a.g != b.g || a.b != b.b || a.a != b.a)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool IsReady()
        {
            // A probed cell is stale when its shown count differs from the current count within
            // ActionSonar.Range. Other cells are stale when their stored colour differs from the
            // style's colour.
            if (data.state == Cell.State.PROBE)
            {
                int num = GridLogic.GetNumIntactCompartmentsNearLocation(data.grid, data.id,
                    ActionSonar.Range);

                if (m_Text.text != num.ToString())
                {
                    m_Ready = false;
                }
            }
            else if (!ColorsEqual(m_CurrentColor, gridStyle.GetCellColour(defence, this)))
            {
                m_Ready = false;
            }

            // Check if ship needs an update
            if (data.ship != null)
            {
                ShipCompartment sc = data.GetShipCompartment();

                TestGridView view = null;
                if (data.grid.player.View != null && data.grid.player.View.GridView != null)
                {
                    view = (TestGridView) data.grid.player.View.GridView;
                }

                if (view != null)
                {
                    // Retrieve the corresponding player ship and ship compartment
                    // to check if required update is needed
                    if (sc.ship.fleetIndex < view.playerShipView.Length)
                    {
                        UIPlayerShipView psView = view.playerShipView[sc.ship.fleetIndex];
                        UIPlayerShipCompartmentView pscView = psView[sc.id];

                        if (!pscView.IsUpdated(data))
                        {
                            // A ship needs to be updated, this is not ready
                            // yet
                            m_Ready = false;
                        }
                    }
                }
            }

            return m_Ready;
        }

        private void _UpdateCellColour()
        {
            m_CurrentColor = gridStyle.GetCellColour(defence, this);
            // Reading .material gives this renderer its own material instance, so the colour
            // change does not spread to other cells sharing the asset.
            GetComponent<MeshRenderer>().material.color = m_CurrentColor;

            if (data.state == Cell.State.PROBE)
            {
                m_Text.text = GridLogic.GetNumIntactCompartmentsNearLocation(data.grid, data.id,
                        ActionSonar.Range)
                    .ToString();
            }

            if (data.ship != null)
            {
                ShipCompartment sc = data.GetShipCompartment();

                TestGridView view = null;
                if (data.grid.player.View != null && data.grid.player.View.GridView != null)
                {
                    view = (TestGridView) data.grid.player.View.GridView;
                }

                if (view != null)
                {
                    // Retrieve the corresponding player ship and ship compartment
                    // to check if required update is needed
                    if (sc.ship.fleetIndex < view.playerShipView.Length)
                    {
                        UIPlayerShipView psView = view.playerShipView[sc.ship.fleetIndex];
                        UIPlayerShipCompartmentView pscView = psView[sc.id];

                        pscView.UpdateColour(data);
                    }
                }
            }
        }

        private void _OnAnimationFinished()
        {
            // Unity's overloaded comparison makes this equal null once the cell has been destroyed
            // during the flight, which skips the update.
            if (this != null)
            {
                _UpdateCellColour();

                // The cell stays not ready for another 0.7 seconds after the colour changes, so
                // callers polling IsReady wait out that pause.
                CoroutineExecutor.Instance.DelayedExecute(_OnDelayPassed, .7f);
            }
        }

        private void _OnDelayPassed()
        {
            m_Ready = true;
            m_Animating = false;
        }

        public void Highlight(bool highlight, Color color, float speed)
        {
            m_Highlight.Show(highlight, color, speed);
        }

        public void Highlight(bool highlight)
        {
            m_Highlight.Show(highlight);
        }

        public bool Contains(Vector2 worldPosition)
        {
            // Always false, so no world position is ever reported as inside this cell.
            return false;
        }
    }
}
