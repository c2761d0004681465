/*
 * Runs the fleet deployment screen, where the local player places ships on a grid before a match
 * starts. Setup builds one ship view per slot in the deploy view and auto-places a random
 * five-ship fleet. After that, Update handles every frame's input: dragging ships, tapping to
 * rotate and tapping slots, while HighlightErrors re-checks placement and turns the Ready button
 * on or off. The ship views in m_Ships and the slots in m_PlayerDeployView share fleet indices, so
 * view i always pairs with slot i. Ready commits the fleet to the player and its grid. Against AI
 * it goes straight to gameplay; otherwise it waits for GameSparks callbacks and a countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using Battleship.View;
using System.Collections;
using FENLEREN.Utils;
using FENLEREN.Debugging;
using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.Data.Logic;
using FENLEREN;
using Battleship.GameSparks;
using FENLEREN.Analytics;
using Battleship.Audio;

namespace Battleship.UI.MenuSystem {
    public class FleetDeploymentMenu : Menu<FleetDeploymentMenu> {
        private MenuArgs m_MenuArgs;

        [HeaderAttribute("Menu Specific")]
        [SerializeField]
        private TextMeshProUGUI m_NameLabel;
        [SerializeField]
        private Image m_PlayerCommanderAvatar;
        [SerializeField]
        private Battleship.View.LifeBar m_Lifebar;
        [SerializeField]
        private Transform m_GridHeader;
        [SerializeField]
        private TextMeshProUGUI m_DeployedShipsLabel;
        [SerializeField]
        private UIGridView m_GridView;
        [SerializeField]
        private Transform m_PlayerDeployViewContainer;
        [SerializeField]
        private Battleship.View.Deploy.UIPlayerDeployView m_PlayerDeployView;
        [SerializeField]
        private AbilitiesCostPanel m_AbilitiesCostPanel;
        [SerializeField]
        private Transform m_GridContainer;
        [SerializeField]
        private Button m_ReadyButton;
        [SerializeField]
        private Button m_RearrangeButton;
        [SerializeField]
        private Image m_PlayerReadyCheck;
        [SerializeField]
        private Image m_OpponentReadyCheck;
        [SerializeField]
        private TextMeshProUGUI m_CountdownLabel;
        [SerializeField]
        private Image m_OpponentCommanderAvatar;
        [SerializeField]
        private TextMeshProUGUI m_OpponentNameLabel;
        [SerializeField]
        private TextMeshProUGUI m_OpponentStateLabel;

        [SerializeField]
        private Transform[] m_PlayerReadyDisabledComponents;

        [SerializeField]
        private TextMeshProUGUI m_MoveInstructionLabel;
        [SerializeField]
        private TextMeshProUGUI m_RotateInstructionLabel;
        [SerializeField]
        private Image m_MoveIcon;
        [SerializeField]
        private Image m_RotateIcon;
        [SerializeField]
        private Sprite m_MoveSpriteMobile;
        [SerializeField]
        private Sprite m_MoveSpriteSteam;
        [SerializeField]
        private Sprite m_RotateSpriteMobile;
        [SerializeField]
        private Sprite m_RotateSpriteSteam;

        /// <summary>
        /// Ship views, indexed by fleet index; entry i pairs with m_PlayerDeployView[i] throughout
        /// the class.
        /// </summary>
        private List<View.UIPlayerShipView> m_Ships = new List<View.UIPlayerShipView>();
        private View.UIPlayerShipView m_SelectedShip = null;
        private Vector3 m_SelectedShipDisPosition = default(Vector3);
        /// <summary>
        /// Id of the compartment grabbed on pointer down, so dragging and rotating keep that
        /// compartment under the pointer.
        /// </summary>
        private Coord m_SelectedShipCompartmentOffset = new Coord();
        /// <summary>
        /// Set once the pointer has moved more than 10 pixels from the press point. It separates a
        /// drag from a tap on release.
        /// </summary>
        private bool m_Dragging = false;
        private Vector3 m_MouseStartPosition = default(Vector3);

        private View.Deploy.UIPlayerShipSlot m_SelectedSlot;

        private Game m_Game;
        private GamePlayer m_Player;

        /// <summary>
        /// Kept across Setup calls and only captured while still zero, so the grid's authored X
        /// position is read once, before Setup moves it to 0 in classic mode.
        /// </summary>
        private float m_GridContainerXOffset;
        /// <summary>
        /// While true, Update ignores input and skips validation, and the Ready button acts as
        /// Cancel.
        /// </summary>
        private bool m_Ready;
        /// <summary>
        /// Decided on each press and kept until the next press. Presses that start over a game
        /// object (per GameController) leave the grid input inactive.
        /// </summary>
        private bool m_IsPointerActive;

        private int m_NumMoves;
        private int m_NumRotations;
        private int m_NumRearranges;

        /// <summary>
        /// Switches between the classic layout (hidden deploy panel, grid centred, header child 1)
        /// and the slot panel layout (panel shown, grid offset, header child 0, ships can float
        /// off-grid).
        /// </summary>
        private bool classicRearrange = true;

        public FleetDeploymentMenu() {
        }

        public static void Show(MenuArgs args) {
            FleetDeploymentMenu.Open(args, MenuAnimator.EAnimation.NoOverride);
        }

        public static void Hide() {
            FleetDeploymentMenu.Close(MenuAnimator.EAnimation.NoOverride);
        }

        // called once - when menu is first created
        override protected void Setup() {
            // m_BaseArgs must be a MenuArgs. Otherwise m_MenuArgs is null and the next line
            // throws.
            m_MenuArgs = m_BaseArgs as MenuArgs;
            m_Game = m_MenuArgs.Game;

            m_Ready = false;
            m_IsPointerActive = false;
            m_PlayerReadyCheck.gameObject.SetActive(false);

            if (m_Game != null) {
                m_Player = m_Game.GetLocalPlayer();
                // The player is handed to GameSparksService only for non-AI variations, which the
                // ready handshake in _SetReady depends on.
                if (m_Game.GameModifiers.Variation != EVariation.VsAI) {
                    GameSparksService.Instance.SetGamePlayer(m_Player);
                }

                // update ui
                m_NameLabel.text = Utils.StandardizeFBDisplayName(m_Player.playerdisplayName);
                m_PlayerCommanderAvatar.sprite = ResourceManager.LoadCommanderTexture($"{m_Player.commanderId}_AVATAR");

                var opponent = m_Game.GetOpponentForPlayer(m_Player.playerId);
                m_OpponentCommanderAvatar.sprite = ResourceManager.LoadCommanderTexture($"{opponent.commanderId}_AVATAR");

                // A faked multiplayer match against AI is still shown with the opponent's display
                // name, like a real multiplayer game.
                var fbMatchCase = m_Game.OpponentInfo != null && m_Game.OpponentInfo.IsFakeMPMatch;
                var isMP = m_Game.GameModifiers.Variation != EVariation.VsAI || fbMatchCase;
                var translatedOppName = Utils.GetTranslation("General/Commander/" + opponent.commanderId.ToUpper());
                m_OpponentNameLabel.text = isMP ? Utils.StandardizeFBDisplayName(m_Game.OpponentInfo.DisplayName) : translatedOppName;
                // An AI opponent is marked ready at once, since no deploy-ready event will ever
                // come for it.
                SetOppDeployReady(opponent.logicType == GamePlayer.ELogicType.AI);
                // init grid view with cells
                m_GridView.Construct(0, true, m_MenuArgs.Game.players[0]);
                // init ui ships
                FleetDesc fleetDesc = DataStore.LoadFleetDesc(m_Player.fleetDescId);
                ShipDesc[] shipDescsToDisplay = fleetDesc.ships;
                if (!classicRearrange) {
                    shipDescsToDisplay = fleetDesc.allShips;
                }

                //remember m_GridContainer Offset
                if (m_GridContainerXOffset == 0)
                {
                    // If the container sits at x = 0, the fixed fallback 368 is stored as the
                    // offset used for the non-classic layout.
                    m_GridContainerXOffset = (m_GridContainer.transform.localPosition.x != 0) ? m_GridContainer.transform.localPosition.x : 368;
                }

                m_PlayerDeployViewContainer.gameObject.SetActive(!classicRearrange);
                m_GridContainer.transform.localPosition = new Vector3(classicRearrange ? 0 : m_GridContainerXOffset, m_GridContainer.transform.localPosition.y, m_GridContainer.transform.localPosition.z);
                m_GridHeader.GetChild(0).gameObject.SetActive(!classicRearrange);
                m_GridHeader.GetChild(1).gameObject.SetActive(classicRearrange);
                m_AbilitiesCostPanel.gameObject.SetActive(m_MenuArgs.SelectedGameMode != EGameMode.Classic);
                // player deploy view
                m_PlayerDeployView.Init(m_Game.players[0], m_MenuArgs.SelectedGameMode != EGameMode.Classic ? m_AbilitiesCostPanel : null, classicRearrange, m_Game.GameModifiers.DynamicAbilityCosts);

                m_Game.UIGameView.DeployGridView = m_GridView;
                m_Game.UIGameView.DeploySlotsView = m_PlayerDeployView;

                // The loop runs over the fleet's descriptors, but each view takes its descriptor
                // from the slot at the same index. This assumes Init gave the deploy view at least
                // as many slots as there are descriptors. Each view starts detached, hidden and
                // floating until auto-deploy places it.
                for (int i = 0; i < shipDescsToDisplay.Length; i++) {
                    View.UIPlayerShipView shipView = View.UIPlayerShipView.Create(m_GridView.m_ShipLayer);
                    shipView.Init(m_GridView, m_PlayerDeployView[i].shipDesc, i);
                    shipView.Detach();
                    shipView.EnableRender(false);
                    shipView.SetFloating(true);
                    m_Ships.Add(shipView);
                }

                // PerformAutoDeploy needs the views created above, and the life bar needs the
                // deployed-ship count it produces, so these two steps come in this order.
                PerformAutoDeploy(); // initial placement
                m_Lifebar.Init(GetNumCompartmentsForDeployedShips(), true);
                // create a cancel group so i can enable/disable raycast targets
                m_GridView.m_ShipLayer.gameObject.AddComponent<CanvasGroup>();
                // Overwrites the second entry of the authored array with the ship layer. The
                // CanvasGroup just added makes _SetReady fade that layer instead of deactivating
                // it. The array needs at least two entries.
                m_PlayerReadyDisabledComponents[1] = m_GridView.m_ShipLayer;
                m_MoveInstructionLabel.text = Utils.GetTranslation("DeployFleet/Text/DragToMove");
                m_RotateInstructionLabel.text = Utils.GetTranslation("DeployFleet/Text/TapToRotate");
                m_MoveIcon.sprite = m_MoveSpriteMobile;
                m_RotateIcon.sprite = m_RotateSpriteMobile;

                // Only reached when a Game was passed in; with no game the menu leaves every label
                // and view unset.
                GameController.Instance.SetGame(m_Game);
            }
        }

        /// <summary>
        /// Only logs the clicked cell's id.
        /// </summary>
        private void HandleCellClicked(UICellView cell) {
            M.LogWarningF("UI.FleetDeploymentMenu", "Clicked cell {0}", cell.data.id.ToString());
        }

        /// <summary>
        /// Undocks the slot's ship if it is docked; a slot that is already undocked is left as it
        /// is.
        /// </summary>
        private void HandleSlotClicked(View.Deploy.UIPlayerShipSlot slot) {
            M.LogWarningF("UI.FleetDeploymentMenu", "Clicked slot {0}", slot.shipDesc.id);

            if (slot.shipIsDocked) {
                slot.SetDocked(false);
            }
        }

        private void _UpdateSlotsState(bool valid) {
            m_PlayerDeployView.UpdateSlotsState(valid);
        }

        /// <summary>
        /// Counts slots that are not docked. It walks m_Ships, so a slot with no matching ship view
        /// is never counted.
        /// </summary>
        private int GetNumDeployedShips() {
            int count = 0;
            for (int i = 0; i < m_Ships.Count; i++) {
                if (!m_PlayerDeployView[i].shipIsDocked) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Sums the compartment counts of undocked ships. Setup uses this total for the life bar,
        /// and HighlightErrors uses it in non-classic mode.
        /// </summary>
        private int GetNumCompartmentsForDeployedShips() {
            int count = 0;
            for (int i = 0; i < m_Ships.Count; i++) {
                if (!m_PlayerDeployView[i].shipIsDocked) {
                    count += m_PlayerDeployView[i].shipDesc.compartments.Length;
                }
            }
            return count;
        }

        /// <summary>
        /// Runs every frame from Update while not ready. It checks each deployed ship against the
        /// grid and against the other deployed ships. A result of 0 means the position is valid;
        /// any other value marks that ship invalid. The Ready button is enabled only when every
        /// ship is valid and exactly five are deployed.
        /// </summary>
        public void HighlightErrors() {
            List<Data.Ship> ships = new List<Data.Ship>();
            for (int i = 0; i < m_Ships.Count; i++) {
                if (!m_PlayerDeployView[i].shipIsDocked) {
                    // The temp ship keeps the view index as its fleet index, so m_Ships can be
                    // looked up by fleetIndex below.
                    ships.Add(m_Ships[i].CreateTempShip(i));
                }
            }

            Data.Ship[] shipsToCheck = ships.ToArray();

            bool valid = true;
            for (int i=0; i< shipsToCheck.Length; i++) {
                int ret = GridLogic.ShipPositionValid(m_Player.grid, shipsToCheck[i], shipsToCheck);
                m_Ships[shipsToCheck[i].fleetIndex].SetValid(ret == 0);

                if (ret != 0) {
                     valid = false;
                }
            }

            int numDeployedShips = GetNumDeployedShips();

            valid &= (numDeployedShips == 5);
            // An invalid fleet dims the button to 30% alpha, and it also stops being interactable.
            m_ReadyButton.image.color = valid ? Color.white : Color.white * new Color(1, 1, 1, 0.3f);
            m_ReadyButton.interactable = !m_Ready && valid;

            if (!classicRearrange) {
                _UpdateSlotsState(valid);
                _UpdateDeployedShipsLabel(numDeployedShips);
                m_Lifebar.SetMaxLife(GetNumCompartmentsForDeployedShips());
            }
        }

        /// <summary>
        /// With five ships the whole "5/5" is green. Otherwise only the count is red, for example a
        /// red "3" followed by "/5".
        /// </summary>
        private void _UpdateDeployedShipsLabel(int numDeployedShips) {
            if (numDeployedShips == 5) {
                m_DeployedShipsLabel.text = $"<color=#{ColorUtility.ToHtmlStringRGB(Color.green)}>{numDeployedShips.ToString()}/5</color>";
            }
            else {
                m_DeployedShipsLabel.text = $"<color=#{ColorUtility.ToHtmlStringRGB(Color.red)}>{numDeployedShips.ToString()}</color>/5";
            }
        }

        /// <summary>
        /// Destroys all ship views and slots, so Setup must run again before this menu holds a
        /// fleet.
        /// </summary>
        public void Exit() {
            _ClearSelection();
            CleanUp();
            m_Ready = false;
        }

        /// <summary>
        /// Resets every ship to hidden, floating and docked. It then picks five distinct ships and
        /// lets GridLogic place them at random.
        /// </summary>
        public void PerformAutoDeploy() {
            for (int i = 0; i < m_Ships.Count; i++) {
                m_Ships[i].SetFloating(true);
                m_Ships[i].EnableRender(false);
                m_PlayerDeployView[i].SetDocked(true);
            }
            // create temporary shadow logic ships
            Data.Ship[] shipsToDeploy = new Data.Ship[5];
            for (int i = 0; i < shipsToDeploy.Length; i++) {
                // Picks r in [0, Count - i). The positions r..Count-1 hold at least i + 1 entries,
                // and only i ships are already picked, so the forward walk always finds a floating
                // ship before the end. For example, with Count = 5 and i = 4, r is 0 and the walk
                // stops at the one ship left.
                int randomFleetIndex = GameController.s_Random.Next(m_Ships.Count - i);
                while (!m_Ships[randomFleetIndex].isFloating) {
                    randomFleetIndex++;
                }
                // Clearing floating marks this ship as taken, so later draws step past it.
                m_Ships[randomFleetIndex].SetFloating(false); // toggle floating for prospective index
                shipsToDeploy[i] = m_Ships[randomFleetIndex].CreateTempShip(randomFleetIndex);
            }
            GridLogic.RandomPlaceShips(m_Player.grid, shipsToDeploy, false);

            // Copies each generated location and rotation back to its view through the fleet index
            // kept on the temp ship, then shows the ship and undocks its slot.
            for (int i = 0; i < shipsToDeploy.Length; i++) {
                int fleetIdx = shipsToDeploy[i].fleetIndex;
                View.UIPlayerShipView shipView = m_Ships[fleetIdx];
                shipView.SetLocation(shipsToDeploy[i].location);
                shipView.SetRotation(shipsToDeploy[i].rotation);
                shipView.EnableRender(true);
                m_PlayerDeployView[fleetIdx].SetDocked(false);
            }
        }

        /// <summary>
        /// Re-randomises only the ships already on the grid. Docked ships stay docked, and the
        /// rearrange count goes into the FleetDeployed analytics event.
        /// </summary>
        public void PerformAutoRearrange() {
            m_NumRearranges++;

            // perform auto deploy only on floating/undocked ships
            List<Data.Ship> ships = new List<Data.Ship>();
            for (int i = 0; i < m_Ships.Count; i++) {
                if (!m_PlayerDeployView[i].shipIsDocked) {
                    ships.Add(m_Ships[i].CreateTempShip(i));
                }
            }

            Data.Ship[] shipsToDeploy = ships.ToArray();
            GridLogic.RandomPlaceShips(m_Player.grid, shipsToDeploy, false);

            for (int i = 0; i < shipsToDeploy.Length; i++) {
                int fleetIdx = shipsToDeploy[i].fleetIndex;
                View.UIPlayerShipView shipView = m_Ships[fleetIdx];
                shipView.SetLocation(ships[i].location);
                shipView.SetRotation(ships[i].rotation);
                shipView.EnableRender(true);
                m_PlayerDeployView[fleetIdx].SetDocked(false);
            }
        }

        /// <summary>
        /// Treats every undocked ship as an obstacle and asks GridLogic for a free random spot for
        /// a temp copy of this view. The result is then applied to the view. Update uses this when
        /// a hidden, floating ship is brought back from its slot.
        /// </summary>
        public void RandomPlaceShip(View.UIPlayerShipView shipView) {

            // perform auto deploy only on floating/undocked ships
            List<Data.Ship> ships = new List<Data.Ship>();
            for (int i = 0; i < m_Ships.Count; i++) {
                if (!m_PlayerDeployView[i].shipIsDocked) {
                    ships.Add(m_Ships[i].CreateTempShip(i));
                }
            }

            Data.Ship tempShip = shipView.CreateTempShip(shipView.index);
            GridLogic.FindRandomLocationForShips(m_Player.grid, ships.ToArray(), new Data.Ship[] { tempShip });
            shipView.SetLocation(tempShip.location);
            shipView.SetRotation(tempShip.rotation);
        }

        /// <summary>
        /// Destroys the view GameObjects before clearing the list, so no ship views are left
        /// orphaned in the ship layer.
        /// </summary>
        private void CleanUp() {
            for (int i = 0; i < m_Ships.Count; i++) {
                Destroy(m_Ships[i].gameObject);
            }
            m_Ships.Clear();
            m_PlayerDeployView.ClearSlots();
        }

        /// <summary>
        /// The back button opens the pause menu instead of leaving deployment.
        /// </summary>
        public override void OnBackPressed() {
            OnPauseClicked();
        }
        public void OnPauseClicked() {
            PauseMenu.Show();
        }

        public void OnReadyClicked() {
            if (!m_Ready) {
                _SetReady();
            } else {
                _RemoveReady();
            }
        }

        /// <summary>
        /// Locks the layout and commits the fleet. Each disabled component is faded to 0.5 alpha if
        /// it has a CanvasGroup, or deactivated if not. Against AI it goes straight to gameplay.
        /// Otherwise it sends deploy-ready and waits for _OnReadyClickedCallback and
        /// _OnChallengeStarted.
        /// </summary>
        private void _SetReady() {
            m_Ready = true;

            m_PlayerReadyCheck.gameObject.SetActive(true);
            var translatedText = Utils.GetTranslation("General/Button/Cancel");
            m_ReadyButton.GetComponentInChildren<TextMeshProUGUI>().text = translatedText;
            // The button now acts as Cancel. Cancelling is blocked once the opponent has already
            // shown ready.
            m_ReadyButton.interactable = !m_OpponentReadyCheck.gameObject.activeInHierarchy;

            m_RearrangeButton.interactable = !m_Ready;

            foreach (var ct in m_PlayerReadyDisabledComponents) {
                var cg = ct.GetComponent<CanvasGroup>();
                if (cg != null) {
                    cg.alpha = m_Ready ? 0.5f : 1;
                }
                else {
                    ct.gameObject.SetActive(!m_Ready);
                }
            }

            // The fleet is written to the player before the ready message is sent, so the deployed
            // layout is in place when the handshake starts.
            _SetPlayerFleet();
            AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("FleetDeployed")
                .AddParameter("Move", m_NumMoves)
                .AddParameter("Rearrange", m_NumRearranges)
                .AddParameter("Rotate", m_NumRotations));

            if (m_MenuArgs.SelectedVariation == EVariation.VsAI) {
                _GotoGameplay();
            } else {
                GameSparksService.Instance.gsChallengesHandler.SetDeployReady(m_Player, _OnReadyClickedCallback, _OnChallengeStarted);
            }
        }

        /// <summary>
        /// Undoes _SetReady's UI changes. Against AI the fleet is detached here. In multiplayer the
        /// cancel request's callback clears the fleet when the server answers with not-ready.
        /// </summary>
        private void _RemoveReady() {
            m_Ready = false;
            m_PlayerReadyCheck.gameObject.SetActive(false);
            m_ReadyButton.interactable = true;
            m_RearrangeButton.interactable = true;
            var translatedText = Utils.GetTranslation("HeadtoHead/Text/Ready");
            m_ReadyButton.GetComponentInChildren<TextMeshProUGUI>().text = translatedText;

            foreach (var ct in m_PlayerReadyDisabledComponents) {
                var cg = ct.GetComponent<CanvasGroup>();
                if (cg != null) {
                    cg.alpha = m_Ready ? 0.5f : 1;
                }
                else {
                    ct.gameObject.SetActive(!m_Ready);
                }
            }

            if (m_MenuArgs.SelectedVariation != EVariation.VsAI) {
                GameSparksService.Instance.gsChallengesHandler.CancelDeployReady(_OnReadyClickedCallback);
            } else {
                _ClearPlayerFleet();
            }
        }

        /// <summary>
        /// Exit destroys the ship views first. Gameplay then uses the fleet already committed to
        /// m_Player through the same MenuArgs.
        /// </summary>
        private void _GotoGameplay() {
            Exit();
            GameplayMenu.Show(m_MenuArgs);
        }

        private void _OnReadyClickedCallback(int arg1, global::GameSparks.Core.GSData gameData) {
            M.Log("FleetDeploymentMenu", "_OnReadyClickedCallback\n" + gameData?.JSON);

            // A missing payload or a missing "ready" flag counts as ready. Only an explicit false
            // clears the committed fleet. A null payload changes nothing, because of the check
            // below.
            bool ready = (gameData == null) || (gameData.GetBoolean("ready") == null) || gameData.GetBoolean("ready").Value;
            if (gameData != null) {
                if (ready) m_MenuArgs.Game.UpdateGamePlayers(gameData);
                else _ClearPlayerFleet();
            }
        }

        /// <summary>
        /// Once the match starts, Cancel is disabled for good. The countdown coroutine runs on
        /// CoroutineExecutor rather than on this menu, and ends by calling _GotoGameplay.
        /// </summary>
        private void _OnChallengeStarted(int arg1, global::GameSparks.Core.GSData gameData) {
            if (gameData != null) {
                m_MenuArgs.Game.UpdateGamePlayers(gameData);
            }
            m_ReadyButton.interactable = false;

            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundCountdown3, true);
            CoroutineExecutor.Instance.StartCoroutine(CountDown(3f, _GotoGameplay, 1.5f));
        }

        /// <summary>
        /// Builds the player's fleet from undocked ships and numbers them 0..n-1 by their order in
        /// the list, not by view index. Each ship is resolved against the player and attached to
        /// the grid. A failed attach is only logged, and the remaining steps still run. The
        /// player's logic is then initialised, and FleetDirty is set.
        /// </summary>
        private void _SetPlayerFleet() {
            List<Data.Ship> ships = new List<Data.Ship>();
            for (int i = 0; i < m_Ships.Count; i++) {
                if (!m_PlayerDeployView[i].shipIsDocked) {
                    ships.Add(m_Ships[i].CreateTempShip(ships.Count));
                }
            }

            Data.Ship[] fleetToSet = ships.ToArray();
            m_Player.fleet = fleetToSet;

            // Load abilities
            m_Player.LoadAbilities();

            for (int i = 0; i < fleetToSet.Length; i++) {
                m_Player.fleet[i].Resolve(m_Player);
                if (GridLogic.AttachShip(m_Player.grid, m_Player.fleet[i]) != 0) {
                    M.LogError("HDeployFleetState", "unable to attach ship");
                }
            }
            m_Player.Logic.Init(m_Game, m_Player);

            m_Player.FleetDirty = true;
        }

        /// <summary>
        /// Detaches every committed ship from the grid, then leaves the player with an empty fleet.
        /// A second call finds nothing to detach.
        /// </summary>
        private void _ClearPlayerFleet() {
            Data.Ship[] fleetToClear = m_Player.fleet;
            for (int i = 0; i < fleetToClear.Length; i++) {
                GridLogic.DetachShip(m_Player.grid, m_Player.fleet[i]);
            }

            m_Player.fleet = new Data.Ship[0] { };
        }

        //oppReady indicates if opponent has sent the deployReady event
        public void SetOppDeployReady(bool oppReady) {
            m_OpponentReadyCheck.gameObject.SetActive(oppReady);
            m_OpponentStateLabel.text = Utils.GetTranslation($"HeadtoHead/Text/{(oppReady ? "Ready" : "Waiting")}");
            if (m_OpponentReadyCheck.gameObject.activeInHierarchy && m_PlayerReadyCheck.gameObject.activeInHierarchy) {
                m_ReadyButton.interactable = false;
            }
        }

        /// <summary>
        /// Counts down from timer + 0.45 by deltaTime * rate each frame and calls cb once the
        /// counter reaches 0.55. With timer 3 and rate 1.5, that is 2.9 units over about 1.93
        /// seconds. The label rounds the counter to a whole number, so it shows 3, 2 and then 1
        /// before the callback.
        /// </summary>
        private IEnumerator CountDown(float timer, Action cb, float rate = 1f) {
            m_CountdownLabel.gameObject.SetActive(true);
            float offset = 0.45f;
            float counter = timer + offset;
            for (; ; ) {
                counter -= Time.deltaTime * rate;
                if (counter <= 1f - offset) {
                    cb?.Invoke();
                    yield break;
                }
                m_CountdownLabel.text = counter.ToString("N0");
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Clearing resets m_Dragging as well, so after a slot turns into a ship mid-drag, the next
        /// frame must cross the 10-pixel threshold again.
        /// </summary>
        private void _ClearSelection() {
            m_SelectedSlot = null;
            m_SelectedShip = null;
            m_SelectedShipCompartmentOffset = default(Coord);
            m_SelectedShipDisPosition = default(Vector3);
            m_Dragging = false;
        }

        /// <summary>
        /// Does nothing once ready. Otherwise it re-validates the layout every frame and runs one
        /// press, hold and release cycle of pointer input.
        /// </summary>
        public void Update() {
            if (!m_Ready) {
                HighlightErrors();
                // prcoess input
                if (UnityEngine.Input.GetMouseButtonDown(0)) {
                    m_IsPointerActive = !GameController.Instance.IsPointerOverGameObject();
                }
                if (!m_IsPointerActive) {
                    return;
                }

                if (UnityEngine.Input.GetMouseButtonDown(0)) {
                    m_MouseStartPosition = UnityEngine.Input.mousePosition;
                    M.LogF("UI.FleetDeploymentMenu", "PointerDown");

                    // A press only selects something when it lands on a grid cell. Slots and ship
                    // compartments are looked up only inside that check.
                    View.Grid.ICellView uiCell = m_GridView.GetCellByPosition(UnityEngine.Input.mousePosition);
                    if (uiCell != null) {
                        View.Deploy.UIPlayerShipSlot slot = m_PlayerDeployView.GetSlotAtPosition(UnityEngine.Input.mousePosition);
                        if (slot != null) {
                            if (slot.IsInteractable) {
                                m_SelectedSlot = slot;
                            }
                        }

                        View.UIPlayerShipCompartmentView uiShipCompartment = m_GridView.GetShipCompartmentByPosition(UnityEngine.Input.mousePosition);
                        if (uiShipCompartment != null) {
                            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundPickingShip, true);
                            UIPlayerShipView uiShipView = uiShipCompartment.shipView;
                            M.LogF("UI.FleetDeploymentMenu", "ShipSelected: {0}", uiShipView.shipDesc.id);
                            m_SelectedShip = uiShipView;
                            // get grabbed compartment
                            m_SelectedShipCompartmentOffset = m_SelectedShip.shipDesc[uiShipCompartment.compartmentIndex].id;
                            // calc relative position of ship
                            RectTransform uiGridRt = m_GridView.transform as RectTransform;
                            Vector3 pos = uiGridRt.InverseTransformPoint(UnityEngine.Input.mousePosition);
                            // Offset between the ship's local position and the pointer in grid
                            // space, used to keep the ship in place under the pointer while it
                            // floats off the grid.
                            m_SelectedShipDisPosition = (m_SelectedShip.transform.localPosition - pos);
                        }
                    }
                }

                if (UnityEngine.Input.GetMouseButton(0)) {
                    if ((m_SelectedShip != null) || (m_SelectedSlot != null)) {
                        Vector3 mousePos = UnityEngine.Input.mousePosition;
                        mousePos.z = 0;
                        // A squared distance of 100 means a drag starts once the pointer is more
                        // than 10 pixels from the press point.
                        if ((m_MouseStartPosition - mousePos).sqrMagnitude > 100) {
                            m_Dragging = true;
                        }
                        if (m_Dragging) {
                            // Dragging from a slot hands control to that slot's ship view: the
                            // selection switches to the ship, which is shown and undocked.
                            if (m_SelectedSlot) {
                                int fleetIdx = m_SelectedSlot.index;
                                _ClearSelection();
                                m_SelectedShip = m_Ships[fleetIdx];
                                m_SelectedShip.EnableRender(true);
                                m_PlayerDeployView[m_SelectedShip.index].SetDocked(false);
                            }
                            if (m_SelectedShip) {
                                View.Grid.ICellView cell = m_GridView.GetCellByPosition(mousePos);
                                if (cell != null) {
                                    M.LogF("UI.FleetDeploymentMenu", "Hovering cell[{0}]", cell.data.id);
                                    // has shipCompartment offset, but occupant currently only has shipIndex..
                                    Coord cellPosition = cell.data.id;
                                    // Subtracts the rotated grabbed offset so the grabbed
                                    // compartment sits on the hovered cell. With offset (2,0), no
                                    // rotation and cell (5,3), the ship's location becomes (3,3).
                                    Coord shipPosition = cellPosition - m_SelectedShip.rotation * m_SelectedShipCompartmentOffset;
                                    m_SelectedShip.SetLocation(shipPosition);
                                    m_SelectedShip.SetFloating(false);
                                    m_SelectedShip.EnableRender(true);
                                    // The ship is drawn at 1.15 scale while held and set back to 1
                                    // when it is dropped on the grid.
                                    m_SelectedShip.SetScale(1.15f);
                                    m_PlayerDeployView[m_SelectedShip.index].SetDocked(false);
                                } else {
                                    if (!classicRearrange) {
                                        // move ship around (off grid):::
                                        RectTransform uiGridRt = m_GridView.transform as RectTransform;
                                        var ltPos = uiGridRt.InverseTransformPoint(mousePos);
                                        m_SelectedShip.SetFloating(true);
                                        m_SelectedShip.transform.localPosition = ltPos + m_SelectedShipDisPosition;
                                        // Off the grid in slot mode, the ship floats at the
                                        // pointer and its slot shows docked. Dropping it there
                                        // hides it.
                                        m_PlayerDeployView[m_SelectedShip.index].SetDocked(true);
                                    } else {
                                        // In classic mode the ship re-applies its last grid
                                        // location, so it stays where it was while the pointer is
                                        // off the grid.
                                        m_SelectedShip.SetLocation(m_SelectedShip.location);
                                    }
                                }
                            }
                        }
                    }
                }

                if (UnityEngine.Input.GetMouseButtonUp(0)) {
                    M.LogF("UI.FleetDeploymentMenu", "PointerUp");
                    // A release without a drag rotates the ship a quarter turn, with values
                    // wrapping from 3 back to 0. The grabbed compartment's cell is worked out
                    // before and after the turn, and the ship is shifted by the difference, so it
                    // turns around that compartment.
                    if ((m_SelectedShip != null) && (!m_Dragging)) {
                        int currRotation = (int)m_SelectedShip.rotation;
                        currRotation = (currRotation + 1) % 4;

                        // calcuate where ship X position currently is
                        Coord cellPosition = m_SelectedShip.location + m_SelectedShip.rotation * m_SelectedShipCompartmentOffset;
                        // rotate ship
                        m_SelectedShip.SetRotation((Coord.Rotation)currRotation);
                        // calc where ship X position will become
                        Coord nextCellPosition = m_SelectedShip.location + (Coord.Rotation)currRotation * m_SelectedShipCompartmentOffset;
                        // calc new ship position from difference
                        m_SelectedShip.SetLocation(m_SelectedShip.location + (cellPosition - nextCellPosition));
                        AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundRotatingShip, true);

                        m_NumRotations++;
                    } else if (m_SelectedShip != null) {
                        // Ending a drag off the grid sends the ship back to its slot. Ending on
                        // the grid counts as a move for analytics and plays the placement effects.
                        if (m_SelectedShip.isFloating) {
                            // hide on return to fleet
                            m_SelectedShip.EnableRender(false);
                            m_PlayerDeployView.slots[m_SelectedShip.index].SetDocked(true); // show in docked state
                        } else {
                            m_SelectedShip.SetScale(1);
                            m_SelectedShip.TriggerDeploySplash();
                            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundPlacingShip, true);
                            m_NumMoves++;
                        }
                    } else if (m_SelectedSlot != null) {
                        M.LogF("UI.FleetDeploymentMenu", "Slot Clicked");
                        int fleetIdx = m_SelectedSlot.index;
                        // Tapping a slot toggles its ship. A visible ship is hidden and docked. A
                        // hidden one is shown and undocked, and is first given a random free spot
                        // if it has never been placed on the grid.
                        if (m_Ships[fleetIdx].isVisible) {
                            m_Ships[fleetIdx].EnableRender(false);
                            m_SelectedSlot.SetDocked(true);
                        } else {
                            if (m_Ships[fleetIdx].isFloating) {
                                RandomPlaceShip(m_Ships[fleetIdx]);
                                m_Ships[fleetIdx].SetFloating(false);
                            }
                            m_Ships[fleetIdx].EnableRender(true);
                            m_SelectedSlot.SetDocked(false);
                        }
                    }

                    // Every release ends the selection, so the next press starts fresh.
                    _ClearSelection();
                }
            }
        }
    }
}
