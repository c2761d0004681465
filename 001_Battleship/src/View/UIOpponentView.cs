/*
 * Keeps the opponent's two banners in step with whose turn it is. Init stores the game, the
 * opponent and the grid view, and sets up both banners with the opponent. Refresh shows the active
 * banner on the opponent's turn and the inactive one otherwise, records that choice as the current
 * banner, and refreshes only that banner. IsReady reports ready only when the current banner
 * matches the turn and that banner is itself ready, so calls to ShowBanner that go against the
 * turn hold readiness back until the next Refresh.
 */
using GameSparks.Api.Responses;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Battleship.Data;
using Battleship.Style;
using Battleship.View.Grid;
using UnityEngine;

namespace Battleship.View
{
    public class UIOpponentView : MonoBehaviour, IView
    {
        [SerializeField]
        private GameObject m_OpponentShipViewPrefab;
        [SerializeField] PlayerBanner m_ActiveOpponentBanner;
        [SerializeField] PlayerBanner m_InactiveOpponentBanner;

        public PlayerBanner ActiveBanner { get { return m_ActiveOpponentBanner; } }
        public PlayerBanner InactiveBanner { get { return m_InactiveOpponentBanner; } }

        PlayerBanner m_CurrentOpponentBanner;

        public PlayerBanner currentOpponentBanner { get { return m_CurrentOpponentBanner; } }
        /// <summary>
        /// Null until Refresh or ShowBanner has chosen a banner; after that it is always the other
        /// banner of the pair.
        /// </summary>
        public PlayerBanner hiddenOpponentBanner
        {
            get
            {
                if (m_CurrentOpponentBanner == null) return null;
                return m_CurrentOpponentBanner == m_ActiveOpponentBanner ? m_InactiveOpponentBanner : m_ActiveOpponentBanner;
            }
        }

        Battleship.View.Grid.IGridView m_GridView;
        UIOpponentShipView[] m_ShipViews;

        GamePlayer m_Opponent;
        Game m_Game;

        bool m_InPlayerTurnScreen;

        #region IView
        /// <summary>
        /// Both banners get the same opponent and differ only in the second argument, true for the
        /// active one. The third argument is true for a remote opponent, and the fourth is always
        /// false here.
        /// </summary>
        public void Init(Game game, GamePlayer opponent, IGridView gridView, bool isLocal)
        {
            m_Game = game;
            m_GridView = gridView;
            m_Opponent = opponent;

            m_ActiveOpponentBanner.Init(m_Opponent, true, !isLocal, false);
            m_InactiveOpponentBanner.Init(m_Opponent, false, !isLocal, false);
        }

        /// <summary>
        /// Returns false as long as the shown banner disagrees with the game's turn. For example,
        /// after ShowBanner(false) during the opponent's turn the first test matches and this stays
        /// false until Refresh switches banners. If no banner has been chosen yet, the mismatch
        /// test also returns false, provided both serialized banners are assigned.
        /// </summary>
        public bool IsReady()
        {
            if ((m_Game.currentPlayerTurn == m_Opponent.playerId && m_CurrentOpponentBanner != m_ActiveOpponentBanner) ||
                (m_Game.currentPlayerTurn != m_Opponent.playerId && m_CurrentOpponentBanner != m_InactiveOpponentBanner))
                return false;

            return m_CurrentOpponentBanner.IsReady();
        }

        /// <summary>
        /// Sets visibility directly and ignores whose turn it is, so it can leave the view out of
        /// step with IsReady until Refresh runs.
        /// </summary>
        public void ShowBanner(bool active)
        {
            m_ActiveOpponentBanner.gameObject.SetActive(active);
            m_InactiveOpponentBanner.gameObject.SetActive(!active);
            m_CurrentOpponentBanner = active ? m_ActiveOpponentBanner : m_InactiveOpponentBanner;
        }

        public void Refresh(bool instant)
        {
            // Init has not run, so there is no opponent to compare against the game's turn.
            if (m_Opponent == null) return;

            m_CurrentOpponentBanner = m_Game.currentPlayerTurn == m_Opponent.playerId ? m_ActiveOpponentBanner : m_InactiveOpponentBanner;

            bool isOpponentTurn = m_Game.currentPlayerTurn == m_Opponent.playerId;
            m_ActiveOpponentBanner.gameObject.SetActive(isOpponentTurn);
            m_InactiveOpponentBanner.gameObject.SetActive(!isOpponentTurn);

            m_CurrentOpponentBanner.Refresh(instant);
        }

        /// <summary>
        /// Needs Init first, because it also tears down the grid view stored there.
        /// </summary>
        public void Destroy() {
            m_ActiveOpponentBanner.Destroy();
            m_InactiveOpponentBanner.Destroy();
            m_GridView.Destroy();
        }
        #endregion
    }
}
