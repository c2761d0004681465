/*
 * Title screen where picking classic or commander mode records the choice in the menu args and
 * opens the main menu with them.
 */
using I2.Loc;

namespace Battleship.UI.MenuSystem
{
	public class TitleMenu : Menu<TitleMenu>
	{
		private MenuArgs m_MenuArgs;

		public static void Show(MenuArgs args = null)
		{
			Open(args);
		}

		protected override void Setup()
		{
			// Without MenuArgs, a fresh default set is used.
			m_MenuArgs = m_BaseArgs as MenuArgs ?? new MenuArgs();
		}

		public static void Hide()
		{
			Close();
		}

		public void OnClassicModeSelected()
		{
			m_MenuArgs.SelectedGameMode = Data.EGameMode.Classic;
			MainMenu.Show(m_MenuArgs);
		}

		public void OnCommanderModeSelected()
		{
			m_MenuArgs.SelectedGameMode = Data.EGameMode.Commanders;
			MainMenu.Show(m_MenuArgs);
		}
	}
}
