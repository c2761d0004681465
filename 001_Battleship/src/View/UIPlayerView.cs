/*
 * Shows the player's two banners and swaps between them as the turn changes, in the same way as
 * the opponent view. Init also records whether the player is local and passes a classic-mode flag
 * to both banners only for the local player in Classic mode. Refresh picks and shows the banner
 * matching whose turn it is and refreshes it. IsReady needs that choice to agree with the turn.
 * UpdateHiddenBannerEnergy keeps the energy label on the banner not being shown up to date.
 */
using Battleship.Data;
using Battleship.UI;
using Battleship.View.Grid;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;
namespace Battleship.View
{
    public class UIPlayerView : MonoBehaviour, IView
    {
        IGridView m_GridView;
        GamePlayer m_Player;
        Game m_Game;

        [SerializeField] PlayerBanner m_ActivePlayerBanner;
        [SerializeField] PlayerBanner m_InactivePlayerBanner;
        public PlayerBanner ActiveBanner { get { return m_ActivePlayerBanner; } }
        public PlayerBanner InactiveBanner { get { return m_InactivePlayerBanner; } }

        PlayerBanner m_CurrentPlayerBanner;
        public PlayerBanner currentPlayerBanner { get { return m_CurrentPlayerBanner; } }
        public PlayerBanner hiddenPlayerBanner
        {
            get
            {
                if (m_CurrentPlayerBanner == null) return null;
                // Null until a banner has been chosen; after that it is the banner of the pair
                // that is not current.
                return m_CurrentPlayerBanner == m_ActivePlayerBanner ? m_InactivePlayerBanner : m_ActivePlayerBanner;
            }
        }

        private bool m_IsLocalPlayer;
        public Battleship.View.Grid.IGridView GridView { get { return m_GridView; } }


        #region IView
        public void Init(Game game, GamePlayer player, IGridView gridView, bool isLocal)
        {
            m_Game = game;
            m_GridView = gridView;
            m_Player = player;
            m_IsLocalPlayer = isLocal;

            // True only for the local player in Classic mode; for a remote player it is always
            // false.
            bool isClassic = isLocal && m_Game.GameModifiers.GameMode == EGameMode.Classic;

            m_ActivePlayerBanner.Init(m_Player, true, !isLocal, isClassic);
            m_InactivePlayerBanner.Init(m_Player, false, !isLocal, isClassic);
        }

        public void Destroy()
        {
            m_ActivePlayerBanner.Destroy();
            m_InactivePlayerBanner.Destroy();
            m_GridView.Destroy();
        }

        /// <summary>
        /// Returns false while the chosen banner disagrees with the game's turn, for example after
        /// ShowBanner goes against the turn. Otherwise it defers to the banner.
        /// </summary>
        public bool IsReady()
        {
            if ((m_Game.currentPlayerTurn == m_Player.playerId && m_CurrentPlayerBanner != m_ActivePlayerBanner) ||
                (m_Game.currentPlayerTurn != m_Player.playerId && m_CurrentPlayerBanner != m_InactivePlayerBanner))
                return false;

            return m_CurrentPlayerBanner.IsReady();
        }

        void Update()
        {
            
        }
        #endregion
        /// <summary>
        /// Sets visibility without checking the turn, so IsReady may stay false until Refresh lines
        /// the banners up again.
        /// </summary>
        public void ShowBanner(bool active)
        {

            m_ActivePlayerBanner.gameObject.SetActive(active);
            m_InactivePlayerBanner.gameObject.SetActive(!active);
            m_CurrentPlayerBanner = active ? m_ActivePlayerBanner : m_InactivePlayerBanner;
        }

        /// <summary>
        /// Writes the game's local player's energy, not necessarily m_Player's, into whichever
        /// banner is hidden: the active one when the inactive one is current, and the inactive one
        /// otherwise. It does nothing before a banner has been chosen.
        /// </summary>
        public void UpdateHiddenBannerEnergy()
        {
            if (currentPlayerBanner != null)
            {
                if(currentPlayerBanner != m_ActivePlayerBanner)
                {
                    m_ActivePlayerBanner.energyLabel.text = m_Game.GetLocalPlayer().Energy.ToString();
                }
                else if (currentPlayerBanner != m_InactivePlayerBanner)
                {
                    m_InactivePlayerBanner.energyLabel.text = m_Game.GetLocalPlayer().Energy.ToString();
                }

            }
        }

        public void Refresh(bool instant)
        {
            // Before Init there is no player to compare with the game's turn, so nothing is
            // changed.
            if (m_Player == null) return;
            m_CurrentPlayerBanner = m_Game.currentPlayerTurn == m_Player.playerId ? m_ActivePlayerBanner : m_InactivePlayerBanner;

            bool isPlayerTurn = m_Game.currentPlayerTurn == m_Player.playerId;
            m_ActivePlayerBanner.gameObject.SetActive(isPlayerTurn);
            m_InactivePlayerBanner.gameObject.SetActive(!isPlayerTurn);

            m_CurrentPlayerBanner.Refresh(instant);
        }
    }
}
