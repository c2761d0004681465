namespace Battleship.UI
{
	/// <summary>
	/// An entry of a NavbarScrollView.
	/// </summary>
	public interface IScrollItem
	{
		void SetSelected(bool state);
	}
}
