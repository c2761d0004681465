namespace FENLEREN.Achievements
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Holds the game's achievements, one for each name of BattleshipAchievements.EAchievements,
	/// none achieved at start.
	/// </summary>
	public class AchievementSystem : Singleton<AchievementSystem>
	{
		private Dictionary<string, AchievementMetadata> m_Achievements = new Dictionary<string, AchievementMetadata>();

		private void Awake()
		{
			foreach (var achievement in (BattleshipAchievements.EAchievements[])Enum.GetValues(typeof(BattleshipAchievements.EAchievements)))
			{
				if (achievement != BattleshipAchievements.EAchievements.NUM_ACHIEVEMENTS)
				{
					m_Achievements.Add(achievement.ToString(), new AchievementMetadata());
				}
			}
		}

		/// <summary>
		/// Null for an id that names no achievement.
		/// </summary>
		public AchievementMetadata GetAchievementById(string id)
		{
			AchievementMetadata achievement;
			m_Achievements.TryGetValue(id, out achievement);
			return achievement;
		}
	}
}
