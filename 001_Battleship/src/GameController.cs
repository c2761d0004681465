/*
 * Holds the active Game for the scene and advances it every frame, together with the feedback
 * queue. At startup it registers the action types, fits the background canvas scaling to the
 * screen, and hooks bug reports so the serialized game is attached to them. EnterGame, or
 * AllPlayersReady for a networked start, picks the first player, grants turn energy and starts
 * that turn. EnterDeploy begins fleet placement, and EndGame or DisconnectFromGame tear the game
 * down and return to the menus. It also reacts to the backend becoming unavailable and swaps
 * background sprites and animations for menus and arenas.
 */
using UnityEngine;
using UnityEngine.UI;

using GameSparks.Core;
using GameSparks.Api.Messages;

using FENLEREN;
using FENLEREN.Debugging;
using FENLEREN.Utils;

using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.GameLogic.Player;
using Battleship.GameLogic.Player.States;
using Battleship.GameSparks;
using Battleship.Rate;
using Battleship.View;
using Battleship.UI;
using Newtonsoft.Json;
using FENLEREN.Analytics;
using Battleship.UI.MenuSystem;

namespace Battleship
{
    public class GameController : Singleton<GameController>
    {
        public string GetLocalPlayer()
        {
            // Returns the id cached by EnterGame, which stays empty until a game has been entered.
            return m_LocalPlayer;
        }
        [DebugFunction( "Cheat for giving energy to local player" )]
        public static void GiveEnergyCheat( int amount )
        {
            if ( GameController.Instance.GetGame() != null )
            {
                Game game = GameController.Instance.GetGame();
                M.Log( "GameController", "Giving 1 energy to local player (cheat)" );
                // The energy goes to the game's own local player, found through the game rather
                // than through the cached m_LocalPlayer id.
                ActionUtils.GiveEnergy( game, game.GetLocalPlayer().playerId, amount, ActionGiveEnergy.EReason.Cheat, true, true );
            }
            else
            {
                M.Log( "GameController", "Give Energy failed: no game found" );
            }
        }

        void Start()
        {
            SetupBackgroudCanvas();
            RegisterDataActions();

            DebugSystem.OnPreSendBugReport += _OnPreSendBugReport;
        }

        // this function makes the background canvas scale so the background image always touches the edges
        private void SetupBackgroudCanvas()
        {
            // For example, a 1080x1920 screen gives 0.5625. Against a 1920x1080 reference (about
            // 1.78) that is smaller, so the first branch sets matchWidthOrHeight to 1.
            var screenRatio = (float)Screen.width / Screen.height;
            CanvasScaler canvasScaler = m_BackgroundTexture.GetComponentInParent<CanvasScaler>();
            var referenceRatio = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;

            if ( screenRatio < referenceRatio ) //screen is more vertical than the canvas resolution
            {
                //canvasScaler resizes considering width
                canvasScaler.matchWidthOrHeight = 1f;
            }
            else // the other way around
            {
                //canvasScaler resizes considering height
                canvasScaler.matchWidthOrHeight = 0f;
            }
        }

        private void _OnPreSendBugReport()
        {
            if ( m_Game != null )
            {
                // TypeNameHandling.Auto writes a $type entry wherever a value's runtime type
                // differs from its declared type, so polymorphic members can be told apart in the
                // dump.
                string jsonString = JsonConvert.SerializeObject( m_Game, Formatting.Indented,
                    new JsonSerializerSettings()
                    {
                        TypeNameHandling = TypeNameHandling.Auto
                    } );
                FENLEREN.Debugging.Utils.AppendToFile( DebugSystem.SessionId, "game.json", jsonString, EDebugFileTypes.JSON );
            }
        }

        public bool IsPointerOverGameObject()
        {
            // With a touch active, it asks about the first touch's finger id. Otherwise the
            // parameterless overload checks the mouse pointer.
            if ( Input.touchCount > 0 )
            {
                return EventSystem.IsPointerOverGameObject( Input.GetTouch( 0 ).fingerId );
            }
            else
            {
                return EventSystem.IsPointerOverGameObject();
            }
        }
#region DATA
        private void RegisterDataActions()
        {
            // Every action type the factory should know about is listed here, and a new action
            // class is added the same way.
            ActionFactory.RegisterType( typeof( ActionSingleShot ) );

            ActionFactory.RegisterType( typeof( ActionMoveShip ) );
            ActionFactory.RegisterType( typeof( ActionSonar ) );
            ActionFactory.RegisterType( typeof( ActionBomb ) );

            ActionFactory.RegisterType( typeof( ActionMine ) );
            ActionFactory.RegisterType( typeof( ActionTriggerMine ) );

            ActionFactory.RegisterType( typeof( ActionAirStrike ) );
            ActionFactory.RegisterType( typeof( ActionTorpedo ) );
            ActionFactory.RegisterType( typeof( ActionSalvo ) );
            ActionFactory.RegisterType( typeof( ActionProjectiles ) );
            ActionFactory.RegisterType( typeof( ActionSurgicalStrike ) );

            ActionFactory.RegisterType( typeof( ActionRadar ) );
            ActionFactory.RegisterType( typeof( ActionShield ) );
            ActionFactory.RegisterType( typeof( ActionCorvus ) );
            ActionFactory.RegisterType( typeof( ActionJammer ) );
            ActionFactory.RegisterType( typeof( ActionGuidedProjectiles ) );
            ActionFactory.RegisterType( typeof( ActionNearMissDetector ) );
            ActionFactory.RegisterType( typeof( ActionDecoy ) );


            ActionFactory.RegisterType( typeof( ActionEndTurn ) );
            ActionFactory.RegisterType( typeof( ActionDestroyShip ) );
            ActionFactory.RegisterType( typeof( ActionForfeitGame ) );
            ActionFactory.RegisterType( typeof( ActionEndGame ) );
            ActionFactory.RegisterType( typeof( ActionSpendEnergy ) );
            ActionFactory.RegisterType( typeof( ActionGiveEnergy ) );
            ActionFactory.RegisterType( typeof( ActionBombardment ) );
            ActionFactory.RegisterType( typeof( ActionArchers ) );
        }
        #endregion

    #region UPDATE

        void Update()
        {
            // The feedback queue advances before the game updates in each frame.
            FeedbackController.Instance.Update();

            if ( m_Game != null )
            {
                m_Game.Update();
            }
        }

        private void _ToggleTimer( bool v )
        {
            if ( !v )
            {
                M.Log( "GameController", "StopDCTimer" );
            }
        }

        public void GSAvailable()
        {
            M.Log( "GameController", "GSAvailable" );

            _ToggleTimer( false );
        }

        public void GSUnavailable()
        {
            M.Log( "GameController", "GSUnavailable" );

            _ToggleTimer( true );

            bool isMatchmaking = FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.IsMatchmaking();
            // In a non-AI game the disconnect popup takes priority even if matchmaking is also
            // running. Otherwise, while matchmaking, the matchmaking popup is closed through
            // Success, matchmaking is cancelled and the lost-connection popup is shown.
            if ( ( m_Game != null && m_Game.GameModifiers.Variation != EVariation.VsAI ) || isMatchmaking )
            {
                if ( m_Game != null && m_Game.GameModifiers.Variation != EVariation.VsAI )
                {
                    GameplayMenu.ShowDCPopup();
                }
                else if ( isMatchmaking )
                {
                    if ( MatchmakingPopup.Instance != null )
                    {
                        MatchmakingPopup.Instance.Success();
                    }

                    FENLEREN.Singleton<GameSparksService>.Instance.gsChallengesHandler.CancelMatchmaking();
                    ConnectionManager.Instance.LostConnectionPopup();
                }
            }
        }

        public void DisconnectFromGame()
        {
            M.Log( "GameController", "_DisconnectFromGame" );

            // Requires an active game, since m_Game is used here without a null check. Disconnect
            // comes before Destroy, and the field is cleared last.
            m_Game.Disconnect();
            m_Game.Destroy();
            m_Game = null;
        }

        public void EndGame()
        {
            M.Log( "GameController", "EndGame" );

            if ( m_Game == null )
            {
                return;
            }

            // Check if game won for rating system
            if ( m_Game.winnerId == m_Game.GetLocalPlayer().playerId )
            {
                RateController.Instance.CheckGamesWon();
            }
            // Clear game messages
            if ( m_Game.GameModifiers.Variation != EVariation.VsAI )
            {
                GameSparksService.Instance.ClearMessages();
            }

            if ( !m_Game.m_Ended ) // logout without finishing the game
            {
                // Leaving an unfinished game executes a forfeit for the local player before
                // teardown. The game then returns straight to the main menu without showing
                // results.
                ActionForfeitGame forfeitAction = new ActionForfeitGame( m_LocalPlayer );
                m_Game.ExecuteAction( forfeitAction, true, false );
                AnalyticsSystem.Instance.LogEvent( new AnalyticsEvent( "Forfeit" ) );
                m_Game.Destroy();
                m_Game = null;
                MenuManager.Instance.ResetToMainMenu();
            }
            else
            {
                m_Game.Destroy();
                // Results are shown only for finished live games, while replays go back to the
                // main menu.
                if ( !m_Game.GameModifiers.IsReplay )
                {
                    Game game = m_Game;
                    ResultsMenu.Show( new ResultsArgs( game, null ) );
                }
                else
                {
                    MenuManager.Instance.ResetToMainMenu();
                }

                m_Game = null;
            }
        }

        public Game GetGame()
        {
            return m_Game;
        }

        private GamePlayer GetLocalPlayer( Game game )
        {
            GamePlayer[] arrayPlayers = game.players;
            string localPlayerID = GameSparksService.Instance.playerId;
            foreach ( GamePlayer gamePlayer in arrayPlayers )
            {
                // Returns the first player whose id equals the backend id or is the literal
                // "player1", so array order decides if both are present. Returns null if neither
                // matches.
                if ( gamePlayer.playerId == localPlayerID || gamePlayer.playerId == "player1" )
                {
                    return gamePlayer;
                }
            }
            return null;
        }

        public void EnterDeploy( Game game )
        {
            M.Log( "GameController", "EnterDeploy args" );

            if ( m_Game == null )
            {
                M.Log( "GameController", "EnterDeploy null game!" );
                return;
            }
            // Works on m_Game, which EnterGame or SetGame must have set. The deploy state is
            // entered only while the history holds no turns and both deploy views exist.
            if ( m_Game.history.GetNumTurns() == 0 )
            {
                if ( m_Game.UIGameView.DeployGridView != null && m_Game.UIGameView.DeploySlotsView != null )
                {
                    M.Log( "GameController", "enter place ship state" );
                    GamePlayer localPlayer = GetLocalPlayer( m_Game );
                    localPlayer.state = GamePlayer.EState.DeployFleet;
                    // The state object is kept in a field, so it outlives this call.
                    m_DeployFleetState = new HDeployFleetState( m_Game, localPlayer );
                    m_DeployFleetState.Enter();
                }
                else
                {
                    M.LogWarning( "GameController", "Failed to enter deploy state, views are null" );
                }
            }
        }

        public void EnterGame( Game game )
        {
            EVariation variation = game.GameModifiers.Variation;
            if ( game.OpponentInfo != null && game.OpponentInfo.IsFakeMPMatch )
            {
                // Fake multiplayer matches are reported to analytics as Matchmaking, whatever
                // their real variation.
                variation = EVariation.Matchmaking;
            }
            AnalyticsSystem.Instance.LogEvent( new AnalyticsEvent( "GameStart" )
                .AddParameter( "Variation", variation.ToString() )
                .AddParameter( "Mode", game.GameModifiers.GameMode.ToString() )
                .AddParameter( "Arena", game.GetLocalPlayer().ArenaDescId )
                .AddParameter( "Commander", game.GetLocalPlayer().commanderId )
                .AddParameter( "Difficulty", game.GameModifiers.Variation == EVariation.VsAI ? game.GameModifiers.AIDiff : -1 ) );

            M.Log( "GameController", "EnterGame args" );            
            m_Game = game;
            // The game must contain the local player, because GetLocalPlayer returns null when no
            // player matches.
            m_LocalPlayer = GetLocalPlayer( game ).playerId;

            M.Log( "GameController", "local player " + m_LocalPlayer );            

            int idxFirst = m_Game.GameModifiers.firstPlayerIdx;
            m_Game.currentPlayerTurn = m_Game.players[ idxFirst ].playerId;
            // Only the first player receives ActionEndTurn's turn energy reward at the start.
            m_Game.GetCurrentPlayer().Energy += ActionEndTurn.TurnEnergyReward;
            
            if ( m_Game.currentPlayerTurn != m_LocalPlayer )
            {
                UIPlayerInterface playerUI = ( m_Game.GetLocalPlayer().Logic as HumanPlayerLogic ).GetUIPlayerInterface();
                // When the opponent moves first, the local player interface is hidden through
                // Show(false, true).
                playerUI.Show( false, true );
            }
            // Replays skip the coin toss and the turn start and only refresh the views.
            if ( !m_Game.GameModifiers.IsReplay )
            {
                // The coin-toss feedback is queued before StartTurn and DoCoinToss run.
                FeedbackController.Instance.Append( new FeedbackCoinToss( m_Game ) );
                m_Game.GetCurrentPlayer().Logic.StartTurn();
                m_Game.DoCoinToss();
            }            

            m_Game.UpdateViews( true );
        }

        public void SetGame( Game game )
        {
            m_Game = game;
        }

        public void AllPlayersReady( GSMessage message = null )
        {
            M.Log( "GameController", "AllPlayersReady" );
            // Without a message the second player starts. With a message, the local player always
            // goes into slot "player1", and idxFirst is 0 when the message's player1 is local and
            // 1 otherwise.
            int idxFirst = 1;

            if ( message != null )
            {
                GSData jsonData = message.BaseData.GetGSData( "data" ).GetGSData( "json" );

                // Each player is parsed from its own JSON string with Unity's JsonUtility.
                GamePlayer player1 = JsonUtility.FromJson<GamePlayer>( jsonData.GetString( "player1" ) );
                GamePlayer player2 = JsonUtility.FromJson<GamePlayer>( jsonData.GetString( "player2" ) );

                if ( player1.playerId == GameSparksService.Instance.playerId )
                {
                    m_Game.UpdatePlayer( player1, "player1" );
                    m_Game.UpdatePlayer( player2, "player2" );

                    idxFirst = 0;
                }
                else
                {
                    m_Game.UpdatePlayer( player2, "player1" );
                    m_Game.UpdatePlayer( player1, "player2" );

                    idxFirst = 1;
                }
            }

            m_Game.currentPlayerTurn = m_Game.players[ idxFirst ].playerId;
            m_Game.GetCurrentPlayer().Energy += ActionEndTurn.TurnEnergyReward;

            if ( m_Game.currentPlayerTurn != m_LocalPlayer )
            {
                // Looks the player up by the cached id, where EnterGame casts the logic to
                // HumanPlayerLogic instead.
                m_Game.GetPlayerById( m_LocalPlayer ).Logic.GetPlayerInterface().Show( false, true );
            }
            if ( !m_Game.GameModifiers.IsReplay )
            {
                m_Game.GetCurrentPlayer().Logic.StartTurn();
            }

            m_Game.UpdateViews( true );
        }
#endregion

        public void ClearBackground()
        {
            _SetBackgroundTexture();
        }  

        public void ClearBackgroundShips()
        {
            // Only the first child of the animations container is searched for
            // CommanderBackground.
            Transform tr = m_BackgroundAnimationsContainer.transform.GetChild( 0 );

            if ( tr != null )
            {
                Destroy( tr.Find( "CommanderBackground" ).gameObject );
            }
        }

        public void SetMainMenuBackground( bool setCommanderShips )
        {            
            _SetBackgroundTexture( "MainMenu", true, setCommanderShips );
        }

        public void SetSettingsMenuBackground()
        {
            _SetBackgroundTexture( "Settings" );
        }
        
        public void SetArenaBackground( string id, bool showAnimation )
        {
            _SetBackgroundTexture( id, showAnimation );
        }

        private void _SetBackgroundTexture( string arenaId = "", bool showAnimation = false, bool setCommanderShips = false )
        {
            // Strips the word Classic from the id, so an id that differs only by that word loads
            // the same texture and animation.
            arenaId = arenaId.Replace( "Classic", string.Empty );

            // Existing animations are always removed, even when the new background has none.
            foreach ( Transform child in m_BackgroundAnimationsContainer )
            {
                Destroy( child.gameObject );
            }

            // An empty id, the default used by ClearBackground, gives a plain black background.
            if ( string.IsNullOrEmpty( arenaId ) )
            {
                m_BackgroundTexture.sprite = null;
                m_BackgroundTexture.color = Color.black;
            }
            else
            {
                bool isMainMenu = arenaId == "MainMenu";
                bool isSettingsMenu = arenaId == "Settings";
                Sprite arenaTexture;

                if ( isMainMenu )
                {
                    arenaTexture = ResourceManager.LoadResource<Sprite>( "BgMainMenu", "Textures/Backgrounds/" );
                }
                else if ( isSettingsMenu )
                {
                    arenaTexture = ResourceManager.LoadResource<Sprite>( "BgSettingsMenu", "Textures/Backgrounds/" );
                }
                else
                {
                    arenaTexture = ResourceManager.LoadArenaTexture( arenaId );
                }

                m_BackgroundTexture.sprite = arenaTexture;
                // A missing texture also falls back to black, and the white tint shows a loaded
                // sprite unchanged.
                m_BackgroundTexture.color = arenaTexture == null ? Color.black : Color.white;

                if ( showAnimation )
                {
                    // The animation prefab is named "Bg" + id + "Animations", for example
                    // "BgMainMenuAnimations" for the main menu.
                    string arenaAnimationName = string.Format( "Bg{0}Animations", arenaId );
                    GameObject arenaAnimation = ResourceManager.LoadAnimation( arenaAnimationName );
                    GameObject arena = arenaAnimation != null ? Instantiate( arenaAnimation, m_BackgroundAnimationsContainer ) : null;

                    if ( arena != null && isMainMenu )
                    {
                        // Only the main-menu animation gets commander art. The equipped
                        // commander's "_BACKGROUND" sprite is applied when setCommanderShips is
                        // true, and otherwise the CommanderBackground child is destroyed.
                        Sprite commanderBackground = ResourceManager.LoadCommanderTexture( string.Format( "{0}_BACKGROUND", AppController.Instance.User.equipedCommanderId ) );
                        var image = arena.transform.Find( "CommanderBackground" ).GetComponent<Image>();

                        if ( setCommanderShips )
                        {
                            image.sprite = commanderBackground;
                        }
                        else
                        {
                            Destroy( image.gameObject );
                        }
                    }
                }
            }
        }
        
        public void ForfeitGame()
        {
            FENLEREN.Singleton<AudioSystem>.Instance.PlayMusic( Audio.EAudioFile.MusicFrontend, true );
            FENLEREN.Singleton<AudioSystem>.Instance.FadeMusicToValue( 1f, 1f );
            // The feedback reset is only flagged here, so it takes effect in the next
            // FeedbackController.Update.
            FeedbackController.Instance.ForceResetFlag();

            if ( GameSparksService.Instance.gsChallengesHandler.IsMatchmaking() )
            {
                GameSparksService.Instance.gsChallengesHandler.CancelMatchmaking();
            }

            // EndGame returns early when no game exists. Otherwise it forfeits an unfinished game
            // or shows the end screens for a finished one.
            GameController.Instance.EndGame();
        }

        [SerializeField]
        public UnityEngine.EventSystems.EventSystem
                                    EventSystem;
        public Camera               MainCamera;
        [SerializeField]
        public Image                m_BackgroundTexture;
        [SerializeField]
        public Transform            m_BackgroundAnimationsContainer;

        [System.NonSerialized]
        private Game                m_Game;
        private Coroutine           m_DCRoutine;
        private string              m_LocalPlayer = string.Empty;
        private HDeployFleetState   m_DeployFleetState;

        /// <summary>
        /// One shared random generator for all callers of this class.
        /// </summary>
        public static System.Random s_Random = new System.Random();
    }
}
