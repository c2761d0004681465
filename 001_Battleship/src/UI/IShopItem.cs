namespace Battleship.UI
{
	/// <summary>
	/// Marks an entry of a shop list.
	/// </summary>
	public interface IShopItem
	{
	}
}
