/*
 * Action-button panel for the local player, driven entirely by callbacks and delegates injected by
 * a controller. Button presses pass enum names as strings; these are parsed to EInterfaceAction
 * and forwarded. Each frame, Update polls the delegates to decide each button's visibility,
 * interactability, cost label and the instruction text. The panel also opens the forfeit popup and
 * the end-game stats, and it handles the two forfeit choices. Awake hides the panel, and Start
 * builds the cost-label lookup before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;
using Battleship.View;
using Battleship.GameLogic.Rules;
using System;
using Battleship.Data.Action;

namespace Battleship.Prototyping
{


    /// <summary>
    /// Button interface for the player to initiate actions etc.
    /// </summary>
    public class PlayerInterface : MonoBehaviour
    {
        /// <summary>
        /// Returns an error code for an action: None enables its button, the four
        /// Has...TransitionRule codes show it disabled, and any other code hides it.
        /// </summary>
        public delegate EStateTransitionErrorCode IsActionAvailableDelegate(EInterfaceAction action);
        public delegate bool IsButtonAvailableDelegate();
        public delegate string GetActionInstructionsDelegate(EInterfaceAction action);
        public delegate int GetActionCostDelegate(EInterfaceAction action);

        [SerializeField]
        private Transform m_Container;
        [SerializeField]
        private Transform m_Waiting;

        private Action<EInterfaceAction> m_OnInterfaceAction;
        private Action<EInterfaceAction> m_OnInterfaceSingleAction;
        private Action m_OnAcceptAction;
        private Action m_OnCancelAction;

        [SerializeField]
        private Button[] m_ActionButtons;

        /// <summary>
        /// Filled in Start; index i matches m_ActionButtons[i] and the EInterfaceAction value i.
        /// </summary>
        private Text[] m_ActionCostLabels;

        [SerializeField]
        private Button m_AcceptButton;
        [SerializeField]
        private Button m_CancelButton;

        [SerializeField]
        private Text m_StateLabel;

        [SerializeField]
        private EndGameStats m_EndGameStats;
        [SerializeField]
        private OpponentForfeitedPopup m_OpponentForfeitedPopup;

        private IsActionAvailableDelegate m_IsActionAvailable;
        private IsButtonAvailableDelegate m_IsAcceptAvailable;
        private IsButtonAvailableDelegate m_IsCancelAvailable;

        private GetActionInstructionsDelegate m_GetActionInstructions;
        private GetActionCostDelegate m_GetActionCost;

        /// <summary>
        /// The selected action; Update hides its button so it cannot be picked again.
        /// </summary>
        private EInterfaceAction m_CurrentAction = EInterfaceAction.SingleShot;

        private void Awake()
        {
            // Passing false for showWaiting hides the container without touching the waiting
            // indicator.
            Show(false, false); //Hide straight after awake to hide from the start
        }
        private void Start()
        {
            // Fixed at 20, so m_ActionButtons needs exactly 20 entries: fewer throws here, and
            // more overruns this array in Update.
            m_ActionCostLabels = new Text[20];

            for (int i = 0; i < 20; ++i)
            {
                Transform costTransform = m_ActionButtons[i].transform.Find("Cost");
                // Buttons with no child named "Cost" keep a null label and are skipped in Update.
                if (costTransform != null)
                {
                    m_ActionCostLabels[i] = costTransform.GetComponent<Text>();
                }
            }
        }

        public void SetInterfaceActionCallback(Action<EInterfaceAction> callback)
        {
            this.m_OnInterfaceAction = callback;
        }
        public void SetInterfaceSingleActionCallback(Action<EInterfaceAction> callback)
        {
            this.m_OnInterfaceSingleAction = callback;
        }
        public void SetAcceptActionCallback(Action callback)
        {
            this.m_OnAcceptAction = callback;
        }
        public void SetCancelActionCallback(Action callback)
        {
            this.m_OnCancelAction = callback;
        }

        /// <summary>
        /// Does nothing if no accept callback was set.
        /// </summary>
        public void OnAccept()
        {
            if(m_OnAcceptAction != null)
            {
                m_OnAcceptAction();
            }
        }
        public void OnCancel()
        {
            if(m_OnCancelAction != null)
            {
                m_OnCancelAction();
            }
        }

        public void SetIsActionAvailableDelegate(IsActionAvailableDelegate actionAvailableDelegate)
        {
            this.m_IsActionAvailable = actionAvailableDelegate;
        }
        public void SetIsAcceptAvailableDelegate(IsButtonAvailableDelegate buttonAvailableDelegate)
        {
            this.m_IsAcceptAvailable = buttonAvailableDelegate;
        }
        public void SetIsCancelAvailableDelegate(IsButtonAvailableDelegate buttonAvailableDelegate)
        {
            this.m_IsCancelAvailable = buttonAvailableDelegate;
        }

        public void SetGetActionInstructionsDelegate(GetActionInstructionsDelegate actionInstructionsDelegate)
        {
            this.m_GetActionInstructions = actionInstructionsDelegate;
        }

        public void SetGetActionCostDelegate(GetActionCostDelegate actionCostDelegate)
        {
            this.m_GetActionCost = actionCostDelegate;
        }

        

        /// <summary>
        /// When showWaiting is true, the waiting indicator is shown exactly when the container is
        /// hidden.
        /// </summary>
        public void Show(bool show, bool showWaiting = true)
        {
            m_Container.gameObject.SetActive(show);

            if(showWaiting)
            {
                m_Waiting.gameObject.SetActive(!show);
            }
            
        }
        
        
        public void ShowForfeit(Game game)
        {
            // While the popup is already open, further calls are ignored.
            if (!m_OpponentForfeitedPopup.gameObject.activeSelf)
            {
                m_OpponentForfeitedPopup.gameObject.SetActive(true);

                m_OpponentForfeitedPopup.Show(game, _ContinueWithAI, _EndGame);
            }
        }

        /// <summary>
        /// Hides the popup and switches the opponent to AI logic. If the turn is not the
        /// opponent's, the local player's panel is shown again before Resolve runs.
        /// </summary>
        private void _ContinueWithAI(Game game)
        {
            m_OpponentForfeitedPopup.gameObject.SetActive(false);

            GamePlayer opponent = game.GetOpponentForPlayer(game.GetLocalPlayer().playerId);

            //Local player can go again
            if (game.currentPlayerTurn != opponent.playerId)
            {
                Show(true);
            }

            opponent.SetAIPlayerLogic();
            opponent.Resolve(game);
        }

        private void _EndGame(Game game)
        {
            m_OpponentForfeitedPopup.gameObject.SetActive(false);

            GamePlayer opponent = game.GetOpponentForPlayer(game.GetLocalPlayer().playerId);

            ActionEndGame actionEndGame = new ActionEndGame(opponent.playerId, game.GetLocalPlayer().playerId);
            game.ExecuteAction(actionEndGame, true, true);
        }

        public void ShowEndGame(Game game)
        {
            // Only the first call shows the stats; while the panel stays active, later calls leave
            // the user stats untouched.
            if (!m_EndGameStats.gameObject.activeSelf)
            {
                m_EndGameStats.gameObject.SetActive(true);

                //Show endGameStats
                m_EndGameStats.GetComponent<EndGameStats>().Show(game);
            }
        }

        /// <summary>
        /// Open/select an interface action
        /// </summary>
        /// <param name="action"></param>
        public void OnActionPressed(string action)
        {
            // Enum.Parse is case-sensitive and throws an ArgumentException for a name that is not
            // a member, such as a typo in a button's argument.
            m_CurrentAction = (EInterfaceAction)Enum.Parse(typeof(EInterfaceAction), action);

            if(m_OnInterfaceAction != null)
            {
                m_OnInterfaceAction(m_CurrentAction);
            }
        }

        /// <summary>
        /// Immediately commit to action
        /// </summary>
        /// <param name="action"></param>
        public void OnSingleActionPressed(string action)
        {
            // Unlike OnActionPressed, the selected action is left unchanged.
            EInterfaceAction enumAction = (EInterfaceAction)Enum.Parse(typeof(EInterfaceAction), action);

            if (m_OnInterfaceSingleAction != null)
            {
                m_OnInterfaceSingleAction(enumAction);
            }
        }

        /// <summary>
        /// Unity also calls a method named Reset when the component is reset in the editor.
        /// </summary>
        public void Reset()
        {
            m_CurrentAction = EInterfaceAction.SingleShot;
        }

        // Update is called once per frame
        void Update()
        {
            // A null delegate hides the button.
            m_AcceptButton.gameObject.SetActive(m_IsAcceptAvailable == null ? false : m_IsAcceptAvailable());
            m_CancelButton.gameObject.SetActive(m_IsCancelAvailable == null ? false : m_IsCancelAvailable());
            
            // The loop index doubles as the EInterfaceAction value, so the button order must
            // follow the enum order.
            for(int i = 0; i < m_ActionButtons.Length; ++i)
            {
                if(m_ActionCostLabels[i] != null)
                {
                    // Cost labels are updated even for buttons hidden below.
                    m_ActionCostLabels[i].text = m_GetActionCost == null ? string.Empty : m_GetActionCost((EInterfaceAction)i).ToString();
                }

                //Disable button for current selected action
                if ((int)m_CurrentAction == i)
                {
                    // The selected action's button is hidden before availability is checked.
                    m_ActionButtons[i].gameObject.SetActive(false);
                    continue;
                }

                if (m_IsActionAvailable == null)
                {
                    // Without an availability delegate, every button except the selected one is
                    // hidden as well.
                    m_ActionButtons[i].gameObject.SetActive(false);
                    continue;
                }

                //Check if button needs to be interactable
                switch (m_IsActionAvailable((EInterfaceAction)i))
                {
                    case EStateTransitionErrorCode.None:
                        m_ActionButtons[i].gameObject.SetActive(true);
                        m_ActionButtons[i].interactable = true;
                        break;
                        
                    case EStateTransitionErrorCode.HasEnergyTransitionRule:
                    case EStateTransitionErrorCode.HasMissedCellTransitionRule:
                    case EStateTransitionErrorCode.HasHitCellTransitionRule:
                    case EStateTransitionErrorCode.HasEnergyForAbilityTransitionRule:
                        m_ActionButtons[i].gameObject.SetActive(true);
                        m_ActionButtons[i].interactable = false;
                        break;

                    // Any other error code hides the button completely.
                    default:
                        m_ActionButtons[i].gameObject.SetActive(false);
                        break;
               }
            }

            // Without this delegate the state label keeps its last text.
            if(m_GetActionInstructions != null)
            {
                m_StateLabel.text = m_GetActionInstructions(m_CurrentAction);
            }
        }

    }
}
