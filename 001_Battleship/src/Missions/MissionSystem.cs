/*
 * Keeps a fixed number of mission slots for the user, loads and saves them as JSON, and replaces
 * completed missions. MissionSystem is the entry point. Init builds an empty container and
 * LoadMissions either restores it from JSON or starts fresh with a tutorial mission. After a
 * match, FinishedGame scores every slot against the player's MissionStats, awards stars for
 * finished missions, then refills and saves. MissionContainer holds the slots plus a bag of
 * not-yet-offered mission keys. New missions are drawn at random from this bag, skipping keys
 * already held or just finished, with a difficulty pool chosen by rank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FENLEREN;
using FENLEREN.Debugging;

using Battleship.Data;
using Battleship.Ranks;

namespace Battleship.Missions
{
    /// <summary>
    /// Init must run before LoadMissions: with empty JSON, LoadMissions keeps using the container
    /// Init created.
    /// </summary>
    public class MissionSystem : Singleton<MissionSystem>
    {
        private MissionContainer m_MissionsContainer;

        //view controller gets these updates
        public delegate void MissionsUpdateDelegate(string[] list);
        /// <summary>
        /// Receives one description string per slot after each refill or Print.
        /// </summary>
        public event MissionsUpdateDelegate DebugMissionUpdate;

        public void Init(int maxMissions)
        {
            M.Log("Mission.System", "Init");

            RankSystem.LoadRanks();

            m_MissionsContainer = new MissionContainer(maxMissions);
        }

        /// <summary>
        /// Non-empty JSON replaces the whole container, so the slot count and the available-key bag
        /// come from the saved data, not from Init.
        /// </summary>
        public void LoadMissions(string json)
		{
			M.Log("Mission.System", "_LoadMissions");

            M.Log("Mission.System", "json: " + json);

			bool isFirstTime = false;
			if (!string.IsNullOrEmpty(json))
			{
				m_MissionsContainer = JsonUtility.FromJson<MissionContainer>(json);
			}
			
			// A missing or all-empty slot array is treated as a first run. Init reallocates the
			// slots and bag, and the refill below then adds the tutorial mission.
			if (m_MissionsContainer.missions == null || m_MissionsContainer.NumMissions() == 0)
			{
				M.Log("Mission.System", "Load Missions failed");

				isFirstTime = true;
				m_MissionsContainer.Init();
			}
			else
			{
				// Clears the slots when they all hold the same key, then initialises objectives on
				// the loaded missions.
				m_MissionsContainer.SanitizeMissions();
				m_MissionsContainer.InitObjectives();
			}

            // Fills any empty slots, saves the result, and notifies listeners.
            _RefillMissions(isFirstTime, new List<Mission>()); //save and update
		}

		/// <summary>
		/// Serializes the whole container, including the bag of available keys, and hands it to the
		/// user record.
		/// </summary>
		private void _SaveMissions()
		{
			string jsonMissions = JsonUtility.ToJson(m_MissionsContainer);

			M.Log("Mission.System", "save missions:\n" + jsonMissions);

			AppController.Instance.User.UpdateMissions(jsonMissions);
		}

		private void _RefillMissions(bool firstTime, List<Mission> missionsFinishedThisTurn)
		{
			M.Log("Mission.System", "Refill Missions. Is first time: " + firstTime);
            m_MissionsContainer.RefillMissions(firstTime, missionsFinishedThisTurn);
			_SaveMissions();
			_DebugUpdateMissions();
		}

		public void Print()
		{
            m_MissionsContainer.Print();
			_DebugUpdateMissions();
		}

		/// <summary>
		/// Scores every slot against the player's stats, removes finished missions from their
		/// slots, awards rewards and refills. Returns the missions finished.
		/// </summary>
		public List<Mission> UpdateMissions(Game game, GamePlayer player)
		{
            MissionStats s = player.missionStats;
            string commander = player.fleetDescId;

            List<Mission> missionsFinished = m_MissionsContainer.UpdateMissions(game, s);
            
            _ResolveFinishedMissions(missionsFinished, commander);

            return missionsFinished;
        }

		/// <summary>
		/// A copy of the slot array, so callers cannot change the slots; empty slots appear as
		/// null.
		/// </summary>
		public List<Mission> GetMissions()
		{
			List<Mission> mission_list = new List<Mission>();
			mission_list.AddRange(m_MissionsContainer.missions);
			return mission_list;
		}

        private void _ResolveFinishedMissions(List<Mission> finishedMissions, string commander)
        {
            User user = AppController.Instance.User;

            if (finishedMissions.Count > 0)
            {
                foreach (Mission m in finishedMissions)
                {
                    int starAmount = m.starsReward;

                    // Read before the increment so RankSystem can compare the star total before
                    // and after this reward.
                    int preRankStars = user.stars;

                    AppController.Instance.User.IncrementStars(starAmount);

                    //achievements
                    BattleshipAchievements.Instance.IncrementProgress(BattleshipAchievements.EAchievementStats.STAT_MEDALS_COLLECTED, starAmount);

                    //rank up
                    int nextRank;
                    bool rankUp = RankSystem.IsRankUp(preRankStars, user.stars, out nextRank);
                    if (rankUp)
                    {
                        if (nextRank > RankSystem.maxRank)
                        {
                            M.Log("MissionSystem", "Rank up extra");
                        }
                        else
                        {
                            M.Log("MissionSystem", "Rank up normal");
                        }
                    }
                }
            }

            // Runs even when nothing finished, so every match end saves and refills.
            _RefillMissions(false, finishedMissions);
        }
        
        /// <summary>
        /// Pass updateStats true to have EndGame fill in the outcome fields first. Otherwise the
        /// stats must already be finalised.
        /// </summary>
        public List<Mission> FinishedGame(Game game, GamePlayer player, bool updateStats = false)
        {
            if (updateStats)
            {
                player.missionStats.EndGame(game);
            }
            
            return UpdateMissions(game, player);
        }

        private void _DebugUpdateMissions()
        {
            if (DebugMissionUpdate != null)
            {
                DebugMissionUpdate(GetMissionsStrArr());
            }
        }

        /// <summary>
        /// One description per slot, in slot order.
        /// </summary>
        public string[] GetMissionsStrArr()
        {
            List<Mission> mission_list = new List<Mission>();
            mission_list.AddRange(m_MissionsContainer.missions);

            string[] missions = new string[mission_list.Count];

            for (int i = 0; i < mission_list.Count; i++)
            {
                Mission m = mission_list[i];
                string message = m.Description();

                missions[i] = message;
            }

            return missions;
        }
    }

    /// <summary>
    /// Serialized with JsonUtility, so only the private fields marked SerializeField are saved and
    /// restored.
    /// </summary>
    [System.Serializable]
    public class MissionContainer
    {
        /// <summary>
        /// Fixed-length slots; null means empty.
        /// </summary>
        [SerializeField]
        private Mission[] m_Missions;

        [SerializeField]
        private int m_MaxMissions;

        /// <summary>
        /// Bag of keys that can still be drawn. Drawn keys leave it until it empties and is
        /// refilled.
        /// </summary>
        [SerializeField]
        private List<EMission> m_AvailableMissions;

        public MissionContainer(int max)
        {
            M.Log("Mission.Container", "ctor");
            m_MaxMissions = max;
        }

        public Mission[] missions
        {
            get
            {
                return m_Missions;
            }
        }

        /// <summary>
        /// Resets to all-empty slots and an empty bag.
        /// </summary>
        public void Init()
        {
            m_Missions = new Mission[m_MaxMissions];
            m_AvailableMissions = new List<EMission>();
        }

        /// <summary>
        /// Adds EMission values 1 through 25 without clearing first; callers only do this when the
        /// bag is empty. It then strips held keys and the given keys.
        /// </summary>
        private void _RefillAvailableMissions(List<EMission> missionsToRemove = null)
        {
            for (int i = 1; i < 26; i++)
            {
                m_AvailableMissions.Add((EMission)i);
            }

            _SanitizeAvailableMissions(missionsToRemove);
        }

        public int NumMissions()
		{
			int count = 0;
			for (int i = 0; i < m_Missions.Length; i++)
			{
				if (m_Missions[i] != null)
				{
					count++;
				}
			}

			return count;
		}

        /// <summary>
        /// Draws a unique mission for every empty slot, so one call fills them all.
        /// </summary>
        private void _CreateMission(List<Mission> missionsFinishedThisTurn)
        {
            int numMissions = NumMissions();
            int missionsNeeded = m_MaxMissions - numMissions;

            for (int j = 0; j < missionsNeeded; j++)
            {
                Mission m = _GetUniqueMission(missionsFinishedThisTurn);
                _AddMission(m);
            }
        }

        private void _AddTutorialMission()
        {
            M.Log("Mission.Container", "Add tutorial mission");
            EMission tutorialMissionKey = EMission.PlayFirstGameMission;
            Mission mission = Mission.CreateMission(tutorialMissionKey, 0);
            _AddMission(mission);
        }
        
		/// <summary>
		/// Returns a new mission whose key is neither held nor finished this turn, drawn from the
		/// bag and given a pool chosen by the user's rank.
		/// </summary>
		private Mission _GetUniqueMission(List<Mission> missionsFinishedThisTurn)
        {
            List<EMission> existingMissionsKeys = _GetMissionKeys(m_Missions);
            List<EMission> missionsFinishedThisTurnKeys = _GetMissionKeys(missionsFinishedThisTurn);
            // Removes held and just-finished keys from the bag before drawing, so the check in the
            // loop below repeats that exclusion.
            _SanitizeAvailableMissions(missionsFinishedThisTurnKeys);

            if (m_AvailableMissions.Count == 0)
            {
                _RefillAvailableMissions(missionsFinishedThisTurnKeys);
            }

            Mission m = null;

            int rank = AppController.Instance.User.rank;
             
            while (m == null)
            {
                EMission pickedMissionKey = _GetRandomMissionKey();

                if (!existingMissionsKeys.Contains(pickedMissionKey) && !missionsFinishedThisTurnKeys.Contains(pickedMissionKey))
                {
                    // Taking the key out of the bag keeps it from being offered again until the
                    // bag cycles.
                    m_AvailableMissions.Remove(pickedMissionKey);

                    if (m_AvailableMissions.Count == 0)
                    {
                        _RefillAvailableMissions(missionsFinishedThisTurnKeys);
                    }
                    int pool = _GetPossiblePool(rank);

                    M.Log("MissionSystem", "mission to create: " + pickedMissionKey + " pool: " + pool + " rank: " + rank + " available missions: " + m_AvailableMissions.Count);
                    m = Mission.CreateMission(pickedMissionKey, pool);
                }
            }

            return m;
		}

        private void _SanitizeAvailableMissions(List<EMission> missionsToRemove)
        {
            List<EMission> existingMissionsKeys = _GetMissionKeys(m_Missions);
            int count = existingMissionsKeys.Count;
            for (int i = 0; i < count; i++)
            {
                m_AvailableMissions.Remove(existingMissionsKeys[i]);
            }

            if (missionsToRemove != null)
            {
                count = missionsToRemove.Count;
                for (int i = 0; i < count; i++)
                {
                    m_AvailableMissions.Remove(missionsToRemove[i]);
                }
            }
        }

        /// <summary>
        /// Higher ranks shift the draw toward pools 1 and 2. Below rank 10, only about 20% of draws
        /// give pool 1 and the rest pool 0.
        /// </summary>
        private int _GetPossiblePool(int rank)
        {
            int pool = 0;

            if (rank < 10)
            {
                float r = UnityEngine.Random.Range(0f, 1f);
                pool = r > 0.8f ? 1 : 0;
            }
            else if (rank < 20)
            {
                pool = _GetPoolFromProb(0.9f, 0.5f);
            }
            else if (rank < 30)
            {
                pool = _GetPoolFromProb(0.8f, 0.4f);
            }
            else if (rank < 40)
            {
                pool = _GetPoolFromProb(0.6f, 0.3f);
            }
            else if (rank < 50)
            {
                pool = _GetPoolFromProb(0.5f, 0.1f);
            }
            else if (rank < 60)
            {
                pool = _GetPoolFromProb(0.4f, 0f);
            }
            else if (rank < 70)
            {
                pool = _GetPoolFromProb(0.3f, 0f);
            }
            else
            {
                pool = _GetPoolFromProb(0f, 0f);
            }

            return pool;
        }

        /// <summary>
        /// r above prob2 gives 2, else above prob1 gives 1, else 0. For ranks 10 to 19, (0.9, 0.5):
        /// r = 0.95 gives 2, 0.7 gives 1, 0.3 gives 0. With (0, 0), every r above zero gives 2.
        /// </summary>
        private int _GetPoolFromProb(float prob2, float prob1)
        {
            float r = UnityEngine.Random.Range(0f, 1f);

            if (r > prob2)
            {
                return 2;
            }
            else if (r > prob1)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The integer Random.Range excludes its upper bound, so the index stays within the bag;
        /// the bag must not be empty.
        /// </summary>
        private EMission _GetRandomMissionKey()
        {
            int count = m_AvailableMissions.Count;
            int pick = UnityEngine.Random.Range(0, count);

            M.Log("MissionSystem", "_GetRandomMissionKey " + count + " : " + pick + " " + m_AvailableMissions[pick]);

            return m_AvailableMissions[pick];
        }

        private List<EMission> _GetMissionKeys(List<Mission> missions) //ahhh... overloading
        {
            return _GetMissionKeys(missions.ToArray());
        }

        /// <summary>
        /// Keys of the non-null entries, in order; duplicates are kept.
        /// </summary>
        private List<EMission> _GetMissionKeys(Mission[] missions)
        {
            List<EMission> missionsKeysList = new List<EMission>();

            foreach (Mission m in missions)
            {
                if (m != null)
                {
                    missionsKeysList.Add(m.key);
                }
            }

            return missionsKeysList;
        }

        /// <summary>
        /// Returns whether any slot was empty before filling. A first-run tutorial mission takes
        /// one empty slot before random missions fill the rest.
        /// </summary>
        public bool RefillMissions(bool firstTime, List<Mission> missionsFinishedThisTurn)
        {
            int missionsNeeded = m_MaxMissions - NumMissions(); // any missing
            bool anyRefilled = missionsNeeded > 0;

            if (firstTime)
			{
                _AddTutorialMission();
				missionsNeeded--;
			}

			// The first _CreateMission call fills every remaining empty slot, so later iterations
			// find nothing to add. Example: 3 slots with 1 held gives 2 new missions on the first
			// call.
			for (int i = 0; i < missionsNeeded; i++)
			{
				_CreateMission(missionsFinishedThisTurn);
			}
            return anyRefilled;
		}

        /// <summary>
        /// Finished missions are collected first and cleared from their slots after the loop, and
        /// each one also increments the user's completed-missions stat for the game mode and
        /// commander.
        /// </summary>
        public List<Mission> UpdateMissions(Game game, MissionStats stats)
        {
            List<Mission> listFineishedMissions = new List<Mission>();

            for (int i = 0; i < m_Missions.Length; i++)
			{
				bool finished = _UpdateMission(m_Missions[i], stats);

				if (finished)
				{					
					M.Log("Mission.Container", "COMPLETED MISSION: " + m_Missions[i].key);

                    listFineishedMissions.Add(m_Missions[i]);

                    AppController.Instance.User.GetStats(game.GameModifiers.GameMode).Increment(stats.playerCommander, UserStats.EUserStat.MissionsCompleted);
                }
			}

            foreach (Mission m in listFineishedMissions)
            {
                _RemoveMission(m);
            }

            return listFineishedMissions;
		}

		/// <summary>
		/// Puts the mission in the first empty slot. If no slot is empty, the mission is not
		/// stored.
		/// </summary>
		private void _AddMission(Mission m)
		{
            M.Log("Mission.Container", "_AddMission " + m.key + " " + m_Missions.Length);

            for (int i = 0; i < m_Missions.Length; i++)
			{
				if (m_Missions[i] == null)
				{
                    M.Log("Mission.Container", "inserted at idx: " + i);

                    m_Missions[i] = m;
					return;
				}
			}
		}

		/// <summary>
		/// Matches by reference and clears only the first slot holding that instance.
		/// </summary>
		private void _RemoveMission(Mission m)
		{
			for (int i = 0; i < m_Missions.Length; i++)
			{
				if (m_Missions[i] == m)
				{
					m_Missions[i] = null;
					return;
				}
			}
        }

		/// <summary>
		/// Takes the mission's own UpdateMission result as its completion state.
		/// </summary>
		private bool _UpdateMission(Mission mission, MissionStats stats)
        {
			if (mission == null) { return true; }

			bool isCompleted = mission.UpdateMission(stats);
			return isCompleted;
		}

        internal void InitObjectives()
        {
            for (int i = 0; i < m_Missions.Length; i++)
            {
                if (m_Missions[i] != null)
                {
                    m_Missions[i].InitObjective();
                }
            }
        }

        public void Print()
        {
			for (int i = 0; i < m_Missions.Length; i++)
            {
				if (m_Missions[i] != null)
				{
					string message = m_Missions[i].Description();
					M.Log("Mission", message);
				}
			}
        }

        /// <summary>
        /// Applies only when more than one mission is held. If every slot is filled and all share
        /// one key, all slots are cleared so the following refill draws a fresh set.
        /// </summary>
        public void SanitizeMissions()
        {
            M.Log("MissionSystem", "SanitizeMissions");
            //quick fix
            if (NumMissions() > 1)
            {
                bool allMissionsAreTheSame = true;

                EMission key = EMission.None;
                for (int i = 0; i < m_Missions.Length; i++)
                {
                    if (m_Missions[i] != null)
                    {
                        if (key == EMission.None)
                        {
                            key = m_Missions[i].key;
                        }
                        else
                        {
                            if (m_Missions[i].key != key) { allMissionsAreTheSame = false; }
                        }
                    }
                    else
                    {
                        // Any empty slot means the set cannot be all the same, so the check stops
                        // here.
                        allMissionsAreTheSame = false;
                        break;
                    }
                }
                
                if (allMissionsAreTheSame)
                {
                    for (int i = 0; i < m_Missions.Length; i++)
                    {
                        m_Missions[i] = null;
                    }
                }
            }
        }
    }
}
