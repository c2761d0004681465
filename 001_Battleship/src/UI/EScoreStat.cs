namespace Battleship.UI
{
	/// <summary>
	/// The parts a player's end-of-match score is summed from, walked as 0..3.
	/// </summary>
	public enum EScoreStat
	{
		Bonus = 0,
		Turns,
		Accuracy,
		ShipsDestroyed,
	}
}
