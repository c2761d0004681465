namespace FENLEREN.Achievements
{
	/// <summary>
	/// The state of one achievement.
	/// </summary>
	public class AchievementMetadata
	{
		public bool achieved;
	}
}
