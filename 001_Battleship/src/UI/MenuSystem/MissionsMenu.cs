/*
 * Shows and hides the missions screen with the default animation; it needs no args or setup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FENLEREN.Debugging;

namespace Battleship.UI.MenuSystem
{
    public class MissionsMenu : Menu<MissionsMenu>
    {
        public static void Show()
        {
            // Always opens with null args.
            MissionsMenu.Open(null, MenuAnimator.EAnimation.NoOverride);
        }

        // ----------------------------------------------------------------------------------------------------------------

        protected override void Setup()
        {
            
        }

        // ----------------------------------------------------------------------------------------------------------------

        public static void Hide()
        {
            Close(MenuAnimator.EAnimation.NoOverride);
        } 
    }
}
