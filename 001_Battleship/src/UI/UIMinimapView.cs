/*
 * Lets the local player look at their own board for three seconds during their own SingleShot
 * turn, then switches back to the opponent's board. A button tap goes through _ShowOwnGrid, which
 * checks turn and state and starts ShowMapCoroutine by name. The coroutine shows the own grid,
 * raises the click shield, hides the action panel, waits and calls ReturnToOffensiveGrid. A shield
 * tap stops the coroutine and returns at once. The game view's grid-switch event decides whether
 * the button and shield are visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENLEREN;
using FENLEREN.Debugging;
using FENLEREN.UI;
using Battleship.Data;
using Battleship.GameLogic.Player;
using Battleship.View;

namespace Battleship.UI
{
    /// <summary>
    /// Minimap button. During the local player's turn, in SingleShot, it shows that player's own board for
    /// 3 seconds, then returns to the opponent's board. The shield catches taps to return early.
    /// </summary>
    public class UIMinimapView : MonoBehaviour
    {
        [SerializeField] private GameObject m_ClickShield;

        private Button m_Button;
        /// <summary>
        /// Set true when the coroutine starts and false in ReturnToOffensiveGrid; while true,
        /// further button taps do nothing.
        /// </summary>
        private bool m_ShowingMap = false;

        private void Awake()
        {
            m_Button = GetComponent<Button>();
            m_Button.onClick.AddListener(() =>
            {
                _ShowOwnGrid();
            });

            m_ClickShield.SetActive (false);
            m_ClickShield.GetComponent<Button> ().onClick.AddListener (() => {
                this.OnClickShieldButton();
            });

            Game game = GameController.Instance.GetGame();
            // Awake needs the game and its UIGameView to exist already; the handler runs on every
            // grid switch to refresh button and shield.
            game.UIGameView.SwitchGridEvent += _SwitchGridEvent;
        }

        private void OnClickShieldButton()
        {
            Game game = GameController.Instance.GetGame();
            bool isCurrentPlayerLocal = game.GetCurrentPlayer() == game.GetLocalPlayer();
            if (isCurrentPlayerLocal)
            {
                // The string form stops only coroutines started by name, as _ShowOwnGrid does;
                // stopping the pending wait keeps ReturnToOffensiveGrid from running a second
                // time.
                this.StopCoroutine("ShowMapCoroutine");
                    
                this.ReturnToOffensiveGrid();
            }
                
        }

        private void _SwitchGridEvent(string defId)
        {
            Game game = GameController.Instance.GetGame();
            bool isCurrentPlayerLocal = game.GetCurrentPlayer() == game.GetLocalPlayer();
            bool isSingleShotEnabled = isCurrentPlayerLocal && (game.GetCurrentPlayer().state == GamePlayer.EState.SingleShot);
            m_ClickShield.SetActive(m_ShowingMap);
            // Visible only on the local player's own turn in SingleShot.
            m_Button.gameObject.SetActive(isSingleShotEnabled);
        }

        private void _ShowOwnGrid ()
        {
            if (!m_ShowingMap) {
                M.Log ("UIMinimapView", "_ShowOwnGrid");

                Game game = GameController.Instance.GetGame ();
                if ((game.GetCurrentPlayer () == game.GetLocalPlayer ()) && (game.GetCurrentPlayer ().state == GamePlayer.EState.SingleShot)) {
                    M.Log ("UIMinimapView", "show player grid");
                    this.StartCoroutine ("ShowMapCoroutine");
                } else {
                    M.Log ("UIMinimapView", "do not show player grid");
                }
            }
        }

        IEnumerator ShowMapCoroutine()
        {
            this.m_ShowingMap = true;

            Game g = GameController.Instance.GetGame();
            string id = g.GetLocalPlayer().playerId;
            g.UIGameView.ShowGrid(id, false);

            m_ClickShield.SetActive (true);

            GamePlayer lp = g.GetLocalPlayer();
            // The local player's logic is expected to be HumanPlayerLogic, which owns the ability
            // buttons and action panel.
            HumanPlayerLogic hpl = lp.Logic as HumanPlayerLogic;
            UIPlayerInterface pi = hpl.GetUIPlayerInterface();
            // Abilities are switched off and the action panel made invisible while the own board
            // shows; ReturnToOffensiveGrid restores the alpha.
            pi.SetAbilityButtonsState(false);
            pi.actionPanelCanvasGroup.alpha = 0;

            yield return new WaitForSeconds(3f);

            ReturnToOffensiveGrid();
        }

        void ReturnToOffensiveGrid()
        {
            Game g = GameController.Instance.GetGame();
            GamePlayer lp = g.GetLocalPlayer();
            HumanPlayerLogic hpl = lp.Logic as HumanPlayerLogic;
            UIPlayerInterface pi = hpl.GetUIPlayerInterface();
            // The map itself is put away even when the turn has passed meanwhile; the player's
            // state change has then set the ability buttons.
            m_ShowingMap = false;
            m_ClickShield.SetActive(false);
            pi.actionPanelCanvasGroup.alpha = 1;
            // Returns early only when the local player is neither the current player nor in
            // SingleShot; then the opponent's board is not shown and the ability buttons are left
            // as they are.
            if ((lp != g.GetCurrentPlayer()) && (lp.state != GamePlayer.EState.SingleShot))
            {
                return;
            }
            
            string id = g.GetLocalPlayer().playerId;
            id = g.GetOpponentForPlayer(id).playerId;
            g.UIGameView.ShowGrid(id, false);

            pi.SetAbilityButtonsState(true);
        }
    }
}
