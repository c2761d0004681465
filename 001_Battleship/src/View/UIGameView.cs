/*
 * Owns the in-game views (deploy grid and slots, player and opponent panels, offense and defense
 * grids, turn header) and drives them from one shared Game. The views are built elsewhere and
 * assigned through the properties after construction. Refresh, IsReady and Destroy then pass the
 * call on to each of them. ShowGrid moves both grids between child placeholders of two anchor
 * transforms, depending on whether the local player is defending, and moves the turn header and
 * the local player's action and feedback panels to match.
 */
using UnityEngine;

using Battleship.Data;
using Battleship.Style;

namespace Battleship.View
{
    /// <summary>
    /// This class encapsulates the game UI components, including Playerboards, Grid views and Turn view,
    /// in which all are tied with the game view lifecycle.
    /// </summary>
    public class UIGameView : IView
    {
        /// <summary>
        /// Destroy calls the two deploy views without a null check, so both must be assigned before
        /// Destroy runs.
        /// </summary>
        private UIGridView m_PlayerDeployGridView = null;
        private Battleship.View.Deploy.UIPlayerDeployView m_PlayerDeploySlotsView = null;

        private UIPlayerView m_PlayerView = null;
        private UIOpponentView m_OpponentView = null;

        private UIGridView m_OffenseGrid = null;
        private UIGridView m_DefenseGrid = null;

        private UITurnView m_TurnView = null; 

        private Game m_Game = null;

        /// <summary>
        /// Children 0 and 1 hold the offense grid for the local player attacking and defending;
        /// child 2 holds it in reveal mode.
        /// </summary>
        public Transform offenseGridTranform;
        public Transform defenseGridTranform;

        private Vector3 m_ShowingPosition;
        private Vector3 m_PlayerTurnHidePosition;
        private Vector3 m_OpponentTurnHidePosition;

        private bool m_ShowPlayerTurn = true;
        private string m_ShowingPlayerTurn = null;

        private bool m_ViewsAnimating = false;
        private float m_Progress = 0f;

        /// <summary>
        /// Placeholder pair in use: 0 while the local player attacks, 1 while defending. Because it
        /// starts at 0, a first ShowGrid with the local player attacking returns early and moves
        /// nothing.
        /// </summary>
        private int m_ActiveGrid = 0;

        public UIGameView(Game game)
        {
            m_Game = game;
        }

        public UIGridView DeployGridView
        {
            get
            {
                return m_PlayerDeployGridView;
            }
            set
            {
                m_PlayerDeployGridView = value;
            }
        }

        public Deploy.UIPlayerDeployView DeploySlotsView
        {
            get
            {
                return m_PlayerDeploySlotsView;
            }
            set
            {
                m_PlayerDeploySlotsView = value;
            }
        }

        public UIPlayerView PlayerView
        {
            get
            { 
                return m_PlayerView; 
            }
            set
            { 
                m_PlayerView = value; 
            }
        }

        public UIOpponentView OpponentView
        {
            get
            { 
                return m_OpponentView; 
            }
            set
            { 
                m_OpponentView = value; 
            }
        }

        public UIGridView OffenseGridView
        {
            get
            { 
                return m_OffenseGrid; 
            }
            set
            { 
                m_OffenseGrid = value; 
            }
        }

        public UIGridView DefenseGridView
        {
            get
            { 
                return m_DefenseGrid; 
            }
            set
            { 
                m_DefenseGrid = value; 
            }
        }

        public UITurnView TurnView
        {
            get
            { 
                return m_TurnView; 
            }
            set
            { 
                m_TurnView = value; 
            }
        }

        private bool ShowLocalGrid()
        {
            return m_Game.GetCurrentPlayer() == m_Game.GetLocalPlayer();
        }
        
        public void Destroy()
        {
            m_PlayerDeployGridView.Destroy();
            m_PlayerDeploySlotsView.Destroy();

            if (m_PlayerView != null)
            {
                m_PlayerView.Destroy();
            }

            if (m_OpponentView != null)
            {
                m_OpponentView.Destroy();
            }

            if (m_OffenseGrid != null)
            {
                m_OffenseGrid.Destroy();
            }

            if (m_DefenseGrid != null)
            {
                m_DefenseGrid.Destroy();
            }

            if (m_TurnView != null)
            {
                m_TurnView.Destroy();
            }
        }

        public delegate void SwitchGridDelegate(string defId);

        /// <summary>
        /// Raised with the defending player's id at the end of ShowGrid, in both normal and reveal
        /// mode, but not when ShowGrid returns early.
        /// </summary>
        public event SwitchGridDelegate SwitchGridEvent;

        /// <summary>
        /// Shows either the defensive or offensive grid.
        /// True = defensive view.
        /// </summary>
        public void ShowGrid(string defensivePlayerId, bool reveal = false)
        {
            GamePlayer localPlayer = m_Game.GetLocalPlayer();
            GamePlayer defendingPlayer = m_Game.GetPlayerById(defensivePlayerId);

            int activeGrid = 0;

            // Normal mode picks child 0 or 1; for example, passing the opponent as defender keeps
            // activeGrid at 0.
            if (!reveal)
            {
                if (localPlayer == defendingPlayer)
                {
                    activeGrid = 1;
                }

                // Nothing moves and no event fires when the requested layout is already active.
                if (m_ActiveGrid == activeGrid)
                {
                    return;
                }

                Transform offensiveGridPlaceholder = offenseGridTranform.GetChild(activeGrid);
                Transform defensiveGridPlaceholder = defenseGridTranform.GetChild(activeGrid);

                m_OffenseGrid.SetGridPlaceholder(offensiveGridPlaceholder);
                m_DefenseGrid.SetGridPlaceholder(defensiveGridPlaceholder);

                m_ActiveGrid = activeGrid;

                m_ShowingPlayerTurn = m_Game.currentPlayerTurn;

                m_TurnView.UpdateHeaderPosition(offensiveGridPlaceholder, defensiveGridPlaceholder);

                // The action and feedback panels follow the grid the local player acts on: the
                // offense placeholder while attacking, the defense placeholder while defending.
                localPlayer.Logic.GetUIPlayerInterface().SetActionPanelPosition((localPlayer != defendingPlayer) ? offensiveGridPlaceholder.transform.position : defensiveGridPlaceholder.transform.position);

                localPlayer.Logic.GetUIPlayerFeedback().SetFeedbackPanelPosition((localPlayer != defendingPlayer) ? offensiveGridPlaceholder.transform.position : defensiveGridPlaceholder.transform.position);
            }
            else
            {
                // Reveal mode creates a ship view on the offense grid for each of the opponent's
                // ships and moves that grid to child 2. m_ActiveGrid is not updated, so the next
                // normal call compares against the layout from before the reveal.
                m_OffenseGrid.ForceDefensive();

                GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Game.GetLocalPlayer().playerId);
                Data.Grid opponentGrid = opponent.grid;

                for (int i = 0, fleetLength = opponent.fleet.Length; i < fleetLength; i++)
                {
                    Ship ship = opponent.fleet[i];

                    m_OffenseGrid.CreateShipView(ship);
                }

                m_OffenseGrid.SetGridPlaceholder(offenseGridTranform.GetChild(2));
            }

            if (SwitchGridEvent != null)
            {
                SwitchGridEvent(defensivePlayerId);
            }
        }

        /// <summary>
        /// Index starts at 0 for the local turn or no turn, else 1. It flips when the local player
        /// is not first, and flips again when there is no current player or that player's logic
        /// shows its own grid. Example: local player first, local turn, ShowOwnGrid false gives 0,
        /// or 1 with invert.
        /// </summary>
        int _GetPlaceholdersToShow(bool invert = false)
        {
            GamePlayer localPlayer = m_Game.GetLocalPlayer();
            GamePlayer opponent = m_Game.GetOpponentForPlayer(localPlayer.playerId);

            GamePlayer currentPlayer = m_Game.GetCurrentPlayer();

            int result = ((currentPlayer == localPlayer) || (currentPlayer == null)) ? 0 : 1;

            if (!m_Game.IsFirstPlayer(localPlayer.playerId))
            {
                result = 1 - result;
            }

            if ((currentPlayer == null) || currentPlayer.Logic.ShowOwnGrid())
            {
                result = 1 - result;
            }

            // A grid view that is not yet ready overrides the result above: first the grid of the
            // opponent of currentPlayerTurn is checked, then the grid of the current player.
            GamePlayer recentTurnMadePlayer = m_Game.GetOpponentForPlayer(m_Game.currentPlayerTurn);

            if ((recentTurnMadePlayer != null) && !recentTurnMadePlayer.UIGridView.IsReady())
            {
                result = (localPlayer.playerId == recentTurnMadePlayer.playerId) ? 1 : 0;
            }
            else if ((currentPlayer != null) && !currentPlayer.UIGridView.IsReady())
            {
                result = (localPlayer.playerId == m_Game.currentPlayerTurn) ? 1 : 0;
            }

            if (invert)
            {
                return (1 - result);
            }
            
            return result;
        }

        float _InvertPos(float pos)
        {
            return 0;
        }

        /// <summary>
        /// Does nothing until all four grid and player views exist and a turn is set.
        /// </summary>
        public void Refresh(bool instant)
        {
            if ((m_DefenseGrid == null) || (m_OffenseGrid == null) || (m_OpponentView == null) || (m_PlayerView == null))
            {
                return;
            }

            if (string.IsNullOrEmpty(m_Game.currentPlayerTurn))
            {
                return;
            }

            m_OffenseGrid.Refresh(instant);
            m_DefenseGrid.Refresh(instant);

            m_PlayerView.Refresh(instant);
            m_OpponentView.Refresh(instant);

            m_TurnView.Refresh(instant);
        }

        /// <summary>
        /// False until the grid and player views are assigned. After that it is true only once all
        /// five views, the turn header included, report ready.
        /// </summary>
        public bool IsReady()
        {
            if ((m_DefenseGrid == null) || (m_OffenseGrid == null) || (m_OpponentView == null) || (m_PlayerView == null))
            {
                return false;
            }

            return (m_DefenseGrid.IsReady() && m_OffenseGrid.IsReady() && m_PlayerView.IsReady() && m_OpponentView.IsReady() && m_TurnView.IsReady());
        }
    }
}
