namespace Battleship.UI
{
	/// <summary>
	/// Rows of the results table, in display order. ResultsMenu skips None for the labels and
	/// PlayerResults skips ShipsDestroyed for the values, so the two share a value and the rows pair.
	/// </summary>
	public enum EResultStats
	{
		None = 0,
		ShipsDestroyed = None,
		Shots,
		Hits,
		Misses,
		Accuracy,
		HitStreak,
		Score,
	}
}
