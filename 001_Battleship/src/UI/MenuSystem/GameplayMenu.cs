/*
 * Runs the in-match screen. Setup takes the Game from the menu arguments, wires the serialized
 * view objects to the two players, registers them on the game's UI view and then enters the game
 * through the game controller. During play, Update refreshes the match timer text every frame.
 * Button handlers open the pause menu, end the turn or force an end-game action, and static
 * helpers show or hide a disconnect popup with its own countdown. When the arguments carry no
 * Game, Setup leaves the screen unwired and Update skips the timer text.
 */
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.GameLogic.Player;
using Battleship.View;
using FENLEREN;
using FENLEREN.Debugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
    public class GameplayMenu : Menu<GameplayMenu>
    {
        private MenuArgs m_MenuArgs;

        [SerializeField]
        private Transform m_PlayerViewTransform;
        [SerializeField]
        private Transform m_OffenseGridTransform;
        [SerializeField]
        private Transform m_DefenseGridTransform;
        [SerializeField]
        private Transform m_OpponentViewTransform;
        [SerializeField]
        private Transform m_TurnViewTransform;
        [SerializeField]
        private Transform m_InterfaceTransform;
        [SerializeField]
        private Transform m_FeedbackTransform;
        [SerializeField]
        private Transform m_TimeWarningMask;
        [SerializeField]
        private TextMeshProUGUI m_TimeWarningText;
        [SerializeField]
        private Button m_PauseButton;

        private Game m_Game;

        /// <summary>
        /// Static so that Hide and the show/hide helpers reach the popup without an instance. It
        /// keeps the last popup shown and is never cleared.
        /// </summary>
        private static DisconnectPopup m_DCPopup;

        // ================== //

        public static void Show(MenuArgs args)
        {
            M.Log("GameplayMenu", "Show");
            Open(args);
        }

        public static void Hide()
        {
            // Closing the screen also ends any pending disconnect countdown.
            if (m_DCPopup != null)
            {
                m_DCPopup.StopTimer();
            }
            Close();
        }

        /// <summary>
        /// After a resize, both grids are redrawn and the turn view is refreshed with true. The
        /// Animator on this object is left disabled afterward.
        /// </summary>
        void OnSteamResizeDone()
        {
            m_Game.UIGameView.OffenseGridView.Redraw();
            m_Game.UIGameView.DefenseGridView.Redraw();
            m_Game.UIGameView.TurnView.Refresh(true);

            GetComponent<Animator>().enabled = false;
        }


        // ================== //

        protected override void Setup()
        {
            m_MenuArgs = m_BaseArgs as MenuArgs;
            m_Game = m_MenuArgs.Game;

            if (m_Game != null)
            {
                GamePlayer localPlayer = m_Game.GetLocalPlayer();
                // The opponent is looked up by the local player's id.
                GamePlayer opponentPlayer = m_Game.GetOpponentForPlayer(localPlayer.playerId);

                UIPlayerView playerView = m_PlayerViewTransform.GetComponent<UIPlayerView>();
                UIOpponentView opponentView = m_OpponentViewTransform.GetComponent<UIOpponentView>();
                UIGridView offenseGridView = m_OffenseGridTransform.GetComponent<UIGridView>();
                UIGridView defenseGridView = m_DefenseGridTransform.GetComponent<UIGridView>();
                UITurnView turnView = m_TurnViewTransform.GetComponent<UITurnView>();

                // Each grid transform's first child is its placeholder. The same placeholders go
                // to both the grid views and the turn view, so child order in the hierarchy
                // matters.
                Transform offenseGridPlaceholder = m_OffenseGridTransform.GetChild(0);
                Transform defenseGridPlaceholder = m_DefenseGridTransform.GetChild(0);

                offenseGridView.SetGridPlaceholder(offenseGridPlaceholder);
                defenseGridView.SetGridPlaceholder(defenseGridPlaceholder);

                // The offense grid is built on the opponent with index 0 and false flags; the
                // defense grid is built on the local player with index 1 and true flags.
                offenseGridView.Construct(0, false, opponentPlayer);
                offenseGridView.CreatePlayerFleet(false);

                defenseGridView.Construct(1, true, localPlayer);
                defenseGridView.CreatePlayerFleet(true);

                turnView.Init(m_Game, offenseGridPlaceholder, defenseGridPlaceholder);

                // The player view is paired with the offense grid, and the opponent view with the
                // defense grid.
                playerView.Init(m_Game, m_Game.GetLocalPlayer(), offenseGridView, true);
                opponentView.Init(m_Game, m_Game.GetOpponentForPlayer(m_Game.GetLocalPlayer().playerId), defenseGridView, false);

                // Registering the views on the game's UI view exposes them to the rest of the
                // game; OnSteamResizeDone reaches the grids and turn view through these same
                // references.
                m_Game.UIGameView.PlayerView = playerView;
                m_Game.UIGameView.OpponentView = opponentView;

                m_Game.UIGameView.OffenseGridView = offenseGridView;
                m_Game.UIGameView.DefenseGridView = defenseGridView;

                m_Game.UIGameView.offenseGridTranform = m_OffenseGridTransform;
                m_Game.UIGameView.defenseGridTranform = m_DefenseGridTransform;

                m_Game.UIGameView.TurnView = turnView;

                m_Game.GetLocalPlayer().Logic.SetUIPlayerInterface(m_InterfaceTransform.GetComponent<UIPlayerInterface>());
                m_Game.GetLocalPlayer().Logic.SetUIPlayerFeedback(m_FeedbackTransform.GetComponent<UIPlayerFeedback>());

                // The opponent's banners are all PlayerBanner components under the opponent view.
                opponentPlayer.SetUIPlayerBanners(opponentView.GetComponentsInChildren<PlayerBanner>());

                // The time warning starts hidden and appears only through ToggleTimeWarning.
                m_TimeWarningMask.gameObject.SetActive(false);
                m_TimeWarningText.gameObject.SetActive(false);

                // Enter the game
                Singleton<GameController>.Instance.EnterGame(m_Game);
            }
        }

        void Update()
        {
            _UpdateTimer();
        }

        void _UpdateTimer()
        {
            if (m_Game != null)
            {
                // Updated even while hidden, so the text is already current when the warning is
                // shown.
                m_TimeWarningText.text = m_Game.matchTimer.FormattedTime();
            }
        }


        public void OnPauseClicked()
        {
            SimpleMenu<PauseMenu>.Show();
        }

        public override void OnBackPressed()
        {
            // Back does nothing while the canvas group is non-interactable, so the pause menu
            // cannot open over a blocked screen.
            if (canvasGroup.interactable)
            {
                SimpleMenu<PauseMenu>.Show();
            }
        }

        public void OnSkipToResults(bool win)
        {
            // The end-game action is issued for the local player. The winner is the local player
            // when win is true and the opponent otherwise.
            ActionEndGame endGame = new ActionEndGame(m_Game.GetLocalPlayer().playerId, win ? m_Game.GetLocalPlayer().playerId : m_Game.GetOpponentForPlayer(m_Game.GetLocalPlayer().playerId).playerId);

            m_Game.ExecuteAction(endGame, true, false);
        }

        public void OnEndTurn()
        {
            // The local player's logic is used as HumanPlayerLogic to send the end-turn action,
            // after which the time warning is cleared.
            HumanPlayerLogic player = m_Game.GetLocalPlayer().Logic as HumanPlayerLogic;

            player.OnSingleInterfaceAction(View.EInterfaceAction.EndTurn);

            ToggleTimeWarning(false);
        }


        public static void ShowDCPopup()
        {
            // Replaces the stored reference with a new popup whose title and message come from
            // translation keys, and starts its countdown at once.
            m_DCPopup = Popup<DisconnectPopup>.Show(new PopupArgs(Utils.GetTranslation("PopUp/Text/LostConnection"), Utils.GetTranslation("PopUp/Text/Reconnect"))) as DisconnectPopup;
            m_DCPopup.StartTimer();
        }

        public static void HideDCPopup()
        {
            // StopTimer also hides the popup.
            if (m_DCPopup != null && m_DCPopup.IsShowing())
            {
                m_DCPopup.StopTimer();
            }
        }

        /// <summary>
        /// The mask and the text are always shown or hidden together.
        /// </summary>
        public void ToggleTimeWarning(bool v)
        {
            m_TimeWarningMask.gameObject.SetActive(v);
            m_TimeWarningText.gameObject.SetActive(v);
        }

        /// <summary>
        /// Hides only the turn view and the defense grid, leaving the offense grid and the player
        /// panels visible.
        /// </summary>
        public void HideAllButGrid()
        {
            m_TurnViewTransform.gameObject.SetActive(false);
            m_DefenseGridTransform.gameObject.SetActive(false);
        }
    }
}
