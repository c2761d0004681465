/*
 * Holds the turn logic shared by each kind of player: a table of per-ability state objects indexed
 * by EState, and an ordered list of transition rules for each state that decides whether the
 * player may enter it. Init builds the rule lists from the game modifiers. IsStateAvailable runs a
 * state's rules in order and reports the first failure, and the end-turn, cost, accept and cancel
 * helpers the UI queries are built on it. Subclasses fill m_States and override StartTurn, Update,
 * Notify and the UI hooks. Two static tables translate between interface actions, player states
 * and action type ids.
 */
using System.Collections.Generic;
using FENLEREN.Debugging;

using Battleship.Data;
using Battleship.FTUE;
using Battleship.Data.Action;
using Battleship.GameLogic.Player.States;
using Battleship.View;
using Battleship.Prototyping;

using Battleship.GameLogic.Rules;

namespace Battleship.GameLogic.Player
{
	public abstract class PlayerLogic
	{
		/// <summary>
		/// Both are set by Init, and most methods dereference them, so Init must be called first.
		/// </summary>
		protected Game m_Game = null;
		protected GamePlayer m_Player = null;

		/// <summary>
		/// True once the current turn is over. StartTurn clears it, and while it is set Accept and
		/// Cancel report unavailable.
		/// </summary>
		protected bool m_TurnPlayed = false;
		
		/// <summary>
		/// Indexed by (int)EState and filled by subclasses. Its length must reach the index of
		/// MoveShip, which comes after NumStates.
		/// </summary>
		protected States.PlayerState[] m_States = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };
		/// <summary>
		/// Maps each state to rules that IsStateAvailable checks in insertion order. A state
		/// missing from the map is reported as Disabled, and a state with an empty list is reported
		/// as available.
		/// </summary>
		protected Dictionary<GamePlayer.EState, List<IStateTransitionRule>> m_StateTransitionRules = new Dictionary<GamePlayer.EState, List<IStateTransitionRule>>();
		
		public PlayerLogic() 
		{
		}

		public virtual void Init( Game game, GamePlayer player )
		{
			m_Game = game;
			m_Player = player;
			// Clearing lets Init run again without keeping rules from an earlier call.
			m_StateTransitionRules.Clear();
			
			// Initialises State Transition Rules.
			List<IStateTransitionRule> rulesSingleShot = new List<IStateTransitionRule>();
			
			// Exactly one of the two single-shot limit rules is added, chosen by the
			// ChainedShotsEnabled modifier.
			if (m_Game.GameModifiers.ChainedShotsEnabled)
			{
				rulesSingleShot.Add(new HasNotReachedShotLimitOrPreviousWasHitTransitionRule());
			}
			else
			{
				rulesSingleShot.Add(new HasNotReachedShotLimitTransitionRule());
			}
			
			// Note.  End Turn is from SingleShot.
			m_StateTransitionRules[GamePlayer.EState.SingleShot] = rulesSingleShot;

			// For all the states apart from singleshot and deployfleet; MoveShip comes after NumStates.
			for( int i=0; i<=(int)GamePlayer.EState.MoveShip; i++ )
			{
				// Walks every index from 0 up to MoveShip, so states numbered after NumStates are
				// included. SingleShot already has its list, and NumStates is skipped so it stays
				// out of the map and reads as Disabled.
				if(i == (int) GamePlayer.EState.SingleShot || i == (int) GamePlayer.EState.NumStates)
					continue;
				
				m_StateTransitionRules[(GamePlayer.EState)i] = new List<IStateTransitionRule>();

				string actionId = StateToActionTypeId( (GamePlayer.EState)i );
				
				// DeployFleet maps to "NoAction" and keeps an empty rule list, so IsStateAvailable
				// returns None for it. AllStatesUnavailable skips it, because otherwise it would
				// always count as available.
				if( actionId != "NoAction" )
				{
					// Order matters, because the UI receives the first failing rule's code. An
					// ability at its use limit reports the limit error before energy, jammer or
					// feedback are checked.
					m_StateTransitionRules[ (GamePlayer.EState)i ].Add( new HasNotReachedAbilityLimitTransitionRule( actionId ) );
					m_StateTransitionRules[ (GamePlayer.EState)i ].Add( new HasEnergyForAbilityTransitionRule( actionId ) );
					m_StateTransitionRules[ (GamePlayer.EState)i ].Add( new OpponentHasNotUsedJammerRule() );
					m_StateTransitionRules[ (GamePlayer.EState)i ].Add( new FeedbackFinishedRule() );
				}
			}

			// State-specific rules are appended after the common four, so they are only evaluated
			// once the common checks pass.
			m_StateTransitionRules[ GamePlayer.EState.Sonar ].Add( new HasMissedCellTransitionRule() );
			m_StateTransitionRules[ GamePlayer.EState.Corvus ].Add( new HasHitCellTransitionRule() );
			m_StateTransitionRules[ GamePlayer.EState.NearMissDetector ].Add( new HasMissedCellTransitionRule() );
			m_StateTransitionRules[ GamePlayer.EState.SurgicalStrike ].Add( new AISurgicalStrikeRules() );
			m_StateTransitionRules[ GamePlayer.EState.Mine ].Add( new HasUnattackedAndEmptyCellTransitionRule() );

			// The Bombardment and Bomb area rules are given their ability's action type id.
			string actionTypeId = StateToActionTypeId( GamePlayer.EState.Bombardment );
			m_StateTransitionRules[ GamePlayer.EState.Bombardment ].Add( new HasValidBombardmentAreaRule( actionTypeId ) );

			actionTypeId = StateToActionTypeId( GamePlayer.EState.Bomb );
			m_StateTransitionRules[ GamePlayer.EState.Bomb ].Add( new HasValidBombAreaRule( actionTypeId ) );
		}
		
		public virtual bool Update()
		{
			bool turnPlayed = m_TurnPlayed;

			// In Classic mode, the turn also ends when no state other than DeployFleet can be
			// entered, for example once every rule list has a failing check.
			if( m_Game.GameModifiers.GameMode == EGameMode.Classic )
			{
				turnPlayed = turnPlayed || AllStatesUnavailable();
			}

			return turnPlayed;
		}
		
		public bool AllStatesUnavailable()
		{
			// Starts as true and turns false at the first available state. An empty rule map
			// leaves it true.
			bool isUnavailable = true;
			foreach( KeyValuePair<GamePlayer.EState, List<IStateTransitionRule>> value in m_StateTransitionRules )
			{
				if( value.Key != GamePlayer.EState.DeployFleet )
				{
					if( IsStateAvailable( value.Key ) == EStateTransitionErrorCode.None )
					{
						isUnavailable = false;
						break;
					}
				}
			}
			
			return isUnavailable;
		}
		
		public EStateTransitionErrorCode IsStateAvailable( GamePlayer.EState state )
		{
			// For example NumStates, which Init never adds.
			if( !m_StateTransitionRules.ContainsKey( state ) )
			{
				return EStateTransitionErrorCode.Disabled;
			}
			
			// Rules run in list order and stop at the first failure, so later rules are not
			// evaluated. If every rule passes, the result is None.
			for( int i=0; i<m_StateTransitionRules[ state ].Count; i++ )
			{
				if( m_StateTransitionRules[ state ][ i ].Check( m_Game, m_Player ) == false )
				{
					return  m_StateTransitionRules[ state ][ i ].GetErrorCode();
				}
			}
			
			return EStateTransitionErrorCode.None;
		}

		public virtual void StartTurn()
		{
			// If a coin toss has happened, append to the feedback controller.
			if( m_Game.didCoinToss )
			{
				// After a coin toss, the player starting the turn gets start-turn feedback.
				// Otherwise, only the first player in a game against the AI gets the
				// victory-condition and single-shot lessons, queued in that order.
				FeedbackController.Instance.Append( new FeedbackStartTurn( m_Game, m_Player, true ) );
			}
			// Show the Victory Condition ongoing lesson to the player if this game has
			// not been shot yet.
			else if( m_Game.IsFirstPlayer( m_Player.playerId ) )
			{
				if( m_Game.GameModifiers.Variation == EVariation.VsAI )
				{
					FeedbackController.Instance.Append( new FeedbackFTUELesson( EFTUEIds.VictoryCondition ) );
					FeedbackController.Instance.Append( new FeedbackFTUELesson( EFTUEIds.SingleShot ) );
				}
			}
			
			m_TurnPlayed = false;
		}

		public virtual void OnEndTurn()
		{
		}

		/// <summary>
		/// Both Accept and Cancel checks refuse once the turn is played and otherwise defer to the
		/// active state. OnAccept and OnCancel repeat them, so a press that arrives after the turn
		/// is over is dropped.
		/// </summary>
		public bool IsAcceptAvailable()
		{
			if( m_TurnPlayed )
			{
				return false;
			}

			return m_States[ (int)m_Player.state ].IsAcceptAvailable();
		}

		public bool IsCancelAvailable()
		{
			if( m_TurnPlayed )
			{
				return false;
			}

			return m_States[ (int)m_Player.state ].IsCancelAvailable();
		}

		public void OnAccept()
		{
			if( IsAcceptAvailable() )
			{
				m_States[ (int)m_Player.state ].Accept();
			}
		}

		public void OnCancel()
		{
			if( IsCancelAvailable() )
			{
				m_States[ (int)m_Player.state ].Cancel();
			}
		}

		public int GetInterfaceActionCost( EInterfaceAction action )
		{
			// EndTurn and SingleShot cost 0. Other actions take the cost of the player's matching
			// ability, and 0 is returned when the player does not have that ability.
			if( action != EInterfaceAction.EndTurn && action != EInterfaceAction.SingleShot )
			{
				GamePlayer.EState state = PlayerLogic.InterfaceActionToState( action );
				string actionType = StateToActionTypeId( state );

				Ability ability = m_Player.FindAbility( actionType );
				if( ability != null )
				{
					return m_Player.GetCostForAbility( ability );
				}
			}

			return 0;
		}

		public EStateTransitionErrorCode IsInterfaceActionAvailable( EInterfaceAction action )
		{
			// End turn is allowed only after SingleShot has become unavailable and the game is
			// still running. While SingleShot is available the result is HasNoSingleShotsLeftRule,
			// and once the game has ended it is GameHasNotEndedRule.
			if( action == EInterfaceAction.EndTurn )
			{
				// Can't end turn if have not fired the single-shot ability.
				if( IsStateAvailable( GamePlayer.EState.SingleShot) != EStateTransitionErrorCode.None )
				{
					if( !m_Game.m_Ended )
					{
						return EStateTransitionErrorCode.None; 
					}
					else
					{
						return EStateTransitionErrorCode.GameHasNotEndedRule;
					}
				}
				else
				{
					return EStateTransitionErrorCode.HasNoSingleShotsLeftRule;
				}
			}

			return IsStateAvailable( InterfaceActionToState( action ) );
		}

		/// <summary>
		/// Maps a state to the TYPE_ID of its action class, which is used for ability lookups and
		/// transition rules. DeployFleet yields "NoAction", and any unmatched state logs an error
		/// and yields an empty string.
		/// </summary>
		public static string StateToActionTypeId( GamePlayer.EState state )
		{
			switch( state )
			{
			case GamePlayer.EState.AirStrike:
				return ActionAirStrike.TYPE_ID;
			case GamePlayer.EState.Bomb:
				return ActionBomb.TYPE_ID;
			case GamePlayer.EState.Corvus:
				return ActionCorvus.TYPE_ID;
			case GamePlayer.EState.Jammer:
				return ActionJammer.TYPE_ID;
			case GamePlayer.EState.Mine:
				return ActionMine.TYPE_ID;
			case GamePlayer.EState.MoveShip:
				return ActionMoveShip.TYPE_ID;
			case GamePlayer.EState.Projectiles:
				return ActionProjectiles.TYPE_ID;
			case GamePlayer.EState.Radar:
				return ActionRadar.TYPE_ID;
			case GamePlayer.EState.Salvo:
				return ActionSalvo.TYPE_ID;
			case GamePlayer.EState.Shield:
				return ActionShield.TYPE_ID;
			case GamePlayer.EState.Sonar:
				return ActionSonar.TYPE_ID;
			case GamePlayer.EState.SurgicalStrike:
				return ActionSurgicalStrike.TYPE_ID;
			case GamePlayer.EState.Torpedo:
				return ActionTorpedo.TYPE_ID;
			case GamePlayer.EState.GuidedProjectiles:
				return ActionGuidedProjectiles.TYPE_ID;
			case GamePlayer.EState.SingleShot:
				return ActionSingleShot.TYPE_ID;
			case GamePlayer.EState.NearMissDetector:
				return ActionNearMissDetector.TYPE_ID;
			case GamePlayer.EState.Decoy:
				return ActionDecoy.TYPE_ID;
			case GamePlayer.EState.Bombardment:
				return ActionBombardment.TYPE_ID;
			case GamePlayer.EState.Archers:
				return ActionArchers.TYPE_ID;
			case GamePlayer.EState.DeployFleet:
				return "NoAction";
			default:
				M.LogError( "PlayerLogic", "Could not match state " + state.ToString() + " to action type!" );
				return string.Empty;
			}
		}

		/// <summary>
		/// Any action without a case falls back to SingleShot, EndTurn included. Callers that treat
		/// EndTurn differently must test for it first, as IsInterfaceActionAvailable and
		/// GetInterfaceActionCost do.
		/// </summary>
		public static GamePlayer.EState InterfaceActionToState( EInterfaceAction action )
		{
			switch( action )
			{
			case EInterfaceAction.SingleShot:
				return GamePlayer.EState.SingleShot;
			case EInterfaceAction.MoveShip:
				return GamePlayer.EState.MoveShip;
			case EInterfaceAction.Sonar:
				return GamePlayer.EState.Sonar;
			case EInterfaceAction.Bomb:
				return GamePlayer.EState.Bomb;
			case EInterfaceAction.Mine:
				return GamePlayer.EState.Mine;
			case EInterfaceAction.AirStrike:
				return GamePlayer.EState.AirStrike;
			case EInterfaceAction.Torpedo:
				return GamePlayer.EState.Torpedo;
			case EInterfaceAction.Projectiles:
				return GamePlayer.EState.Projectiles;
			case EInterfaceAction.Salvo:
				return GamePlayer.EState.Salvo;
			case EInterfaceAction.SurgicalStrike:
				return GamePlayer.EState.SurgicalStrike;
			case EInterfaceAction.Radar:
				return GamePlayer.EState.Radar;
			case EInterfaceAction.Shield:
				return GamePlayer.EState.Shield;
			case EInterfaceAction.Corvus:
				return GamePlayer.EState.Corvus;
			case EInterfaceAction.Jammer:
				return GamePlayer.EState.Jammer;
			case EInterfaceAction.GuidedProjectiles:
				return GamePlayer.EState.GuidedProjectiles;
			case EInterfaceAction.NearMissDetector:
				return GamePlayer.EState.NearMissDetector;
			case EInterfaceAction.Decoy:
				return GamePlayer.EState.Decoy;
			case EInterfaceAction.Bombardment:
				return GamePlayer.EState.Bombardment;
			case EInterfaceAction.Archers:
				return GamePlayer.EState.Archers;
			default:
				return GamePlayer.EState.SingleShot;
			}
		}

		/// <summary>
		/// These default hooks do nothing or return null or false. Subclasses with a UI override
		/// the ones they use.
		/// </summary>
		public virtual void SetUIPlayerInterface( UIPlayerInterface playerInterface )
		{
		}

		public virtual UIPlayerFeedback GetUIPlayerFeedback()
		{
			return null;
		}

		public virtual UIPlayerInterface GetUIPlayerInterface()
		{
			return null;
		}

		public virtual void SetUIPlayerFeedback( UIPlayerFeedback playerFeedback )
		{
		}

		public virtual void SetPlayerInterface( PlayerInterface playerInterface )
		{
		}
		
		public virtual void Destroy()
		{
		}

		public virtual PlayerInterface GetPlayerInterface()
		{
			return null;
		}

		public virtual void SetPlayerFeedback( PlayerFeedback playerFeedback )
		{
		}
		
		/// <summary>
		/// There are two Notify overloads, one for a single action and one for an action chain.
		/// HumanPlayerLogic overrides the single form, and RemotePlayerLogic overrides the chain
		/// form.
		/// </summary>
		public virtual void Notify( GameAction action )
		{
		}

		public virtual void Notify( List<GameAction> chain )
		{
		}

		public virtual bool ShowOwnGrid()
		{
			return false;
		}
	}
}
