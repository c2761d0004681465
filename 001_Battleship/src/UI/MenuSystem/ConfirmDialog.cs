/*
 * Declares a popup type that adds no members to Popup<ConfirmDialog>.
 */
namespace Battleship.UI.MenuSystem
{
	public class ConfirmDialog : Popup<ConfirmDialog>
	{
	}
}
