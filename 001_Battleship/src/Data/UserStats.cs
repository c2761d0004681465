/*
 * Stores one game mode's stats as a map from commander id to an int array indexed by EUserStat,
 * with -1 returned for an unknown commander. Arrays from saves older than the enum are grown on
 * access by GetStat and SetStat, while the read-only reducers skip indices an array lacks.
 * SetIfHigher, SetIfLower and Increment read through GetStat and write through SetStat.
 */
using System;
using System.Collections.Generic;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Data
{
	[Serializable]
	public class UserStats
	{
		public enum EUserStat
		{
			GamesPlayed,
			GamesWon,
			TotalHits,
			TotalMisses,
			BestAccuracy,
			BestHitStreak,
			FastestGame,
			TotalAreaDestroyed,
			TotalShipsDestroyed,
			LocalGamesPlayed,
			LocalGamesWon,
			MultiplayerGamesPlayed,
			MultiplayerGamesWon,
			BestScore,
			Detections,
			MissionsCompleted,
			FriendGamesPlayed,
			FriendGamesWon,
			NumUserStats,
		}

		/// <summary>
		/// Arrays from older saves may be shorter than NumUserStats.
		/// </summary>
		[SerializeField]
		public Dictionary<string, int[]> m_Stats = new Dictionary<string, int[]>();

		public UserStats()
		{
			m_Stats = new Dictionary<string, int[]>();
		}

		/// <summary>
		/// An unknown commander gives -1 without adding an entry; a short array is grown first, so
		/// a newly added stat reads 0.
		/// </summary>
		public int GetStat(string commanderId, EUserStat stat)
		{
			//if stats array is outdated
			if (m_Stats.ContainsKey(commanderId))
			{
				if ((int)stat >= m_Stats[commanderId].Length)
				{
					M.LogWarning("Userstats", "stats array outdated");
					_ResizeStatsArray(commanderId);
				}

				return m_Stats[commanderId][(int)stat];
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// A new commander starts with NumUserStats zeros, so stats not yet set read 0, not -1.
		/// </summary>
		public void SetStat(string commanderId, EUserStat stat, int value)
		{
            //create specific commander stats
			if (!m_Stats.ContainsKey(commanderId))
			{
				m_Stats.Add(commanderId, new int[(int)EUserStat.NumUserStats]);
			}

			//if stats array is outdated
			if ((int)stat >= m_Stats[commanderId].Length)
			{
				M.LogWarning("Userstats", "stats array outdated");
				_ResizeStatsArray(commanderId);
			}

			m_Stats[commanderId][(int)stat] = value;
		}

		/// <summary>
		/// Copies old values into a NumUserStats-long array; added slots are 0. Example: a 15-long
		/// array becomes 18 long with slots 15 to 17 at 0.
		/// </summary>
		void _ResizeStatsArray(string commanderId)
		{
			int[] stats = new int[(int)EUserStat.NumUserStats];

			for (int s = 0; s < m_Stats[commanderId].Length; s++)
			{
				stats[s] = m_Stats[commanderId][s];
			}

			m_Stats[commanderId] = stats;
		}

		/// <summary>
		/// An unknown commander reads -1, so any value of 0 or more creates its entry.
		/// </summary>
		public void SetIfHigher(string commanderId, EUserStat stat, int value)
		{
			if (value > GetStat(commanderId, stat))
			{
				SetStat(commanderId, stat, value);
			}
		}

		/// <summary>
		/// An outdated short array (saved before newer stats were added) has no value for them, so it
		/// is skipped here, as in GetKeyForHighest, GetLowest and GetTotal.
		/// </summary>
		public int GetHighest(EUserStat stat)
		{
			int highest = -1;
			int s = (int)stat;
			foreach (int[] arr in m_Stats.Values)
			{
				if (s < arr.Length && arr[s] > highest)
				{
					highest = arr[s];
				}
			}

			return highest;
		}

		/// <summary>
		/// Strict &gt; keeps the first commander in dictionary order on a tie; when no array holds
		/// the stat, val is -1 and the id stays empty.
		/// </summary>
		public string GetKeyForHighest(EUserStat stat, out int val)
		{
			string commanderId = string.Empty;

			int highest = -1;
			int whichStat = (int)stat;

			int[] arr;
			foreach (string key in m_Stats.Keys)
			{
				m_Stats.TryGetValue(key, out arr);

				if (arr != null && whichStat < arr.Length)
				{
					if (arr[whichStat] > highest)
					{
						highest = arr[whichStat];

						commanderId = key;
					}
				}
			}
			val = highest;

			return commanderId;
		}

		/// <summary>
		/// Treats a stored -1 or 0 (a commander's new array is zero-filled) as unset, so the first
		/// value is always accepted. This is used for "fastest"-style stats.
		/// </summary>
		public void SetIfLower(string commanderId, EUserStat stat, int value)
		{
			int oldValue = GetStat(commanderId, stat);
			if (value < oldValue || oldValue <= 0)
			{
				SetStat(commanderId, stat, value);
			}
		}

		public int GetLowest(EUserStat stat)
		{
			int s = (int)stat;
			int lowest = -1;

			foreach (int[] arr in m_Stats.Values)
			{
				// 0 is unset, as in SetIfLower.
				if (s < arr.Length && arr[s] > 0 && (arr[s] < lowest || lowest == -1))
				{
					lowest = arr[s];
				}
			}

			return lowest;
		}

		/// <summary>
		/// Sums across commanders, skipping short arrays and stored -1; stays -1 only when none has
		/// the stat. Zeros count here, unlike in GetLowest.
		/// </summary>
		public int GetTotal(EUserStat stat)
		{
			int total = -1;
			int s = (int)stat;
			foreach (int[] arr in m_Stats.Values)
			{
				int val = s < arr.Length ? arr[s] : -1;
				if (val != -1)
				{
					if (total == -1)
					{
						total = 0;
					}
					total += val;
				}
			}

			return total;
		}

		/// <summary>
		/// An unknown commander reads -1, counted as 0, so its first Increment stores 1 in a new
		/// zero-filled array.
		/// </summary>
		public void Increment(string commanderId, EUserStat stat)
		{
			int val = GetStat(commanderId, stat);
			if (val == -1)
			{
				val = 0;
			}
			SetStat(commanderId, stat, val + 1);
		}
	}
}
