namespace Battleship.FTUE
{
	/// <summary>
	/// Tutorial lessons; the value is the lesson's bit in FTUEController's seen mask, so each
	/// stays below 31.
	/// </summary>
	public enum EFTUEIds
	{
		VictoryCondition = 0,
		SingleShot,
		ChainShot,
		EndTurn,
		Abilities,
		Energy,
		UniqueAbility,
		EnergyBonus,
		CommandersMode,
	}
}
