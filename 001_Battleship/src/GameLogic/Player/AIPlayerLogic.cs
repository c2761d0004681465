/*
 * Drives an AI player's turn frame by frame. Update runs the current ability state until it
 * reports done, then starts a coroutine that asks AIReasoning for an action, waits a short random
 * delay and enters the matching state. The cycle repeats until the turn is played, the match timer
 * runs out or the game ends; after that Update returns false for about a second and then true. A
 * state entered a second time in one turn ends the turn, except the one in slot zero, and
 * StartTurn resets this bookkeeping for each turn.
 */
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using Battleship.GameLogic.Player.AI;
using Battleship.GameLogic.Player.States;
using FENLEREN;
using FENLEREN.Debugging;
using FENLEREN.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Battleship.GameLogic.Player {    

    public class AIPlayerLogic : PlayerLogic {

        /// <summary>
        /// The values are Easy 0, Normal 1, Hard 2 and HumanPlayer -1; Init casts the game
        /// modifier's integer straight to this type.
        /// </summary>
        public enum EAIDifficulty {
            Easy,
            Normal,
            Hard,
            HumanPlayer = -1
        }

        private PlayerState m_State;
        private AIReasoning m_AIReasoning;
        private GamePlayer.EState[] m_Actions;
        private Coroutine m_ActCoroutine;
        /// <summary>
        /// States entered during the current turn; entering one a second time ends the turn.
        /// </summary>
        private List<PlayerState> m_UsedStates;
        /// <summary>
        /// m_WaitForExit is set once the turn has ended and the exit delay has begun; m_ExitTurn
        /// becomes true when that delay is over, and Update then returns it.
        /// </summary>
        private bool m_WaitForExit;
        private bool m_ExitTurn;
        
        public AIReasoning reasoning {  get { return m_AIReasoning; } }
        public EAIDifficulty aiDiff   { get; private set; }
     

        public AIPlayerLogic() {
            aiDiff = EAIDifficulty.Normal;
            m_AIReasoning = new AIReasoning();
            m_UsedStates = new List<PlayerState>();
        }

        /// <summary>
        /// Resets the per-turn bookkeeping and stops any pending act coroutine so nothing from the
        /// previous turn carries over.
        /// </summary>
        public override void StartTurn() {
            FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "StartTurn");            
            m_Game.matchTimer.ResetTimer();
            m_UsedStates.Clear();
            base.StartTurn();
            _ClearActRoutine();
            m_State = null;
            m_WaitForExit = false;
            m_ExitTurn = false;            
        }

        private void _ExecuteAction() {
            if (!m_UsedStates.Contains(m_State)) {
                FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "_ExecuteAction");
                m_State.Enter();
                // The state in slot 0 may be entered repeatedly; every other state counts as used
                // after its first entry.
                if (m_State != m_States[0]) m_UsedStates.Add(m_State);
            } else {
                FENLEREN.Debugging.M.LogWarning("AI.AIPlayerLogic", "FORCE END TURN. State is malfunctioning: " + m_State.GetType());
                _EndTurn();
            }
        }

        public override void Init(Battleship.Data.Game game, GamePlayer player) {
            base.Init(game, player);
            player.SetLogicTypeEnum(GamePlayer.ELogicType.AI);            

            m_States[(int)GamePlayer.EState.SingleShot] = new ASingleShotState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Mine] = new AMineState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Bomb] = new ABombState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Sonar] = new ASonarState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Shield] = new AShieldState(m_Game, m_Player);            
            m_States[(int)GamePlayer.EState.AirStrike] = new AAirStrikeState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Torpedo] = new ATorpedoState(m_Game, m_Player);            
            m_States[(int)GamePlayer.EState.Salvo] = new ASalvoState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.SurgicalStrike] = new ASurgicalStrikeState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Corvus] = new ACorvusState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Jammer] = new AJammerState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Radar] = new ARadarState(m_Game, m_Player);            
            m_States[(int)GamePlayer.EState.Projectiles] = new AProjectilesState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Bombardment] = new ABombardmentState(m_Game, m_Player);
            m_States[(int)GamePlayer.EState.Archers] = new AArchersState(m_Game, m_Player);

            // populate actions with one entry per state            
            m_Actions = new GamePlayer.EState[m_States.Length];
            // Slot i holds state value i, so m_Actions and m_States are indexed alike.
            for(int i=0;i< m_States.Length; i++) {
                m_Actions[i] = (GamePlayer.EState) i;
            }            
            m_State = null;
            
            // setup param
            aiDiff = (EAIDifficulty)game.GameModifiers.AIDiff;

            // The hunt and target personas come from the game modifiers' integers cast to
            // AIReasoning's enums; the ability persona is always Spender.
            AIReasoning.EHuntPersona h = (AIReasoning.EHuntPersona) game.GameModifiers.AIHunt;
            AIReasoning.ETargetPersona t = (AIReasoning.ETargetPersona) game.GameModifiers.AITarget;
            // for the ability persona, if vs AI, we will simply chose from all available ones, so selecting spender will make the ai choose any.
            AbilityPersona.EAbilityPersona ab = AbilityPersona.EAbilityPersona.Spender;            
            GamePlayer.EState prefAbility = game.GameModifiers.prefAbility;
            m_AIReasoning.Init(this, game, player, h, t, ab, prefAbility);
        }

        public List<GamePlayer.EState> GetAvailableSpecialActions() {            
            List<GamePlayer.EState> availableActions = new List<GamePlayer.EState>();
            for(int i=0;i< m_Actions.Length;i++) {
                // Plain shots, fleet deployment and abilities with no AI state are not special actions.
                if (m_Actions[i] == GamePlayer.EState.SingleShot || m_Actions[i] == GamePlayer.EState.DeployFleet || m_States[i] == null) {
                    continue;
                }
                // A result of 0 from IsStateAvailable is treated as available, here and in
                // _DeliberateAction.
                if (IsStateAvailable(m_Actions[i]) == 0) {
                    FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "action available: " + m_Actions[i]);
                    availableActions.Add(m_Actions[i]);
                }
            }
            return availableActions;
        }
   
        public override bool Update() {
            if (!m_WaitForExit) {
                // The current state is updated first, so a finished state is exited and cleared
                // before the end-of-turn check, which needs both m_State and the act coroutine
                // handle to be null.
                bool isStateFinished = _UpdateCurrState();

                m_TurnPlayed = base.Update();
                if (_TurnEnded()) {
                    _EndTurn();
                    CoroutineExecutor
                        .Instance
                        .StartCoroutine(_WaitForExit());
                } else if (isStateFinished && m_ActCoroutine == null) {
                    // Only one act coroutine runs at a time. Its handle stays set after the
                    // coroutine body ends and is cleared only through _ClearActRoutine, which runs
                    // when the entered state finishes, so the turn cannot end while that state
                    // runs.
                    m_ActCoroutine = CoroutineExecutor
                                        .Instance
                                        .StartCoroutine(_WaitAndAct());
                }

                return false;
            } else {
                return m_ExitTurn;
            }                       
        }

        /// <summary>
        /// Unity runs a coroutine up to its first yield inside StartCoroutine, so m_WaitForExit is
        /// already set when Update returns.
        /// </summary>
        private IEnumerator _WaitForExit() {
            m_WaitForExit = true;
            yield return new WaitForSeconds(1f);
            m_ExitTurn = true;
        }

        /// <summary>
        /// Returns true when there is no current state or the current state has just reported done;
        /// in that case the state is exited and cleared along with the act coroutine handle.
        /// </summary>
        private bool _UpdateCurrState() {
            if (m_State != null) {
                bool res = m_State.Update();
                if (res) {
                    m_State.Exit();
                    m_State = null;                    
                    _ClearActRoutine();
                    return true;
                }
                return false;
            } else {
                return true;
            }
        }

        private bool _TurnEnded() {
            // The timer call reports whether the turn has run out of time.
            bool timedOut = m_Game.matchTimer.UpdateTimer(-1);
            bool canEndTurn = m_ActCoroutine == null && m_State == null;
            return canEndTurn && (m_TurnPlayed || timedOut || m_Game.m_Ended);
        }

        private void _EndTurn() {
            FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "_EndTurn");
            _ClearActRoutine();
            m_State = null;
            m_TurnPlayed = true;            
        }

        private void _ClearActRoutine() {
            FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "_ClearActRoutine");
            if (m_ActCoroutine != null) {
                CoroutineExecutor
                    .Instance
                    .StopCoroutine(m_ActCoroutine);
            }
            m_ActCoroutine = null;
        }

        /// <summary>
        /// Chooses an action, waits 0.75 to 1 second, then enters the chosen state unless the timer
        /// has run out. When no action is available, the turn is marked as played instead.
        /// </summary>
        private IEnumerator _WaitAndAct() {
            FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "_WaitAndAct");

            if (m_State != null) {
                m_State.Exit();
            }

            PlayerState st = _DeliberateAction();
            if(st != null) {
                float randTime = UnityEngine.Random.Range(0.75f, 1f);
                yield return new WaitForSeconds(randTime);
                m_State = st;                
                // The timer is checked again because the delay may have used up the remaining
                // time; if it has, the state is assigned but not entered.
                bool isOutOfTime = m_Game.matchTimer.UpdateTimer(-1);
                if (!isOutOfTime) {                    
                    _ExecuteAction();
                }
            } else {
                m_State = null;
                m_TurnPlayed = true;
                _ClearActRoutine();
            }
        }    

        private PlayerState _DeliberateAction() {
            GamePlayer.EState chosenAction = m_AIReasoning.DeliberateAction();
            FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "chosen action: " + chosenAction);
            // NumStates from the reasoning means no action, and a chosen action is also rejected
            // if it is not currently available.
            if (chosenAction != GamePlayer.EState.NumStates && IsStateAvailable(chosenAction) == 0) {
                FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "AI will do " + chosenAction);
                return m_States[(int)chosenAction];
            }
            FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "AI action null");
            return null;
        }

        public override void Notify(GameAction action) {            
            FENLEREN.Debugging.M.Log("AI.AIPlayerLogic", "AI received notify: " + action.type + " " + action.ToString() + "");
            // Any notified game action restarts the match timer.
            m_Game.matchTimer.ResetTimer();
        }

        public Cell GetTargetCell(GamePlayer.EState state) {
            return m_AIReasoning.GetTargetCell(state);
        }
        
    }
}
