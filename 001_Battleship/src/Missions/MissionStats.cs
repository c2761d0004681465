/*
 * Collects one player's statistics during a match and turns them into progress for a given
 * mission. HitCell and OwnCellHit take individual shots and update hit, miss, destroy, streak and
 * accuracy state. Small setters add detections, mine successes, energy, play time and score.
 * EndGame then fixes the outcome fields: win, turns, fleet size, commander, arena and opponent
 * type. The indexer reads all of this and returns either a count, a 1/0 flag, or the mission's
 * full target for all-or-nothing goals.
 */
using UnityEngine;

using Battleship.Ranks;
using Battleship.Data;

namespace Battleship.Missions
{
	public class MissionStats
	{
		public string opponentType { get; private set; }
		public int turnsTaken { get; private set; }
		/// <summary>
		/// Percentage from 0 to 100, recomputed after every HitCell call from misses over cells
		/// fired.
		/// </summary>
		public int playerAccuracy { get; private set; }
		public bool playerWin { get; private set; }
		public string playerCommander { get; private set; }
		public string arena { get; private set; }
		public int totalEnergyGained { get; private set; }
        public bool finishedGame { get; private set; }
        public int shipsDetected { get; private set; }

        ///
        /// Missions
        /// 

        public int fleetSize { get; private set; }
        
        /// <summary>
        /// Distinct enemy ship ids in the order they were first hit; a ship hit several times
        /// appears once.
        /// </summary>
        public System.Collections.Generic.List<string> shipsHit { get; private set; }
        /// <summary>
        /// Distinct ids of this player's own ships that were hit. The indexer subtracts its count
        /// from fleetSize to get intact ships.
        /// </summary>
        public System.Collections.Generic.List<string> ownShipsHit { get; private set; }
        /// <summary>
        /// Keyed by the ability state that made the hit. SingleShot never becomes a key, so plain
        /// shots are absent here.
        /// </summary>
        public System.Collections.Generic.Dictionary<GamePlayer.EState, System.Collections.Generic.List<string>> shipsHitByAbility { get; private set; }

        public System.Collections.Generic.List<string> shipsDestroyed { get; private set; }
        public System.Collections.Generic.Dictionary<GamePlayer.EState, System.Collections.Generic.List<string>> shipsDestroyedByAbility { get; private set; }

        public System.Collections.Generic.Dictionary<string, SShipHitDestroy> shipsHitAndDestroyTurns { get; private set; } // Ship's ID : [FirstHitTurn, DestroyedTurn]

        public int minesPlaced { get; private set; }
        public int minesPlacedSucessful { get; private set; }
        public int numCellsFired { get; private set; }
        public int numSonarsUsed { get; private set; }
        public int numBombsUsed { get; private set; }
        public bool shipHitAfterDestroy { get; private set; }
        /// <summary>
        /// Best count of SingleShot hits within one turn, across the match.
        /// </summary>
        public int highestHitsInTurn { get; private set; }
        /// <summary>
        /// Counts every HitCell call whose cell is neither HIT nor BROKEN_SHIELD, whatever the
        /// ability state.
        /// </summary>
        public int shotsMiss { get; private set; }
        /// <summary>
        /// True only when the very first HitCell call of the match struck a ship, because it tests
        /// numCellsFired == 1.
        /// </summary>
        public bool hitFirstShot { get; private set; }
        public bool hasFirstBlood { get { return m_FirstBloodState == 1; } }
        public int score { get; private set; }

        public float timePlayedSeconds { get; private set; }

		/// <summary>
		/// Set once, on the first hit on a ship, and not changed afterwards.
		/// </summary>
		private int m_FirstBloodState; // 0 n/a, -1 bad, 1 good
		/// <summary>
		/// Highest turn number seen so far. When HitCell gets a larger turn, the per-turn
		/// SingleShot counter below goes back to zero.
		/// </summary>
		private int m_CurrentTurn;
        private int m_SingleShotsThisTurn;
        private float m_LastTimeStamp;
        /// <summary>
        /// Turn of the most recent destruction. HitCell compares it with the current turn to detect
        /// a new ship hit in the same turn as a kill.
        /// </summary>
        private float m_LastTurnDestroy;

		private GamePlayer m_Player;
        private Game m_Game;

        /// <summary>
        /// Creates the empty collections. Every other field starts at its default, so opponentType
        /// stays null until EndGame runs.
        /// </summary>
        public MissionStats(GamePlayer player)
		{
			m_Player = player;

            shipsHit = new System.Collections.Generic.List<string>();
            ownShipsHit = new System.Collections.Generic.List<string>();
            shipsDestroyed = new System.Collections.Generic.List<string>();
            shipsHitByAbility = new System.Collections.Generic.Dictionary<GamePlayer.EState, System.Collections.Generic.List<string>>();
            shipsDestroyedByAbility = new System.Collections.Generic.Dictionary<GamePlayer.EState, System.Collections.Generic.List<string>>();
            shipsHitAndDestroyTurns = new System.Collections.Generic.Dictionary<string, SShipHitDestroy>();
            shipHitAfterDestroy = false;
            shotsMiss = 0;
        }

        /// <summary>
        /// Progress for mission m. SetGame and EndGame must have run first, because the getter
        /// reads m_Game and calls Equals on opponentType.
        /// </summary>
        public int this[Mission m]
        {
            get
            {
                // Stays -1 only for keys with no case of their own (CollectMedalsMission and the
                // default), which triggers the warning below.
                int value = -1;

                bool isFakeMPMatch = m_Game.OpponentInfo != null && m_Game.OpponentInfo.IsFakeMPMatch;

                // A fake multiplayer match counts as multiplayer even when the opponent is AI, and
                // is excluded from the AI checks.
                bool isMultiplayer = opponentType.Equals(GamePlayer.ELogicType.Remote.ToString()) || isFakeMPMatch;
                bool isAI = opponentType.Equals(GamePlayer.ELogicType.AI.ToString()) && !isFakeMPMatch;

                switch (m.key)
                {
                    //common
                    case EMission.PlayGamesMission:
                    case EMission.PlayFirstGameMission:
                        value = finishedGame ? 1 : 0;
                        break;
                    case EMission.PlayGamesMatchMakingMission:
                        value = (finishedGame && isMultiplayer) ? 1 : 0;
                        break;
                    case EMission.PlayGamesCOMMission:
                        value = (finishedGame && isAI) ? 1 : 0;
                        break;
                    case EMission.WinGamesMission:
                        value = (finishedGame && playerWin) ? 1 : 0;
                        break;
                    case EMission.WinGamesCOMMission:
                        value = (finishedGame && playerWin && isAI) ? 1 : 0;
                        break;
                    case EMission.WinGamesMatchMakingMission:
                        value = (finishedGame && playerWin && isMultiplayer) ? 1 : 0;
                        break;
                    case EMission.WinGamesLessTurnsMission:
                        // Inclusive limit. With maxTurns 20, a win in exactly 20 turns counts.
                        value = (finishedGame && playerWin && turnsTaken <= m.MissionProps.maxTurns) ? 1 : 0;
                        break;
                    case EMission.WinGamesGreaterAccuracyMission:
                        // playerAccuracy is an integer percent. With 10 cells fired and 3 misses
                        // it is 70, which meets a minAccuracy of 70.
                        value = (finishedGame && playerWin && playerAccuracy >= m.MissionProps.minAccuracy) ? 1 : 0;
                        break;
                    case EMission.HitShipsMission:
                        value = shipsHit.Count;
                        break;
                    case EMission.DestroyShipsMission:
                        value = shipsDestroyed.Count;
                        break;
                    case EMission.FireCellsMission:
                        value = numCellsFired;
                        break;
                    case EMission.HitMoreInTurnMission:
                        // This reports all-or-nothing. It returns the full target when the streak
                        // threshold is met, so a single match completes the mission.
                        // highestHitsInTurn holds the best turn's count of the match.
                        value = highestHitsInTurn >= m.MissionProps.minStreak ? m.targetValue : 0;
                        break;
                    case EMission.CollectTotalScoreMission:
                        value = score;
                        break;
                    case EMission.CollectScoreMatchMission:
                        // Like HitMoreInTurnMission, this is all-or-nothing and reports the full
                        // target once the match score reaches minScore.
                        value = score >= m.MissionProps.minScore ? m.targetValue : 0;
                        break;
                    case EMission.MissMission:
                        value = shotsMiss;
                        break;

                    //games
                    case EMission.PlayGamesCommanderMission:
                        // Compares the player's current fleetDescId rather than the
                        // playerCommander field recorded by EndGame.
                        value = (finishedGame && m_Player.fleetDescId.Equals(m.MissionProps.commander)) ? 1 : 0;
                        break;
                    case EMission.PlayGamesInArenaMission:
                        // As PlayInArenaRule: the arena's Classic grid counts too.
                        value = (finishedGame && (m_Player.ArenaDescId.Equals(m.MissionProps.arena) || m_Player.ArenaDescId.Equals(m.MissionProps.arena + "Classic"))) ? 1 : 0;
                        break;
                    case EMission.FirstShotCountMission:
                        value = hitFirstShot ? 1 : 0;
                        break;
                    case EMission.FirstBloodMission:
                        value = hasFirstBlood ? 1 : 0;
                        break;

                    case EMission.WinGamesInRowMission:
                        value = (finishedGame && playerWin) ? 1 : 0;
                        break;
                    case EMission.WinGameIntactShipMission:
                        // Example: fleet of 5 with 2 distinct own ships hit gives 3 intact, which
                        // is reported as the progress amount.
                        int shipsIntact = fleetSize - ownShipsHit.Count;
                        value = (finishedGame && playerWin && shipsIntact > 0) ? shipsIntact : 0;
                        break;
                    case EMission.DestroyEntireShipMission:
                        int shipsDestroyedInTurn = 0;

                        // Counts ships destroyed in the same turn they were first hit. The 999
                        // placeholder never equals a real first-hit turn unless a ship is first
                        // hit on turn 999.
                        foreach (var s in shipsHitAndDestroyTurns)
                        {
                            if (s.Value.shipDestroyed == s.Value.shipFirstHit)
                            {
                                shipsDestroyedInTurn++;
                            }
                        }

                        // The threshold is a count across the whole match, not within one turn.
                        // Two ships each sunk in their own first-hit turn reach a threshold of 2.
                        value = (finishedGame && shipsDestroyedInTurn >= m.MissionProps.destroyedShipsInOneTurn) ? 1 : 0;
                        break;
                    case EMission.WinGameLessMissesMission:
                        // Strictly fewer than maxMisses. With maxMisses 5, four misses pass and
                        // five do not.
                        value = (finishedGame && playerWin && shotsMiss < m.MissionProps.maxMisses) ? 1 : 0;
                        break;
                    case EMission.PlayTimeMission:
                        // Whole minutes, truncated: 150 seconds gives 2.
                        value = finishedGame ? (int)(timePlayedSeconds / 60f) : 0;
                        break;
                    case EMission.HitAfterDestroyMission:
                        value = shipHitAfterDestroy ? 1 : 0;
                        break;

                    case EMission.CollectMedalsMission:
                    default:
                        break;
                }

                if (value == -1)
                {
                    FENLEREN.Debugging.M.LogWarning("MissionStats", "Error getting missing progress!");
                }

                return value;
            }
        }

        /// <summary>
        /// Records each distinct own ship that was hit. Cells with no ship are ignored.
        /// </summary>
        public void OwnCellHit(int currentTurn, Cell cell, GamePlayer.EState triggerState)
        {
            if (cell.ship != null)
            {
                string id = cell.ship.id;
                if (!ownShipsHit.Contains(id))
                {
                    ownShipsHit.Add(id);
                }
            }
        }

        /// <summary>
        /// Registers one fired cell. Ability counters, hit and destroy lists, per-turn streak,
        /// first blood and first-shot flags, and accuracy are updated from the cell's state after
        /// the shot.
        /// </summary>
        public void HitCell(int turn, Cell cell, GamePlayer.EState eState)
        {
            // Incremented before anything else, so the accuracy division at the end never divides
            // by zero.
            numCellsFired++;

            if (turn > m_CurrentTurn)
            {
                m_CurrentTurn = turn;
                m_SingleShotsThisTurn = 0;
            }
            if (eState == GamePlayer.EState.Sonar)
            {
                numSonarsUsed++;
            }
            if (eState == GamePlayer.EState.Bomb)
            {
                numBombsUsed++;
            }

            if (eState == GamePlayer.EState.Mine)
            {
                minesPlaced++;
            }

            // A broken shield counts as a hit. Any other state, including a hit cell with no ship,
            // counts as a miss only in the else branch; a shipless HIT changes neither list.
            if (cell.state == Cell.State.HIT || cell.state == Cell.State.BROKEN_SHIELD)
            {
                string id = null;
                Ship s = cell.ship;
                if (s != null)
                {
                    if (eState == GamePlayer.EState.SingleShot)
                    {
                        // Only plain shots (SingleShot) count toward the streak, and ability hits do
                        // not.
                        m_SingleShotsThisTurn++;
                        if (m_SingleShotsThisTurn > highestHitsInTurn) { highestHitsInTurn = m_SingleShotsThisTurn; }
                    }

                    id = s.id;

                    // The first hit on a ship creates its turn record. The destroyed turn holds
                    // 999 until the ship is found inactive below.
                    if (!shipsHit.Contains(id))
                    {
                        shipsHit.Add(id);
                        var shotReult = new SShipHitDestroy();
                        shotReult.shipFirstHit = turn;
                        shotReult.shipDestroyed = 999;
                        shipsHitAndDestroyTurns.Add(id, shotReult);

                        // Sets the flag when a new ship is first hit in the same turn that an
                        // earlier ship was destroyed; shipsDestroyed.Count > 0 rules out the
                        // default zero of m_LastTurnDestroy.
                        if (m_LastTurnDestroy == turn && shipsDestroyed.Count > 0)
                        {
                            shipHitAfterDestroy = true;
                        }
                    }

                    // Relies on the turn record created above, which exists for every id in
                    // shipsHit, so the dictionary lookup cannot miss.
                    if (!s.IsActive() && !shipsDestroyed.Contains(id))
                    {
                        shipsDestroyed.Add(id);
                        shipsHitAndDestroyTurns[id].shipDestroyed = turn;
                        m_LastTurnDestroy = turn;
                    }

                    // Ability hits are tracked per state in addition to the shared lists above.
                    if (eState != GamePlayer.EState.SingleShot)
                    {
                        //hit by ability
                        if (!shipsHitByAbility.ContainsKey(eState))
                        {
                            shipsHitByAbility.Add(eState, new System.Collections.Generic.List<string>());
                        }

                        System.Collections.Generic.List<string> hitShips = shipsHitByAbility[eState];
                        if (!hitShips.Contains(id))
                        {
                            hitShips.Add(id);
                            shipsHitByAbility[eState] = hitShips;
                        }

                        //destroyed by ability
                        if (!shipsDestroyedByAbility.ContainsKey(eState))
                        {
                            shipsDestroyedByAbility.Add(eState, new System.Collections.Generic.List<string>());
                        }

                        // This records the ship only when the ability hit leaves it no longer
                        // active.
                        System.Collections.Generic.List<string> destroyShips = shipsDestroyedByAbility[eState];
                        if (!s.IsActive() && !destroyShips.Contains(id))
                        {
                            destroyShips.Add(id);
                            shipsDestroyedByAbility[eState] = destroyShips;
                        }
                    }


                    // Decided on the player's first hit on a ship: 1 if m_Player still has as many
                    // intact ships as ships, otherwise -1.
                    if (m_FirstBloodState == 0)
                    {
                        int numShips = m_Player.GetNumShips();
                        int numIntactShips = m_Player.GetNumIntactShips();
                        if (numIntactShips == numShips)
                        {
                            m_FirstBloodState = 1;
                        }
                        else
                        {
                            m_FirstBloodState = -1;
                        }
                    }

                    if (numCellsFired == 1)
                    {
                        hitFirstShot = true;
                    }
                }
            }
            else
            {
                shotsMiss++;
            }

            // Example: after 8 shots with 2 misses, 2/8 = 0.25, so accuracy is (int)75.0 = 75.
            float missProportion = (float)shotsMiss / (float)numCellsFired;
            playerAccuracy = (int)((1f - missProportion) * 100f);
        }

        public void IncrementMineSuccessful()
        {
            minesPlacedSucessful++;
        }

        public void AddDetections(int d)
        {
            shipsDetected += d;
        }

        /// <summary>
        /// Freezes the outcome fields from the finished game. Call it before reading the indexer.
        /// </summary>
        public void EndGame(Game game)
        {
            FENLEREN.Debugging.M.Log("MissionStats", "missions end game");

			finishedGame = true;
			fleetSize = m_Player.fleet.Length;
			turnsTaken = game.currentTurn;
            // A draw or an unset winner whose id differs from the player's counts as a loss.
            playerWin = (game.winnerId == m_Player.playerId);
            playerCommander = m_Player.fleetDescId;
            arena = m_Player.ArenaDescId;
			OpponentInfo oi = game.OpponentInfo;
			// Only the presence of OpponentInfo decides this. A fake multiplayer match still
			// records Remote, and the indexer checks IsFakeMPMatch separately.
			opponentType = (oi != null ? GamePlayer.ELogicType.Remote : GamePlayer.ELogicType.AI).ToString();
        }

        public void GiveEnergy(int amount)
		{
			totalEnergyGained += amount;
		} 

        /// <summary>
        /// Per-ship turn record. It must stay a class, because HitCell assigns shipDestroyed
        /// through the dictionary indexer, which only works on a reference type.
        /// </summary>
        public class SShipHitDestroy
        {
            public int shipFirstHit;
            public int shipDestroyed;
        }

        public void AddTimePlayedSeconds(float dt)
        {
            timePlayedSeconds += dt;
        }

        public void SetScore(int s)
        {
            score = s;
        }

        /// <summary>
        /// Supplies the game the indexer reads OpponentInfo from.
        /// </summary>
        internal void SetGame(Game game)
        {
            m_Game = game;
        }
    }
}
