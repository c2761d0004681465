namespace Battleship.UI
{
	/// <summary>
	/// Flag-based visual state shared by list entries and selection buttons.
	/// </summary>
	public interface IControlState
	{
		void SetSelected(bool state);

		void SetFlag(int enumIndex);

		void UnsetFlag(int enumIndex);
	}
}
