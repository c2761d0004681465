/*
 * Builds the player's action buttons from a fixed array of slots, maps each slot to an interface
 * action, and updates the buttons every frame from delegates that the game logic supplies. A click
 * parses the button's name back into an EInterfaceAction and forwards it to the registered
 * callback, so the name set in SetupButtons is what ties clicks and per-frame updates to actions.
 * Update does nothing until SetupButtons has run. A delegate or callback left null hides or
 * disables its control, or is skipped. The end-turn button is first revealed through a queued
 * feedback step; after that, Update toggles it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Battleship.Data;
using Battleship.Data.Action;
using Battleship.GameLogic.Player;
using Battleship.GameLogic.Rules;
using Battleship.Style;
using Battleship.UI;
using Battleship.FTUE;

namespace Battleship.View
{
    /// <summary>
    /// This MonoBehavior represent the UI buttons for the player to play the game.
    /// It also handles communication between player and the game through state changes while playing the game.
    /// </summary>
    public class UIPlayerInterface : MonoBehaviour
    {
        /// <summary>
        /// The owning logic answers these per action: its energy cost, its state icon, its
        /// instruction text, whether it can be chosen now (EStateTransitionErrorCode.None means
        /// yes), and whether accept or cancel may show.
        /// </summary>
        public delegate int GetActionCostDelegate(EInterfaceAction action);
        public delegate Sprite GetActionIconDelegate(EInterfaceAction action);
        public delegate string GetActionInstructionsDelegate(EInterfaceAction action);
        public delegate EStateTransitionErrorCode IsActionAvailableDelegate(EInterfaceAction action);
        public delegate bool IsButtonAvailableDelegate();

        [SerializeField]
        Transform m_AbilitiesContainer = null;
        [SerializeField]
        Transform m_ActionPanel = null;
        [SerializeField]
        Transform m_Waiting = null;

        EInterfaceAction m_CurrentAction = EInterfaceAction.SingleShot;
        Action<EInterfaceAction> m_OnInterfaceAction = null;
        Action<EInterfaceAction> m_OnInterfaceSingleAction = null;
        Action m_OnAcceptAction = null;
        Action m_OnCancelAction = null;

        [SerializeField]
        Button[] m_ActionButtons = null;

        /// <summary>
        /// Indexed in step with m_ActionButtons. An entry is null where the slot has no
        /// "Banner/Cost" child, and for the end-turn slot.
        /// </summary>
        TextMeshProUGUI[] m_ActionCostLabels = null;

        [SerializeField]
        Button m_AcceptButton = null;
        [SerializeField]
        Button m_CancelButton = null;

        [SerializeField]
        TextMeshProUGUI m_StateLabel = null;
        [SerializeField]
        Image m_StateIcon = null;

        [SerializeField]
        CanvasGroup m_ActionPanelCanvasGroup = null;

        [SerializeField]
        GameObject m_StateBackground = null;

        public Image stateIcon
        { 
            get 
            {
                return m_StateIcon;
            }
        }

        public CanvasGroup actionPanelCanvasGroup
        {
            get
            {
                return m_ActionPanelCanvasGroup;
            }
        }

        /// <summary>
        /// The slot-4 button. The end-turn state methods do nothing while it is null.
        /// </summary>
        Button m_EndTurnButton = null;

        IsActionAvailableDelegate m_IsActionAvailable = null;
        IsButtonAvailableDelegate m_IsAcceptAvailable = null;
        IsButtonAvailableDelegate m_IsCancelAvailable = null;
        GetActionInstructionsDelegate m_GetActionInstructions = null;
        GetActionIconDelegate m_GetActionIcon = null;
        GetActionCostDelegate m_GetActionCost = null;

        /// <summary>
        /// Built with Dictionary.Add, so two slots that resolve to the same action throw an
        /// ArgumentException. For example, slot 3 with no owned ability and a sixth slot would both
        /// stay at SingleShot.
        /// </summary>
        Dictionary<EInterfaceAction, Button> m_ButtonsByAction = null;

        bool m_HideAbilityButtons = false;
        bool m_ButtonsSetup = false;
        /// <summary>
        /// m_EndTurnShowing means the end-turn reveal feedback has been queued; m_CanUpdateEndTurn
        /// means that feedback has finished, so Update may toggle the button itself.
        /// </summary>
        bool m_EndTurnShowing = false;
        bool m_CanUpdateEndTurn = false;

        /// <summary>
        /// Starts hidden. m_EndTurnButton is still null here, so the end-turn part of Show does
        /// nothing.
        /// </summary>
        void Awake()
        {
            Show(false, false);
        }

        /// <summary>
        /// Dynamically generate buttons based on the player logic
        /// </summary>
        public void SetupButtons(GamePlayer localPlayer, bool hideAbilityButtons)
        {
            // Slots resolve by index: 0 Mine, 1 Sonar, 2 Bomb, 3 an owned ability, 4 EndTurn; any
            // later slot stays SingleShot. hideAbilityButtons hides slots 0 to 3 but never slot 4.
            m_HideAbilityButtons = hideAbilityButtons;

            m_ActionCostLabels = new TextMeshProUGUI[m_ActionButtons.Length];

            m_ButtonsByAction = new Dictionary<EInterfaceAction, Button>();

            for (int i = 0; i < m_ActionButtons.Length; ++i)
            {
                EInterfaceAction action = EInterfaceAction.SingleShot;
                string actionName = string.Empty;
                string actionCost = string.Empty;

                Button button = m_ActionButtons[i].GetComponent<Button>();

                switch (i)
                {
                    case 0:
                    {
                        button.gameObject.SetActive(!hideAbilityButtons);
                        action = EInterfaceAction.Mine;
                        break;
                    }
                    case 1:
                    {
                        button.gameObject.SetActive(!hideAbilityButtons);
                        action = EInterfaceAction.Sonar;
                        break;
                    }
                    case 2:
                    {
                        button.gameObject.SetActive(!hideAbilityButtons);
                        action = EInterfaceAction.Bomb;
                        break;
                    }
                    case 3:
                    {
                        button.gameObject.SetActive(!hideAbilityButtons);

                        // Steps through the enum values from FirstStrike to MultipleShot in order.
                        // The first one whose mapped action type id the local player owns an
                        // ability for is taken; if none matches, the slot stays SingleShot.
                        for (EInterfaceAction abilityAction = EInterfaceAction.FirstStrike; abilityAction <= EInterfaceAction.MultipleShot; abilityAction += 1)
                        {
                            GamePlayer.EState state = PlayerLogic.InterfaceActionToState(abilityAction);
                            string abilityId = PlayerLogic.StateToActionTypeId(state);

                            if (localPlayer.FindAbility(abilityId) != null)
                            {
                                action = abilityAction;
                                break;
                            }
                        }
                        break;
                    }
                    case 4:
                    {
                        action = EInterfaceAction.EndTurn;
                        m_EndTurnButton = button;
                        break;
                    }
                    default:
                        break;
                }

                actionName = action.ToString(); 

                // The enum name becomes the button name so that Update and OnActionPressed can
                // parse it back with Enum.Parse.
                button.name = actionName;

                // Clearing listeners first keeps a repeated SetupButtons call from stacking
                // handlers. actionName is local to each pass, so each closure keeps its own value.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(delegate() { OnActionPressed(actionName); });

                if (action != EInterfaceAction.EndTurn)
                {
                    if (!string.IsNullOrEmpty(actionName))
                    {
                        // The cost shows empty if no cost delegate is set yet; Update rewrites it
                        // every frame anyway.
                        actionCost = m_GetActionCost == null ? string.Empty : m_GetActionCost(action).ToString();
                    }

                    // Every non-EndTurn slot is used as an AbilityButton. Its textures are found
                    // by name; Mine, for example, gives "BtnMineOff" and "BtnMineDisabled".
                    AbilityButton abilityButton = button as AbilityButton;

                    Sprite textureOff = ResourceManager.LoadAbilityTexture(string.Format("{0}{1}{2}", "Btn", actionName, "Off"));
                    Sprite textureDisabled = ResourceManager.LoadAbilityTexture(string.Format("{0}{1}{2}", "Btn", actionName, "Disabled"));

                    abilityButton.Init(textureOff, textureDisabled, false);

                    Transform cost = m_ActionButtons[i].transform.Find("Banner/Cost");

                    if (cost != null)
                    {
                        m_ActionCostLabels[i] = cost.GetComponent<TextMeshProUGUI>();
                        m_ActionCostLabels[i].text = string.Format("{0}", actionCost);
                    }
                }

                m_ButtonsByAction.Add(action, button);
            }

            // Unblocks the per-frame logic in Update.
            m_ButtonsSetup = true;
        }

        public void SetInterfaceActionCallback(Action<EInterfaceAction> callback)
        {
            m_OnInterfaceAction = callback;
        }

        public void SetInterfaceSingleActionCallback(Action<EInterfaceAction> callback)
        {
            m_OnInterfaceSingleAction = callback;
        }

        public void SetAcceptActionCallback(Action callback)
        {
            m_OnAcceptAction = callback;
        }

        public void SetCancelActionCallback(Action callback)
        {
            m_OnCancelAction = callback;
        }

        public void OnAccept()
        {
            if (m_OnAcceptAction != null)
            {
                m_OnAcceptAction();
            }
        }

        public void OnCancel()
        {
            if (m_OnCancelAction != null)
            {
                m_OnCancelAction();
            }
        }

        public void SetIsActionAvailableDelegate(IsActionAvailableDelegate actionAvailableDelegate)
        {
            m_IsActionAvailable = actionAvailableDelegate;
        }

        public void SetIsAcceptAvailableDelegate(IsButtonAvailableDelegate buttonAvailableDelegate)
        {
            m_IsAcceptAvailable = buttonAvailableDelegate;
        }

        public void SetIsCancelAvailableDelegate(IsButtonAvailableDelegate buttonAvailableDelegate)
        {
            m_IsCancelAvailable = buttonAvailableDelegate;
        }

        public void SetGetActionInstructionsDelegate(GetActionInstructionsDelegate actionInstructionsDelegate)
        {
            m_GetActionInstructions = actionInstructionsDelegate;
        }

        public void SetGetActionIconDelegate(GetActionIconDelegate actionIconDelegate)
        {
            m_GetActionIcon = actionIconDelegate;
        }

        public void SetGetActionCostDelegate(GetActionCostDelegate actionCostDelegate)
        {
            m_GetActionCost = actionCostDelegate;
        }

        /// <summary>
        /// Displays the player buttons
        /// </summary>
        public void Show(bool show, bool showActionPanel = true)
        {
            // The ability container and the action panel both follow show. The end-turn button is
            // always hidden here, and Update decides when it comes back.
            m_AbilitiesContainer.gameObject.SetActive(show);
            SetActionPanelState(show);
            SetEndTurnButtonState(false);
        }

        public void ShowForfeit(Game game)
        {
        }

        /// <summary>
        /// Shows the interface unless it is the opponent's turn, then switches the opponent to AI
        /// logic and has it resolve against the game.
        /// </summary>
        void _ContinueWithAI(Game game)
        {
            GamePlayer opponent = game.GetOpponentForPlayer(game.GetLocalPlayer().playerId);

            if (game.currentPlayerTurn != opponent.playerId)
            {
                Show(true);
            }

            opponent.SetAIPlayerLogic();
            opponent.Resolve(game);
        }

        /// <summary>
        /// Ends the game by executing an ActionEndGame built with the opponent's id first and the
        /// local player's id second.
        /// </summary>
        void _EndGame(Game game)
        {
            GamePlayer opponent = game.GetOpponentForPlayer(game.GetLocalPlayer().playerId);

            ActionEndGame endGameAction = new ActionEndGame(opponent.playerId, game.GetLocalPlayer().playerId);
            game.ExecuteAction(endGameAction, true, true);
        }

        public void ShowEndGame(Game game)
        {
        }

        /// <summary>
        /// SetActive is called only when the state actually changes.
        /// </summary>
        void SetEndTurnButtonState(bool state)
        {
            if (m_EndTurnButton == null)
            {
                return;
            }

            if (m_EndTurnButton.gameObject.activeSelf != state)
            {
                m_EndTurnButton.gameObject.SetActive(state);
            }
        }

        /// <summary>
        /// A request to show is honoured only once Update has queued the end-turn reveal; a request
        /// to hide always applies. For example, calling this with true before end turn is available
        /// leaves the button hidden.
        /// </summary>
        public void ForceEndTurnButtonState(bool state)
        {
            if (state)
            {
                state &= m_EndTurnShowing;
            }

            if (m_EndTurnButton == null)
            {
                return;
            }

            if (m_EndTurnButton.gameObject.activeSelf != state)
            {
                m_EndTurnButton.gameObject.SetActive(state);
            }
        }

        public void SetAbilityButtonsState(bool state)
        {
            if (m_AbilitiesContainer.gameObject.activeSelf != state)
            {
                m_AbilitiesContainer.gameObject.SetActive(state);
            }
        }

        /// <summary>
        /// Only x comes from the grid placeholder, so the panel slides sideways under the active
        /// grid and keeps its own y and z.
        /// </summary>
        public void SetActionPanelPosition(Vector3 gridPlaceholderPos)
        {
            if (m_ActionPanel != null)
            {
                m_ActionPanel.transform.position = new Vector3(gridPlaceholderPos.x, m_ActionPanel.transform.position.y, m_ActionPanel.transform.position.z);
            }
        }

        public void SetActionPanelState(bool state)
        {
            if (m_ActionPanel != null && m_ActionPanel.gameObject.activeSelf != state)
            {
                m_ActionPanel.gameObject.SetActive(state);
            }
        }

        /// <summary>
        /// Sets the current action
        /// </summary>
        public void OnActionPressed(string action)
        {
            // Enum.Parse throws an ArgumentException for a name that is not an EInterfaceAction
            // member. The action is stored before the callback runs, so both the callback and the
            // next Update see it.
            m_CurrentAction = (EInterfaceAction)Enum.Parse(typeof(EInterfaceAction), action);

            if (m_OnInterfaceAction != null)
            {
                m_OnInterfaceAction(m_CurrentAction);
            }
        }

        /// <summary>
        /// Unlike OnActionPressed, this leaves m_CurrentAction unchanged.
        /// </summary>
        public void OnSingleActionPressed(string action)
        {
            EInterfaceAction interfaceAction = (EInterfaceAction)Enum.Parse(typeof(EInterfaceAction), action);

            if (m_OnInterfaceSingleAction != null)
            {
                m_OnInterfaceSingleAction(interfaceAction);
            }
        }

        public void Reset()
        {
            m_CurrentAction = EInterfaceAction.SingleShot;

            // Clearing both flags makes the next available end turn go through the reveal feedback
            // again.
            m_CanUpdateEndTurn = m_EndTurnShowing = false;
        }

        Button _GetButtonByAction(EInterfaceAction action)
        {
            Button button = null;

            // Returns null for an action that has no button.
            m_ButtonsByAction.TryGetValue(action, out button);

            return button;
        }
        
        void Update()
        {
            if (!m_ButtonsSetup)
            {
                return;
            }

            // Polled every frame; each button stays hidden while its delegate is missing.
            m_AcceptButton.gameObject.SetActive(m_IsAcceptAvailable == null ? false : m_IsAcceptAvailable());
            m_CancelButton.gameObject.SetActive(m_IsCancelAvailable == null ? false : m_IsCancelAvailable());

            for (int i = 0; i < m_ActionButtons.Length; ++i)
            {
                // Depends on the button name set in SetupButtons.
                EInterfaceAction action = (EInterfaceAction)Enum.Parse(typeof(EInterfaceAction), m_ActionButtons[i].name);

                // An exact type match, so a subclass of AbilityButton counts as a plain button and
                // takes the SetActive branches below.
                bool isAbilityButton = m_ActionButtons[i].GetType().Equals(typeof(AbilityButton));

                // While abilities are hidden, ability buttons get no cost, highlight or
                // availability updates.
                if (isAbilityButton && m_HideAbilityButtons)
                {
                    continue;
                }

                if (m_ActionCostLabels[i] != null)
                {
                    m_ActionCostLabels[i].text = m_GetActionCost == null ? string.Empty : m_GetActionCost(action).ToString(); 
                }

                // The selected action's button is highlighted and skips the availability check, so
                // it keeps whatever enabled or active state it already had.
                if (_GetButtonByAction(m_CurrentAction) == m_ActionButtons[i])
                {
                    if (isAbilityButton)
                    {
                        ((AbilityButton)m_ActionButtons[i]).Highlight = true;
                    }

                    continue;
                }

                if (isAbilityButton)
                {
                    ((AbilityButton)m_ActionButtons[i]).Highlight = false;
                }

                // With no availability delegate, every unselected button is disabled or hidden.
                if (m_IsActionAvailable == null)
                {
                    if (isAbilityButton)
                    {
                        ((AbilityButton)m_ActionButtons[i]).Enabled = false;
                    }
                    else
                    {
                        m_ActionButtons[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    switch (m_IsActionAvailable(action))
                    {
                        case EStateTransitionErrorCode.None:
                        {
                            if (isAbilityButton)
                            {
                                ((AbilityButton)m_ActionButtons[i]).Enabled = true;
                            }
                            else
                            {
                                // The first time end turn becomes available, the button is shown
                                // through the feedback queue and not directly. When that feedback
                                // completes, it sets m_CanUpdateEndTurn. Setting m_EndTurnShowing
                                // stops the feedback from being queued again on every frame.
                                if (!m_EndTurnShowing)
                                {
                                    FeedbackController.Instance.Append(new FeedbackShowEndTurnButton(m_EndTurnButton, true, delegate() { m_CanUpdateEndTurn = true; }));

                                    Game game = GameController.Instance.GetGame();

                                    // The end-turn lesson is queued only after turn 0, in
                                    // Commanders mode, on the local player's turn, with at least 2
                                    // energy.
                                    if (game.currentTurn > 0)
                                    {
                                        if (game.GameModifiers.GameMode == EGameMode.Commanders && game.currentPlayerTurn == game.GetLocalPlayer().playerId && game.GetLocalPlayer().Energy >= 2)
                                        {
                                            FeedbackController.Instance.Append(new FeedbackFTUELesson(EFTUEIds.EndTurn));
                                        }
                                    }

                                    m_EndTurnShowing = true;
                                }
                                else
                                {
                                    // After the reveal feedback finishes, end turn stays visible
                                    // only while SingleShot is the selected action.
                                    if (m_CanUpdateEndTurn)
                                    {
                                        m_ActionButtons[i].gameObject.SetActive(m_CurrentAction == EInterfaceAction.SingleShot);
                                    }
                                }
                            }
                            break;
                        }
                        // Any failed rule disables an ability button or hides another button.
                        // Clearing m_EndTurnShowing makes the next available state queue the
                        // reveal again, while m_CanUpdateEndTurn stays set until Reset.
                        case EStateTransitionErrorCode.HasEnergyTransitionRule:
                        case EStateTransitionErrorCode.HasMissedCellTransitionRule:
                        case EStateTransitionErrorCode.HasHitCellTransitionRule:
                        case EStateTransitionErrorCode.HasEnergyForAbilityTransitionRule:
                        {
                            if (isAbilityButton)
                            {
                                ((AbilityButton)m_ActionButtons[i]).Enabled = false;
                            }
                            else
                            {
                                m_ActionButtons[i].gameObject.SetActive(false);

                                m_EndTurnShowing = false;
                            }

                            break;
                        }
                        default:
                        {
                            if (isAbilityButton)
                            {
                                ((AbilityButton)m_ActionButtons[i]).Enabled = false;
                            }
                            else
                            {
                                m_ActionButtons[i].gameObject.SetActive(false);

                                m_EndTurnShowing = false;
                            }

                            break;
                        }
                    }
                }
            }

            if (m_GetActionInstructions != null)
            {
                m_StateLabel.text = m_GetActionInstructions(m_CurrentAction);

                // The background shows only when there is instruction text.
                m_StateBackground.SetActive(m_StateLabel.text != string.Empty);
            }

            // With an icon, the label moves right to x 158 and shrinks to 502 by 90 to make room.
            // With no icon, or no icon delegate, it sits at x 35 at 555 by 100.
            if (m_GetActionIcon != null)
            {
                Sprite sprite = m_GetActionIcon(m_CurrentAction);
                if (sprite != null)
                {
                    m_StateIcon.sprite = sprite;
                    m_StateIcon.gameObject.SetActive(true);
                    m_StateLabel.rectTransform.anchoredPosition = new Vector2(158f, 0f);
                    m_StateLabel.rectTransform.sizeDelta = new Vector2(502f, 90f);
                }
                else
                {
                    m_StateIcon.gameObject.SetActive(false);
                    m_StateLabel.rectTransform.anchoredPosition = new Vector2(35f, 0f);
                    m_StateLabel.rectTransform.sizeDelta = new Vector2(555f, 100f);
                }
            }
            else
            {
                m_StateIcon.gameObject.SetActive(false);
                m_StateLabel.rectTransform.anchoredPosition = new Vector2(35f, 0f);
                m_StateLabel.rectTransform.sizeDelta = new Vector2(555f, 100f);
            }
        }
    }
}
