/*
 * Drives a local human player's turn by routing UI input into a table of per-ability state objects
 * and polling the active state each frame. Init builds that table after the base class has stored
 * the game and player. The UI setters then register callbacks, and the interface calls back
 * through them for actions, accept, cancel, costs, icons and instructions. StartTurn enters
 * SingleShot, and OnInterfaceAction exits the current state and enters another when its transition
 * rules pass. Update returns true once the turn is over: through ForceEndTurn, through the match
 * timer's result, or through the base class check.
 */
using UnityEngine;
using FENLEREN.Debugging;

using Battleship.View;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.FTUE;

using Battleship.GameLogic.Rules;
using Battleship.GameLogic.Player.States;

namespace Battleship.GameLogic.Player
{
	public class HumanPlayerLogic : PlayerLogic
	{
		/// <summary>
		/// StartTurn, SetInterfaceState, OnInterfaceAction and OnEndTurn use this without a null
		/// check, so SetUIPlayerInterface must run before them.
		/// </summary>
		UIPlayerInterface m_UIPlayerInterface = null;
		UIPlayerFeedback m_UIPlayerFeedback = null;

		Battleship.Prototyping.PlayerInterface m_PlayerInterface = null;
		Battleship.Prototyping.PlayerFeedback m_PlayerFeedback = null;

		/// <summary>
		/// Set by ForceEndTurn. While it is true, Update returns true at once and skips the timer,
		/// the state update and the base check.
		/// </summary>
		bool m_ForceEndTurn = false;
		/// <summary>
		/// True once the active state's Update has reported completion. This lets OnInterfaceAction
		/// re-enter the same state, which it otherwise ignores.
		/// </summary>
		bool m_CurrentStateFinished = false;

		public HumanPlayerLogic() 
		{
		}

		public override void StartTurn()
		{
			M.Log( "HumanPlayerLogic", "StartTurn " + m_Player.playerId + " " + GetHashCode() );

			m_Game.matchTimer.ResetTimer();

			// Without this reset, a force from an earlier turn would make Update return true on
			// the first frame of this turn.
			m_ForceEndTurn = false;

			base.StartTurn();

			// Each turn starts in SingleShot, whatever state the previous turn ended in.
			m_Player.state = GamePlayer.EState.SingleShot;
			
			// Enter initial state.
			m_States[(int)m_Player.state].Enter();

			// Allow actions right away.
			m_CurrentStateFinished = false;

			// Update UI.
			m_UIPlayerInterface.Reset();
			m_UIPlayerFeedback.Show( true );
		}

		public void SetInterfaceState( bool show )
		{
			m_UIPlayerInterface.Show( show, true );
		}

		public override void Init( Game game, GamePlayer player )
		{
			// base.Init must run first. It stores m_Game and m_Player, which each state
			// constructor below receives, and it builds the transition rules.
			base.Init( game, player );

			player.SetLogicTypeEnum( GamePlayer.ELogicType.Human );

			// Each state is stored at the index of its EState value, so
			// m_States[(int)m_Player.state] finds the handler for the current state.
			m_States[ (int)GamePlayer.EState.SingleShot ] = new HSingleShotState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Sonar ] = new HSonarState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Bomb ] = new HBombState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Mine ] = new HMineState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.AirStrike ] = new HAirStrikeState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Torpedo ] = new HTorpedoState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Projectiles ] = new HProjectilesState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Salvo ] = new HSalvoState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.SurgicalStrike ] = new HSurgicalStrikeState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Radar ] = new HRadarState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Shield ] = new HShieldState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Corvus] = new HCorvusState( m_Game, m_Player);
			m_States[ (int)GamePlayer.EState.Jammer ] = new HJammerState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.GuidedProjectiles ] = new HGuidedProjectiles( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.DeployFleet ] = new HDeployFleetState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.NearMissDetector ] = new HNearMissDetectorState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Decoy ] = new HDecoyState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Bombardment ] = new HBombardmentState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.Archers ] = new HArchersState( m_Game, m_Player );
			m_States[ (int)GamePlayer.EState.MoveShip ] = new HMoveShipState( m_Game, m_Player );
		}

		public override bool ShowOwnGrid() 
		{
			// The active state decides whether the player's own grid is shown. OnInterfaceAction
			// enables ability buttons only when this is false.
			return m_States[ (int)m_Player.state ].ShowOwnGrid();
		}

		public override void SetUIPlayerInterface( UIPlayerInterface playerInterface )
		{
			// m_Player is read below, so Init must have run before this setter.
			m_UIPlayerInterface = playerInterface;

			M.Log( "HumanPlayerLogic", "SetPlayerHUD " + m_Player.playerId );

			// Setup delegates.
			m_UIPlayerInterface.SetInterfaceActionCallback( OnInterfaceAction );
			m_UIPlayerInterface.SetInterfaceSingleActionCallback( OnSingleInterfaceAction );
			m_UIPlayerInterface.SetIsActionAvailableDelegate( IsInterfaceActionAvailable );
			m_UIPlayerInterface.SetIsAcceptAvailableDelegate( IsAcceptAvailable );
			m_UIPlayerInterface.SetIsCancelAvailableDelegate( IsCancelAvailable );
			m_UIPlayerInterface.SetAcceptActionCallback( OnAccept );
			m_UIPlayerInterface.SetCancelActionCallback( OnCancel );
			m_UIPlayerInterface.SetGetActionCostDelegate( GetInterfaceActionCost );
			m_UIPlayerInterface.SetGetActionInstructionsDelegate( GetActionInstructions );
			m_UIPlayerInterface.SetGetActionIconDelegate( GetActionIcon );

			// Buttons are set up after the delegates are registered. The second argument is true
			// only in Classic mode.
			m_UIPlayerInterface.SetupButtons( m_Player, m_Game.GameModifiers.GameMode == EGameMode.Classic );
		}

		public override UIPlayerInterface GetUIPlayerInterface()
		{
			return m_UIPlayerInterface;
		}

		public override void SetUIPlayerFeedback( UIPlayerFeedback playerFeedback )
		{
			m_UIPlayerFeedback = playerFeedback;
			// Reads m_Player, so Init must run first.
			m_UIPlayerFeedback.Init( m_Player.playerId );
		}

		public override UIPlayerFeedback GetUIPlayerFeedback()
		{
			return m_UIPlayerFeedback;
		}

		public void OnInterfaceAction( EInterfaceAction action )
		{
			GamePlayer.EState newState = PlayerLogic.InterfaceActionToState( action );

			// A press is ignored when it names the state that is already active and not yet
			// finished. SingleShot is switched to even when its transition rules fail, while any
			// other state needs IsStateAvailable to return None.
			if( m_CurrentStateFinished || newState != m_Player.state )
			{
				
				// Check conditions for action!
				if( IsStateAvailable( newState ) == EStateTransitionErrorCode.None || newState == GamePlayer.EState.SingleShot )
				{
					// Exit the current state.
					m_States[ (int)m_Player.state ].Exit();
					
					// Change our state.
					m_Player.state = newState;
					
					// Init new state.
					m_States[ (int)m_Player.state ].Enter();
					// Cleared after Enter so the new state counts as in progress until its Update
					// reports completion.
					m_CurrentStateFinished = false;

					// Update buttons.
					m_UIPlayerInterface.SetAbilityButtonsState( ShowOwnGrid() == false );
				}
			}
		}

		public string GetActionInstructions( EInterfaceAction action )
		{
			// EndTurn and any unmapped action map to SingleShot, so they get SingleShot's
			// instructions and icon.
			GamePlayer.EState type = InterfaceActionToState( action );

			return m_States[ (int)type ].GetInstructions();
		}

		public Sprite GetActionIcon( EInterfaceAction action )
		{
			GamePlayer.EState type = InterfaceActionToState( action );
			
			return m_States[ (int)type ].GetIcon();
		}

		public void OnSingleInterfaceAction( EInterfaceAction action )
		{
			// Only EndTurn is handled, and any other action is ignored. The current state is
			// exited before the end-turn action is executed.
			switch( action )
			{
			case EInterfaceAction.EndTurn:
				ActionEndTurn endTurn = new ActionEndTurn( m_Player.playerId );
				m_States[ (int)m_Player.state ].Exit();
				m_Game.ExecuteAction( endTurn, true, false );
				break;
			default:
				break;
			}
		}


		public void ForceEndTurn()
		{
			M.Log( "HumanPlayerLogic", "ForceEndTurn" );
			// Setting m_TurnPlayed also makes Accept and Cancel unavailable for the rest of the
			// turn.
			m_TurnPlayed = true;
			m_ForceEndTurn = true;
		}


		public override bool Update()
		{
			if( m_ForceEndTurn )
			{
				return true;
			}

			if( m_TurnPlayed == false )
			{
				// The timer's result becomes m_TurnPlayed. Once it is true, the active state is
				// exited and its Update is not called again until StartTurn clears the flag.
				m_TurnPlayed = m_Game.matchTimer.UpdateTimer( -1.0f );
				if( m_TurnPlayed )
				{
					// Force exit state...
					m_States[ (int)m_Player.state ].Exit();
				}
				
				// The state is polled only while the turn is live and the game has not ended. A
				// true result exits the state, marks it finished and reports a SingleShot press to
				// the UI.
				if( m_TurnPlayed == false && m_Game.m_Ended == false )
				{
					bool skip = false;

					if( m_States[ (int)m_Player.state ].Update() || skip == true )
					{
						m_States[ (int)m_Player.state ].Exit();
						m_CurrentStateFinished = true;

						// Update.
						m_UIPlayerInterface.OnActionPressed( "SingleShot" );
					}
				}
			}
			
			if( m_UIPlayerInterface != null && m_UIPlayerFeedback != null )
			{
				// The action panel is disabled while the feedback UI is showing a message, and it
				// is re-enabled afterwards.
				m_UIPlayerInterface.SetActionPanelState( !m_UIPlayerFeedback.IsShowingMessage );
			}

			
			// Defers to the base result, which also ends the turn in Classic mode when no state
			// can be entered.
			return base.Update();
		}
		
		/// <summary>
		/// Exits whichever state is active when this logic is torn down.
		/// </summary>
		public override void Destroy()
		{
			// Exit.
			m_States[ (int)m_Player.state ].Exit();
		}
		
		public override void Notify( GameAction action )
		{
			switch( action.type )
			{
			// Only the "EG" action type is handled: the interface is hidden and the end-game
			// screen is shown for this game.
			case "EG":
				if( m_UIPlayerInterface != null )
				{
					m_UIPlayerInterface.Show( false, false );
					m_UIPlayerInterface.ShowEndGame( m_Game );
				}
				break;
			}
		}

		public override void OnEndTurn()
		{
			// Hides the interface when the turn ends. SetInterfaceState can show it again.
			m_UIPlayerInterface.Show( false, true );
		}
	}
}
