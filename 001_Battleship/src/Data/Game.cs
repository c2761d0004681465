/*
 * Holds one two-player match: the two GamePlayer slots, the rule modifiers, turn state, winner,
 * the action history and runtime view references, and routes game actions between the players. The
 * constructor gives each player a grid built from the same arena and assigns its player logic. It
 * then calls Resolve to link the players and the history back to this game, and for an AI opponent
 * it loads and randomly places that opponent's fleet. Actions are checked with CanDo and then
 * either queued or executed at once; executing notifies the acting player's opponent, and
 * RegisterAction records actions in history under currentTurn. For online matches
 * UpdateGamePlayers overwrites both slots from server data and resolves everything again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FENLEREN.Debugging;
using Battleship.Data.Descriptor;
using Battleship.Data.Logic;
using Battleship.Data.Action;
using Battleship.GameLogic;
using Battleship.GameLogic.Player;
using Battleship.View;
using Battleship.Missions;
using Battleship.GameSparks;

namespace Battleship.Data
{
	[Serializable]
	public class Game
	{
		/// <summary>
		/// The constructor fills two slots: index 0 is the local human ("player1") and index 1 the
		/// opponent ("player2"); UpdateGamePlayers keeps the local player in slot 0.
		/// </summary>
		[SerializeField] private GamePlayer[] m_Players;
		/// <summary>
		/// GameModifiers is a struct, so the GameModifiers property hands out copies; writes that
		/// must stick, as in UpdateGamePlayers, go to this field directly.
		/// </summary>
		[SerializeField] private GameModifiers m_Modifiers;
        private OpponentInfo m_OpponentInfo;
		
		public string currentPlayerTurn; // playerId
		/// <summary>
		/// EndTurn raises it, or lowers it when reversing; RegisterAction and UnregisterAction use
		/// it as the history key.
		/// </summary>
		public int currentTurn;
		public string winnerId;
		
		public bool m_Ended;

        /// <summary>
        /// Runtime-only view references, left out of serialization; UpdateViews and Destroy check
        /// them for null before use.
        /// </summary>
        [NonSerialized] public UIGameView UIGameView;
        [NonSerialized] public IView GameView;
        [NonSerialized] public IView OpponentView; 
		
	    
		private GameLogic.GameLogic m_GameLogic;
		
		/// <summary>
		/// opponentCommanderId may be null, which leaves the opponent's commander and fleet id
		/// unset; opponentInfo defaults to null.
		/// </summary>
		public Game(GamePlayer.ELogicType opponentType, GameModifiers modifiers, string arenaIdx, string commanderId, string opponentCommanderId, OpponentInfo opponentInfo=null)
		{
            // Created first so the game logic exists before the players and the history are
            // resolved against this game.
            m_GameLogic = new GameLogic.GameLogic(this);
            arenaId = arenaIdx;
            ArenaDesc arenaDesc = DataStore.LoadArenaDesc(arenaId);
            m_Modifiers = modifiers;
            m_OpponentInfo = opponentInfo;
			matchTimer = new MatchTimer(this);
			
			GamePlayer humanPlayer = new GamePlayer();
            humanPlayer.playerId = "player1";
			humanPlayer.commanderId = commanderId;
            // GetFleetId adds a suffix in Classic mode, so the fleet id can differ from the
            // commander id.
            humanPlayer.fleetDescId = modifiers.GetFleetId(commanderId);
            humanPlayer.ArenaDescId = arenaId;
			Grid humanGrid = ArenaDesc.CreateGridInstance(arenaDesc);
			humanPlayer.grid = humanGrid;
			
			GamePlayer opponentPlayer = new GamePlayer();
			opponentPlayer.playerId = "player2";
			ArenaDesc opponentArenaDesc = DataStore.LoadArenaDesc(arenaId);
            if(opponentCommanderId != null)
            {
                opponentPlayer.commanderId = opponentCommanderId;
                opponentPlayer.fleetDescId = modifiers.GetFleetId(opponentCommanderId);
            }
            opponentPlayer.ArenaDescId = arenaId;
			Grid opponentGrid = ArenaDesc.CreateGridInstance(opponentArenaDesc);
            opponentPlayer.grid = opponentGrid;
            
            players = new GamePlayer[2];
			players[0] = humanPlayer;
			players[1] = opponentPlayer;
			
			// The instances created here mainly record a type name: Resolve below creates each
			// logic object again from that name and calls Init on it.
			humanPlayer.SetHumanPlayerLogic();
			switch(opponentType)
			{
                case GamePlayer.ELogicType.AI: opponentPlayer.SetAIPlayerLogic(); break;
                case GamePlayer.ELogicType.Remote: opponentPlayer.SetRemotePlayerLogic(); break;
                default: M.LogErrorF("HardcodedGameDataProvider", "Unrecognised opponent type: {0}", opponentType); break;
            }

			// Must run before the AI setup below, because LoadAbilities reads the game that
			// Resolve stores on the player.
			Resolve();

            if (opponentType == GamePlayer.ELogicType.AI)
            {
                // A disguised multiplayer match shows the name from opponentInfo; otherwise the
                // name comes from the commander's translation key, and with no commander no name
                // is set.
                if(opponentInfo != null && opponentInfo.IsFakeMPMatch == true)
                {
                    opponentPlayer.playerdisplayName = opponentInfo.DisplayName;
                }
                else if (opponentCommanderId != null)
                {
                    string playerdisplayName = Utils.GetTranslation("General/Commander/" + opponentCommanderId.ToUpper(), false);
                    opponentPlayer.playerdisplayName = playerdisplayName;
                }              

                FleetDesc opponentFleetDesc = null;

                // Commanders mode loads the commander's fleet when one was given and a random
                // fleet for the mode otherwise; every other mode loads by fleetDescId.
                if(GameModifiers.GameMode == EGameMode.Commanders)
                {
                    if(opponentPlayer.fleetDescId != null)
                    {
                        //Load custom level ai fleet.
                        opponentFleetDesc = DataStore.LoadFleetDesc(opponentPlayer.fleetDescId);
                    }
                    else
                    {
                        opponentFleetDesc = DataStore.LoadRandomFleetDesc(m_Modifiers.GameMode);
                    }
                }
                else
                {
                    opponentFleetDesc = DataStore.LoadFleetDesc(opponentPlayer.fleetDescId);
                }

                Ship[] fleetInstance = FleetDesc.CreateAIFleetInstance(this.GameModifiers, opponentFleetDesc);
                opponentPlayer.fleet = fleetInstance;

                // Order matters: abilities are built from the fleet descriptor, ships are linked
                // to the player, and only then are the ships placed on the grid.
                opponentPlayer.LoadAbilities();

                opponentPlayer.ResolveFleet();

                Ship[] ships = opponentPlayer.fleet;
                Grid grid = opponentPlayer.grid;

                GridLogic.RandomPlaceShips(grid, ships, true);
                // This second Init sees the placed fleet; the Init done inside Resolve ran while
                // the opponent's fleet was still the empty default array.
                opponentPlayer.Logic.Init(this, opponentPlayer);
            }
		}

		public GamePlayer[] players
		{
			get { return m_Players; }
			set { m_Players = value; }
		}
		
        public GameLogic.GameLogic Logic
        {
            get { return m_GameLogic; }
        }

        public GameModifiers GameModifiers
        {
            get { return m_Modifiers; }
            set { m_Modifiers = value; }
        }

        public MatchTimer matchTimer { get; private set; }

        public OpponentInfo OpponentInfo
        {
            get { return m_OpponentInfo; }
        }

        /// <summary>
        /// Compares with slot 0 only, whatever firstPlayerIdx says.
        /// </summary>
        public bool IsFirstPlayer(string player)
        {
            return players[0].playerId == player;
        }

        public string arenaId
        {
            get;private set;
        }

        private bool m_DidCoinToss;
        public bool didCoinToss
        {
            get { return m_DidCoinToss; }
        }
     
	    /// <summary>
	    /// Destroys each player's view and logic, then the game UI view if one was attached.
	    /// </summary>
	    public void Destroy()
		{
			for(int i=0;i<m_Players.Length;i++)
			{
				m_Players[i].Destroy();
			}
            if(UIGameView != null)
            {
                UIGameView.Destroy();
            }
		}
		
		/// <summary>
		/// Links the players and every recorded action to this game; the constructor calls it, and
		/// so does UpdateGamePlayers after server data replaces the players.
		/// </summary>
		public void Resolve()
		{
			for(int i=0;i<m_Players.Length;i++)
			{
				m_Players[i].Resolve(this);
			}
            history.Resolve(this);
		}

		public void Disconnect()
		{
			M.Log("Game","Disconnect");
		}

        /// <summary>
        /// Actions accepted by QueueAction wait here with their notification flags;
        /// ClearActionQueue drops them all.
        /// </summary>
        Queue<QueuedAction> m_QueuedActions = new Queue<QueuedAction>();
        public void ClearActionQueue()
        {
            m_QueuedActions.Clear();
        } 

		/// <summary>
		/// With two players this returns the other one; an id that matches neither player returns
		/// slot 0, and null comes back only when every player has the given id.
		/// </summary>
		public GamePlayer GetOpponentForPlayer(string playerId)
		{
			for(int i=0;i<players.Length;i++)
			{
				if(players[i].playerId != playerId)
				{
					return players[i];
				}
			}
			return null;
		}
		
		public GamePlayer GetPlayerById(string id)
		{
			for(int i=0;i<players.Length;i++)
			{
				if(players[i].playerId == id)
				{
					return players[i];
				}
			}
			return null;
		}

        /// <summary>
        /// Returns the first player, in array order, whose id is the GameSparks player id or the
        /// offline default "player1".
        /// </summary>
        public GamePlayer GetLocalPlayer()
        {
            foreach(GamePlayer p in players)
            {
                if(p.playerId == GameSparksService.Instance.playerId || p.playerId == "player1")
                {
                    return p;
                }
            }
            return null;
        }

        public GamePlayer GetCurrentPlayer()
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].playerId == currentPlayerTurn)
                {
                    return players[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Hands the turn to the current player's opponent; with reverse set the counter goes back
        /// instead of forward, so turn 4 becomes 3.
        /// </summary>
        public void EndTurn(bool reverse=false)
		{
			currentPlayerTurn = GetOpponentForPlayer(currentPlayerTurn).playerId;
			if(!reverse)
            {
                ++currentTurn;
            }
            else
            {
                --currentTurn;
            }
		}

		public void Update()
		{					
			if(m_GameLogic != null)
			{
				m_GameLogic.Update();
			}
		}

		/// <summary>
		/// Returns false as soon as a non-instant refresh has started, so callers can poll until it
		/// returns true; with instant set, every view that isn't ready is refreshed in one call and
		/// true is returned. The order is the game UI, the opponent's grid view, the current
		/// player's grid view, then OpponentView.
		/// </summary>
		public bool UpdateViews(bool instant)
		{
            if(UIGameView != null)
            {
                if (!UIGameView.IsReady())
                {
                    UIGameView.Refresh(instant);
                    if (!instant) { return false; }
                }

                if(GetCurrentPlayer() != null)
                {
                    GamePlayer gamePlayer = GetOpponentForPlayer(currentPlayerTurn);
                    // Without an opponent grid view the remaining views, OpponentView included,
                    // are skipped and true is returned.
                    if(gamePlayer == null || gamePlayer.UIGridView == null)
                    {
                        return true;
                    }

                    if (!GetOpponentForPlayer(currentPlayerTurn).UIGridView.IsReady())
                    {
                        GetOpponentForPlayer(currentPlayerTurn).UIGridView.Refresh(instant);
                        if (!instant) { return false; }
                    }

                    if (!GetCurrentPlayer().UIGridView.IsReady())
                    {
                        GetCurrentPlayer().UIGridView.Refresh(instant);
                        if (!instant) { return false; }
                    }
                }

                if(OpponentView != null)
                {
                    if (!OpponentView.IsReady())
                    {
                        OpponentView.Refresh(instant);
                        if (!instant) { return false; }
                    }
                }
            }
			return true;
		}

		/// <summary>
		/// Checks the action now but runs it later; notifySelf defaults to true here, unlike
		/// ExecuteAction. A rejected action is not queued, and its error code is returned.
		/// </summary>
		public Battleship.Data.Action.EActionErrorCode QueueAction(GameAction action, bool triggerChainedActions=true, bool notifySelf=true)
		{
			EActionErrorCode errCode = action.CanDo(this);
			if(errCode == EActionErrorCode.NoError)
			{
				m_QueuedActions.Enqueue(new QueuedAction(action, triggerChainedActions, notifySelf));
			}
			return errCode;
		}

		/// <summary>
		/// On success the opponent hears of the action, and of its chained actions when
		/// triggerChainedActions is set; notifySelf sends both to the acting player whatever
		/// triggerChainedActions is.
		/// </summary>
		public EActionErrorCode ExecuteAction(GameAction action, bool triggerChainedActions=true, bool notifySelf=false)
		{	
			EActionErrorCode errCode = action.CanDo(this);
			if(errCode == EActionErrorCode.NoError)
			{
				action.Do(this, triggerChainedActions);
				List<GameAction> chainedActions = action.GetActionsList();
                GetOpponentForPlayer(action.playerId).Notify(action);
                if(triggerChainedActions) { GetOpponentForPlayer(action.playerId).Notify(chainedActions); }
                if(notifySelf)
                {
                    GetPlayerById(action.playerId).Notify(action);
                    GetPlayerById(action.playerId).Notify(chainedActions);
                }
            }
			return errCode;
		}

        /// <summary>
        /// Only records that the toss happened; didCoinToss reads the flag.
        /// </summary>
        public void DoCoinToss()
        {
            m_DidCoinToss = true;
        }

        /// <summary>
        /// Like ExecuteAction but with no chained-action notifications: only the action itself is
        /// passed on.
        /// </summary>
        public EActionErrorCode ExecuteConsequence(GameAction action, bool triggerChainedActions=true, bool notifySelf=false)
		{	
			EActionErrorCode errCode = action.CanDo(this);
			if(errCode == EActionErrorCode.NoError)
			{
				action.Do(this, triggerChainedActions);
				GetOpponentForPlayer(action.playerId).Notify(action);
                if(notifySelf) { GetPlayerById(action.playerId).Notify(action); }
            }
			return errCode;
		}

        /// <summary>
        /// Serialized with the game so a saved match keeps its action log; Resolve links the stored
        /// actions to the game again.
        /// </summary>
        [SerializeField] public GameHistory history = new GameHistory();

        /// <summary>
        /// Skipped during replays, so replayed actions are not recorded a second time.
        /// </summary>
        public void RegisterAction(GameAction action)
        {
            if (!m_Modifiers.IsReplay)
            {
                history.RegisterAction(currentTurn, action);
            }
        }

        public void UnregisterAction(GameAction action)
        {
            if (!m_Modifiers.IsReplay)
            {
                history.UnregisterAction(currentTurn, action);
            }
        }

        /// <summary>
        /// Matches a slot either by the incoming player's id or by the slot's default id ("player1"
        /// or "player2"). It overwrites the slot's identity, grid and fleet, marks both as dirty,
        /// and links the ships and the grid to the existing slot object rather than to p. Only the
        /// first matching slot is updated.
        /// </summary>
        public void UpdatePlayer(GamePlayer p, string defaultId)
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].playerId == p.playerId || players[i].playerId == defaultId)
                {
                    players[i].playerId = p.playerId;
                    players[i].playerdisplayName = p.playerdisplayName;
                    players[i].grid = p.grid;
                    players[i].grid.IsDirty = true;
                    players[i].FleetDirty = true;
                    players[i].fleet = p.fleet;
                    players[i].commanderId = p.commanderId;
                    players[i].fleetDescId = p.fleetDescId;
                    for (int j = 0; j < players[i].fleet.Length; j++)
                    {
                        players[i].fleet[j].Resolve(players[i]);
                    }
                    players[i].grid.Resolve(players[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Slot 1 is switched to remote logic before the overwrite. If the server's player1 is the
        /// local user, that player fills slot 0 and firstPlayerIdx becomes 0; otherwise the
        /// server's player2 fills slot 0 and firstPlayerIdx becomes 1, so firstPlayerIdx records
        /// where the local player stood in server order.
        /// </summary>
        public void UpdateGamePlayers(global::GameSparks.Core.GSData gameData)
        {
            string jsonTxt = gameData.JSON;
            string p1 = gameData.GetString("player1");
            string p2 = gameData.GetString("player2");

            GamePlayer gp1 = JsonUtility.FromJson<GamePlayer>(p1);
            GamePlayer gp2 = JsonUtility.FromJson<GamePlayer>(p2);
            players[1].SetRemotePlayerLogic();

            //IMPORTANT: We need to check the order of the players in order to know who is ours and who is the opponents
            if (gp1.playerId == GameSparksService.Instance.playerId)
            {
                UpdatePlayer(gp1, "player1");
                UpdatePlayer(gp2, "player2");
                this.m_Modifiers.firstPlayerIdx = 0;
            }
            else
            {
                UpdatePlayer(gp2, "player1");
                UpdatePlayer(gp1, "player2");
                this.m_Modifiers.firstPlayerIdx = 1;
            }

            // Rebuilds both players' logic from their stored type names and links the history
            // again.
            Resolve();
        }

        /*
         * Use this method when an opponent orders the preempt
         */
        public void ReplaceOppByAI()
        {
            // Swaps slot 1 to AI logic and calls Init at once, since no Resolve follows; the fleet
            // and the grid stay as they are.
            players[1].SetAIPlayerLogic();
            players[1].Logic.Init(this, players[1]);
        }
    }
}
