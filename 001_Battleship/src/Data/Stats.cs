/*
 * Keeps the player's persistent profile. Stats holds two per-mode UserStats tables and folds them
 * into one highest, lowest or total value, where -1 from any slot means no data and is skipped.
 * User owns stars, stats, blueprints, the equipped commander and arena, and audio Settings. Init
 * reads JSON from the PlayerPrefs key "user_save" and copies it in through UpdateUser, which
 * applies first-run defaults when there is no save. The equip, settings and mission setters each
 * end in Save, which writes the same JSON to PlayerPrefs and hands it to GSMisc.SaveUserGS.
 * Blueprint rewards add new pieces or turn duplicates into points.
 */
using System;
using System.Collections.Generic;
using Battleship.Data.Descriptor;
using Battleship.Ranks;
using FENLEREN;
using FENLEREN.Analytics;
using FENLEREN.Debugging;
using FENLEREN.Core;
using FENLEREN.Utils;
using Battleship.Missions;
using Battleship.Blueprints;
using UnityEngine;
using Battleship.GameSparks;
using Battleship.UI;

using Newtonsoft.Json;

namespace Battleship.Data
{
	[Serializable]
	public class Stats
	{
		/// <summary>
		/// Two slots, indexed by the game mode cast to int as User.GetStats does; a new Stats
		/// leaves both null until User fills them.
		/// </summary>
		public UserStats[] UserStats = new UserStats[2];

		public UserStats this[int a]
		{
			get { return UserStats[a]; }
			set { UserStats[a] = value; }
		}

		/// <summary>
		/// Maximum of each mode's highest. Example: slots give 12 and -1, result 12; if both give
		/// -1 the result stays -1.
		/// </summary>
		public int GetHighest(UserStats.EUserStat stat)
		{
			int highest = -1;
			for (var s = 0; s < UserStats.Length; s++)
			{
                int temp = UserStats[s].GetHighest(stat);

				if (temp > highest && temp != -1)
				{
					highest = temp;
				}
			}
			return highest;
		}

		/// <summary>
		/// The strict &gt; keeps the earlier slot on a tie, and the key stays empty when no slot
		/// has data.
		/// </summary>
		public string GetKeyForHighest(UserStats.EUserStat stat)
		{
			string key = string.Empty;
			int highest = -1;
			for (int s = 0; s < UserStats.Length; s++)
			{
				int val;
				string temp = UserStats[s].GetKeyForHighest(stat, out val);

				if (val > highest && val != -1)
				{
					highest = val;
					key = temp;
				}
			}
			return key;
		}

		/// <summary>
		/// Looks up the same commander in each mode; a mode without that commander gives -1 and is
		/// skipped. Example: 3 in mode 0 and 8 in mode 1 give 8.
		/// </summary>
		public int GetHighest(string commanderId, UserStats.EUserStat stat)
		{
			int highest = -1;
			for (var s = 0; s < UserStats.Length; s++)
			{
				int temp = UserStats[s].GetStat(commanderId, stat);

				if (temp > highest && temp != -1)
				{
					highest = UserStats[s].GetStat(commanderId, stat);
				}
			}
			return highest;
		}

		/// <summary>
		/// A mode with no entries gives -1, which is skipped like the -1 ("no data") of
		/// GetHighest and GetTotal.
		/// </summary>
		public int GetLowest(UserStats.EUserStat stat)
		{
			int lowest = -1;
			for (var s = 0; s < UserStats.Length; s++)
			{
                int temp = UserStats[s].GetLowest(stat);

				// lowest == -1 means nothing found yet, so the first valid value is always taken.
				// Example: slots 7 then 3 give 7, then 3.
				if (temp != -1 && (temp < lowest || lowest == -1))
				{
                    lowest = temp;
				}
			}
			return lowest;
		}

		/// <summary>
		/// Like the mode-wide lowest, -1 (no stats for the commander in a mode) is skipped.
		/// </summary>
		public int GetLowest(string commanderId, UserStats.EUserStat stat)
		{
			int lowest = -1;
			for (var s = 0; s < UserStats.Length; s++)
			{
				int temp = UserStats[s].GetStat(commanderId, stat);

				if (temp != -1 && (temp < lowest || lowest == -1))
				{
					lowest = temp;
				}
			}
			return lowest;
		}

		/// <summary>
		/// Starts at -1 and switches to 0 only at the first slot with data, so -1 means no mode had
		/// any. Example: 4 and -1 give 4; 4 and 6 give 10.
		/// </summary>
		public int GetTotal(UserStats.EUserStat stat)
		{
			int total = -1;
			for (var s = 0; s < UserStats.Length; s++)
			{
				int temp = UserStats[s].GetTotal(stat);
				if (temp != -1)
				{
					if (total == -1)
					{
						total = 0;
					}
					total += temp;
				}
			}
			return total;
		}

		public int GetTotal(string commanderId, UserStats.EUserStat stat)
		{
			int total = -1;
			for (var s = 0; s < UserStats.Length; s++)
			{
				int temp = UserStats[s].GetStat(commanderId, stat);
				if (temp != -1)
				{
					if (total == -1)
					{
						total = 0;
					}
					total += temp;
				}
			}
			return total;
		}

		public int Length
		{
			get { return UserStats.Length; }
		}		
	}

	[Serializable]
	public struct Settings
	{
		public bool music;
		public bool sfx;
		public float musicVolume;
		public float sfxVolume;

		public Settings(bool m, bool s, float mv, float sv)
		{
			music = m;
			sfx = s;
			musicVolume = mv;
			sfxVolume = sv;
		}
	}

	/// <summary>
	/// A new User has no stats or blueprints until Init, through UpdateUser, fills them; JSON loads
	/// create a User with the empty constructor and copy from it.
	/// </summary>
	[Serializable]
	public class User
	{
		[SerializeField]
		public string m_Id;
		[SerializeField]
		private Stats m_Stats;
		[NonSerialized]
		[JsonIgnore]
		private Sprite m_Picture;
		[NonSerialized]
		[JsonIgnore]
		private Sprite m_FBPicture;
		[SerializeField]
		private int m_Stars;
		[SerializeField]
		private int m_BlueprintPoints;
		/// <summary>
		/// Mission progress as a JSON string, set by UpdateMissions; UpdateUser hands a loaded
		/// save's copy to MissionSystem instead of storing it here.
		/// </summary>
		[SerializeField]
		private string m_Missions;
		[SerializeField]
		private List<Blueprint> m_Blueprints;

        [SerializeField]
        private string m_EquipedCommanderId;
		[SerializeField]
		private string m_EquipedArenaId;
		[SerializeField]
		private Settings m_GameSettings;

        internal void SetFBPicture(Sprite fbsprite)
        {
			m_FBPicture = fbsprite;
        }

        public User() { }

		public void Init()
		{
			_LoadLocalSave();
		}

		void _LoadLocalSave()
		{
            // A missing key returns the null default; IsNullOrEmpty sends missing and empty
            // strings alike to the null branch.
            string userSaveJSON = PlayerPrefs.GetString("user_save", null);

            if (!string.IsNullOrEmpty(userSaveJSON))
            {
                User userSave = JsonConvert.DeserializeObject<User>(userSaveJSON,
                    new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None});

                UpdateUser(userSave);
            }
            else
            {
                M.Log("User", "user_save string was empty!");

				// A null save reaches the first-run branch of UpdateUser only while this User
				// still has no stats and no missions.
				UpdateUser(null);
            }
		}

		public int stars
		{
			get { return m_Stars; }
			set{
				m_Stars = value;
			}
		}

		public int rank
		{
			get
			{
				return RankSystem.GetRankFromStars(m_Stars);
			}
		}

        /// <summary>
        /// JsonProperty lets Newtonsoft set this through the private setter when a save is loaded.
        /// </summary>
        [JsonProperty]
        public int blueprintPoints
		{
			get { return m_BlueprintPoints; }
			private set { m_BlueprintPoints = value; }
		}

		public Stats stats
		{
			get { return m_Stats; }
			set{
				m_Stats = value;
			}
		}

		public string missions
		{
			get{ return m_Missions; }
			set{ m_Missions = value; }
		}

		[JsonProperty]
		public List<Blueprint> blueprints
		{
			get { return m_Blueprints; }
			private set { m_Blueprints = value; }
		}

		[JsonIgnore]
		public Sprite picture
		{
            get
            {
				if (m_FBPicture != null && PlayerPrefs.GetInt("use_facebook", 0) == 1)
				{
					return m_FBPicture;
				}

				if (m_Picture == null)
				{
					_UpdateCommanderAvatar();
				}

				return m_Picture;   
            }
		}

		public string equipedCommanderId
		{
			get { return m_EquipedCommanderId; }
            set { m_EquipedCommanderId = value; }
		}

		public string equipedArenaId
		{
			get { return m_EquipedArenaId; }
			set { m_EquipedArenaId = value; }
		}

		public Settings gameSettings
		{
			get { return m_GameSettings; }
            set { m_GameSettings = value; }
		}

		/// <summary>
		/// Creates the mode slot on first access so callers never get null; m_Stats must already
		/// exist and (int)gameMode must index its two slots.
		/// </summary>
		public UserStats GetStats(EGameMode gameMode)
		{
			if (m_Stats[(int)gameMode] == null)
			{
				m_Stats[(int)gameMode] = new UserStats();
			}

			return m_Stats[(int)gameMode];
		}

		public int GetStatHighest(UserStats.EUserStat stat)
		{
            return m_Stats.GetHighest(stat);
		}

		public string GetKeyForHighest(UserStats.EUserStat stat)
		{
			return m_Stats.GetKeyForHighest(stat);
		}

		public int GetStatLowest(UserStats.EUserStat stat)
		{
            return m_Stats.GetLowest(stat);
		}

		public int GetStatTotal(UserStats.EUserStat stat)
		{
			return m_Stats.GetTotal(stat);
		}

		/// <summary>
		/// TypeNameHandling.All writes type names into the JSON. The string is stored in
		/// PlayerPrefs before it is passed to GSMisc.SaveUserGS.
		/// </summary>
		public void Save()
		{
			string JSON = JsonConvert.SerializeObject(this, Formatting.None,
				new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.All});

			M.Log("User", "Save: " + JSON);

			PlayerPrefs.SetString("user_save", JSON);

			GSMisc.SaveUserGS(JSON);
		}

		public string GetSave()
		{
		    string JSON = JsonConvert.SerializeObject(this, Formatting.None,
		        new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.All});
		    return JSON;
		}

		/// <summary>
		/// Replaces stats only when they are missing, empty or have slot 0 null, giving each slot
		/// an empty UserStats; existing stats are kept as they are.
		/// </summary>
		void _CreateStats()
		{
			if (m_Stats == null || m_Stats.Length == 0 || m_Stats[0] == null)
			{
				m_Stats = new Stats();
				for (int i = 0; i < m_Stats.Length; i++)
				{
					m_Stats[i] = new UserStats();
				}
			}
		}

		/// <summary>
		/// Raised by UpdateUser in both the load and first-run paths and by SetGameSettings, each
		/// time after m_GameSettings holds the new value.
		/// </summary>
		public event System.Action OnSettingsChanged;

		/// <summary>
		/// Adds s with no bounds, so a negative s lowers the count; nothing is saved here.
		/// </summary>
		public void IncrementStars(int s)
		{
			M.Log("User", "IncrementStars: " + m_Stars + ' ' + s);
			m_Stars += s;
		}

		/// <summary>
		/// Copies fields from a loaded save into this instance.
		/// </summary>
		public void UpdateUser(User save)
		{
            M.LogF("User", "UpdateUser {0}", save != null);

			if (save != null)
			{
				m_Stars = save.stars;
				m_BlueprintPoints = save.blueprintPoints;
				m_Blueprints = save.blueprints;
				m_Stats = save.stats;
				m_EquipedCommanderId = save.equipedCommanderId;
				m_EquipedArenaId = save.equipedArenaId;
				m_GameSettings = save.gameSettings;

                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }

				if (m_Stats == null || m_Stats[0] == null)
				{
					//New stats system. Create stats from pre-existing save
					M.Log("User", "Stats null - calling _CreateStats()");
					_CreateStats();

				}

				// Mission state comes from the save's own JSON string through MissionSystem, not
				// from m_Missions.
				MissionSystem.Instance.LoadMissions(save.missions);
            }
            else if (stats == null && m_Missions == null) //First run of the game
            {
				M.Log("User", "first run of the game");

				_CreateStats();

				m_EquipedCommanderId = "ENG";
				m_EquipedArenaId = "StraitofGibraltar";

				m_GameSettings = new Settings(true, true, 1, 1);

				if (OnSettingsChanged != null)
				{
					OnSettingsChanged();
				}

				MissionSystem.Instance.LoadMissions(null);
            }

			// Ensures a list exists for _RewardBlueprint and _PlayerHasBlueprint whichever branch
			// ran.
			if (m_Blueprints == null)
			{
                m_Blueprints = new List<Blueprint>();
			}
            
			_UpdateCommanderAvatar();
		}

        /// <summary>
        /// Any non-null commander id loads the same default avatar from ResourceManager; with no
        /// commander, m_Picture is left unchanged.
        /// </summary>
        void _UpdateCommanderAvatar()
		{
			if (m_EquipedCommanderId != null)
			{
				m_Picture = ResourceManager.LoadDefaultCommanderAvatarTexture();
			}
		}

		bool _UserHasLocalSave()
		{
			return PlayerPrefs.GetString("user_save", null) != null;
		}

		public void SetEquipedCommander(string id)
		{
			m_EquipedCommanderId = id;

			_UpdateCommanderAvatar();

            Save();
		}

        public void SetEquipedArena(string id)
		{
			m_EquipedArenaId = id;

            Save();   
		}

		public void SetGameSettings(Settings settings)
		{
			m_GameSettings = settings;

			if (OnSettingsChanged != null)
			{
				OnSettingsChanged();
			}

			Save();
		}

		public void UpdateMissions(string json)
		{
			m_Missions = json;

			Save();
		}

		public object RewardBlueprintPieces(List<Blueprint> blueprints)
		{
			M.Log("User", "RewardBlueprintPieces: " + m_Blueprints.Count); 

			for (int i = 0; i < blueprints.Count; i++)
			{
				Blueprint bp = blueprints[i];
				_RewardBlueprint(bp);
			}

			return null;
		}

		/// <summary>
		/// Ownership is by id: an owned piece adds its points, a new one is appended and its ship's
		/// completeness is checked.
		/// </summary>
		void _RewardBlueprint(Blueprint bp)
		{
			if(_PlayerHasBlueprint(bp.id))
			{
				M.Log("User", "GiveBlueprints: " + bp.id + " is duplicated.");

				m_BlueprintPoints += bp.points;
			}
			else
			{
				M.Log("User", "GiveBlueprints: " + bp.id + " added to list of blueprints.");

				m_Blueprints.Add(bp);

				bool shipUnlocked = _IsShipUnlocked(bp);
				M.Log("User", "Is ship unlocked: " + bp.id + " " + shipUnlocked);
			}
		}

		/// <summary>
		/// The ship id is the first four characters of the blueprint id, so ids must be at least
		/// four long. The ship counts as unlocked when every blueprint BlueprintSystem lists for it
		/// is found by List.Contains, which uses Blueprint's Equals; an empty list counts as
		/// unlocked.
		/// </summary>
		bool _IsShipUnlocked(Blueprint blueprint)
		{
			string shipId = blueprint.id.Substring(0, 4);
			Blueprint[] shipBP = BlueprintSystem.GetShipBlueprints(shipId);

			bool isUnlocked = true;
			for (int s = 0; s < shipBP.Length; s++)
			{
				if(!m_Blueprints.Contains(shipBP[s]))
				{
					isUnlocked = false;
					break;
				}
			}

			return isUnlocked;
		}

		/// <summary>
		/// Needs enough points and an unowned piece. Example: 50 points and cost 30 leave 20, then
		/// _RewardBlueprint appends the piece since ownership was already ruled out. Nothing is
		/// saved here.
		/// </summary>
		public bool BuyBlueprint(Blueprint bp)
		{
			if(m_BlueprintPoints >= bp.cost && !_PlayerHasBlueprint(bp.id))
			{
				m_BlueprintPoints -= bp.cost;

				_RewardBlueprint(bp);

				return true;
			}
			else
			{
				return false;
			}
		}

		bool _PlayerHasBlueprint(string bpId)
		{
			foreach(Blueprint bp in m_Blueprints)
			{
				if(bp.id == bpId)
				{
					return true;
				}
			}

			return false;
		}

		//Debugging
		public string Print()
		{
			const string str = "stars: {0} stats: {1}";
			string conv = string.Format(str, m_Stars, m_Stats);

			return conv;
		}
	}
}
