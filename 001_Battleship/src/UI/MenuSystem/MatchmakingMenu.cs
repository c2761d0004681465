/*
 * Holds the menu args passed in on open. Its matchmaking button forwards those same args to the
 * fleet deployment menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FENLEREN.Debugging;

namespace Battleship.UI.MenuSystem
{
    public class MatchmakingMenu : Menu<MatchmakingMenu>
    {
        private MenuArgs m_MenuArgs;

        // ================================================================================================================
        // PUBLIC ---------------------------------------------------------------------------------------------------------

        public static void Show(MenuArgs args = null)
        {
            MatchmakingMenu.Open(args, MenuAnimator.EAnimation.NoOverride);
        }

        // ----------------------------------------------------------------------------------------------------------------

        public static void Hide()
        {
            Close(MenuAnimator.EAnimation.NoOverride);
        }

        // ================================================================================================================
        // PROTECTED ------------------------------------------------------------------------------------------------------

        protected override void Setup()
        {
            // Gives null if the menu was opened without args or with args of another type; the
            // button then passes that null on.
            m_MenuArgs = m_BaseArgs as MenuArgs;
        }

        // ================================================================================================================
        // BUTTONS --------------------------------------------------------------------------------------------------------

        public void OnMatchmakingClicked()
        {
            // Forwards the args unchanged, so whatever earlier menus set on them reaches fleet
            // deployment.
            FleetDeploymentMenu.Show(m_MenuArgs);
        }
    }
}
