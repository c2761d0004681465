/*
 * Connects a remote opponent to the local game through a pluggable handler. Incoming actions go to
 * a callback that executes them on the game, and chains produced locally are sent out through the
 * same handler. The GameSparks handler exchanges whole chains as JSON on the current challenge,
 * while the socket handler turns a received row and column into one single shot. RemotePlayerLogic
 * creates the GameSparks handler in Init, passes it the player ahead of any constructor arguments,
 * and registers the execution callback.
 */
using FENLEREN;
using FENLEREN.Debugging;

using Battleship;
using Battleship.Data;
using Battleship.Data.Action;

using Battleship.GameSparks;

namespace Battleship.GameLogic.Player
{
	using DataCoord = Battleship.Data.Coord;

	public class GameSparksRemotePlayerHandler : IRemotePlayerHandler
	{
		System.Action<GameAction[]> m_Callback;

		public void Init( params object[] args )
		{
			// args[0] is expected to be the GamePlayer.
			GamePlayer player = args[0] as GamePlayer;
			M.Log( "GS.RemotePlayerHandler", "Init " + player.playerId );
			// From here on, incoming challenge messages are routed to OnActionReceived.
			Singleton<GameSparksService>.Instance.gsChallengesHandler.SetOnActionRequestCallback( OnActionReceived );
		}

		public void OnAction( System.Action<Data.Action.GameAction[]> callback )
		{
			m_Callback = callback;
		}

		public void Notify( GameAction[] actionChain )
		{
			// The whole chain is serialised into one payload and sent under the action id "CHAIN"
			// for the current challenge. The outcome only reaches OnNotifyCallback, which logs it.
			string jsonAction = Data.Action.ActionFactory.Serialise( actionChain );

			string challengeId = Singleton<GameSparksService>.Instance.gsChallengesHandler.currentChallengeId;
			string actionId = "CHAIN";
			string jsonData = jsonAction;
			M.LogF( "GS.RemotePlayerHandler", "Notify... cid: {0} actionId: {1} json: {2}", challengeId, actionId, jsonData );
			Singleton<GameSparksService>.Instance.gsChallengesHandler.DoActionRequest( challengeId, actionId, jsonData, OnNotifyCallback );
		}

		public void OnActionReceived( global::GameSparks.Api.Messages.GSMessage message )
		{
			M.Log( "GS.RemotePlayerHandler", "OnActionReceived: " + message.BaseData.JSON );

			// Expects the payload at data.json.chain, with one JSON entry per action. Entries are
			// deserialised and passed on in the order received.
			global::GameSparks.Core.GSData gsdata = message.BaseData.GetGSData( "data" );
			global::GameSparks.Core.GSData json = gsdata.GetGSData( "json" );

			System.Collections.Generic.List<global::GameSparks.Core.GSData> jsonChain = json.GetGSDataList( "chain" );
			System.Collections.Generic.List<GameAction> actionChain = new System.Collections.Generic.List<GameAction>();

			for( int i=0; i<jsonChain.Count; i++ )
			{
				GameAction action = Battleship.Data.Action.ActionFactory.Deserialise( jsonChain[i].JSON );
				actionChain.Add( action );
			}

			// OnAction must have registered a callback before any message arrives.
			m_Callback.Invoke( actionChain.ToArray() );
		}

		void OnNotifyCallback( int retCode, object args )
		{
			// A return code of 0 counts as success, and any other value is logged as an error.
			if( retCode == 0 )
			{
				M.Log( "GS.RemotePlayerHandler", "notify successful!" );
			}
			else
			{
				M.LogError( "GS.RemotePlayerHandler", "notify failed!" );
			}
		}
	}
		
	/// <summary>
	/// The shape of a socket fire message, read with JsonUtility. coords holds the row and then the
	/// column, as strings.
	/// </summary>
	[System.Serializable]
	public class FireCommand
	{
		[UnityEngine.SerializeField] public string[] coords;
		[UnityEngine.SerializeField] public string socket = string.Empty;
	}

	public class SocketRemotePlayerHandler : IRemotePlayerHandler
	{
		System.Action<GameAction[]> m_Callback;
		SocketIO.MultiplayerSocketComponent m_Socket;
		GamePlayer m_Player;

		public void Init( params object[] args )
		{
			// Expects args[0] to be the GamePlayer the shots are attributed to, and args[1] to be
			// the socket component.
			m_Player = (GamePlayer)args[0];
			m_Socket = (SocketIO.MultiplayerSocketComponent)args[1];
			m_Socket.SetReceiveCallback( OnMessageReceived );

			M.Log( "SocketRemotePlayerHandler", "socket initialized" );
		}

		public void OnAction( System.Action<Data.Action.GameAction[]> callback )
		{
			m_Callback = callback;
		}

		public void Notify( Data.Action.GameAction[] action )
		{
		}

		public void OnMessageReceived( string json )
		{
			M.Log( "SocketRemotePlayerHandler", "msg received: " + json );
			FireCommand com = UnityEngine.JsonUtility.FromJson<FireCommand>( json );
			M.Log( "SocketRemotePlayerHandler", com.coords[0] );
			// For example, coords ["3", "5"] gives row 3 and column 5, and so one ActionSingleShot
			// at that cell for m_Player. int.Parse throws on non-numeric text.
			int row = int.Parse( com.coords[0] );
			int col = int.Parse( com.coords[1] );
			DataCoord coord = new DataCoord( row, col );
			ActionSingleShot action = new ActionSingleShot( m_Player.playerId, coord );
			m_Callback.Invoke( new Data.Action.GameAction[] { action } );
		}
	}

	public class RemotePlayerLogic : PlayerLogic
	{
		object[] m_Args;
		IRemotePlayerHandler m_RemotePlayerHandler;

		public RemotePlayerLogic()
		{
		}

		/// <summary>
		/// The arguments are kept until Init, which passes them to the handler after the player.
		/// </summary>
		public RemotePlayerLogic( params object[] args )
		{
			m_Args = args;
		}

		public override void StartTurn()
		{
			M.Log( "RemotePlayerLogic", "StartTurn" );

			m_Game.matchTimer.ResetTimer();

			base.StartTurn();
		}

		public override void Init( Game game, GamePlayer player )
		{
			base.Init( game, player );

			player.SetLogicTypeEnum( GamePlayer.ELogicType.Remote);

			// Create a correct remote player handler.
			m_RemotePlayerHandler = new GameSparksRemotePlayerHandler();

			// Init with a suitable default set of args (player/id etc.)
			if( m_Args != null )
			{
				// For example, constructor args (a, b) become (player, a, b), so the handler finds
				// the player at index 0 on both paths.
				object[] args = new object[m_Args.Length + 1];
				args[0] = m_Player;
				System.Array.Copy( m_Args, 0, args, 1, m_Args.Length );
				m_Args = args;
				m_RemotePlayerHandler.Init( m_Args );
			}
			else
			{
				m_RemotePlayerHandler.Init( m_Player );
			}

			// Hook up a callback for action completion...
			m_RemotePlayerHandler.OnAction( ( GameAction[] chain ) =>
			{
				// Received actions are executed on the game one by one, in chain order.
				for( int i=0; i<chain.Length; i++ )
				{
					m_Game.ExecuteAction( chain[i], false, false );
				}
			} );
		}

		public override void Notify( System.Collections.Generic.List<Battleship.Data.Action.GameAction> chain )
		{
			// Chains are forwarded only once Init has created the handler.
			if( m_RemotePlayerHandler != null )
			{
				m_RemotePlayerHandler.Notify( chain.ToArray() );
			}
		}
	}
}
