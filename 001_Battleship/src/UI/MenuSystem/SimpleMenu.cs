/*
 * Base for menus opened without arguments. Static Show and Hide forward to Open and Close from
 * Menu<T>, and NoOverride keeps each menu's own animation.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Battleship.Audio;

namespace Battleship.UI.MenuSystem
{
    public abstract class SimpleMenu<T> : Menu<T> where T : SimpleMenu<T>
    {
        protected SimpleMenu()
        {
        }

        public static void Show(MenuAnimator.EAnimation a = MenuAnimator.EAnimation.NoOverride)
        {
            Open(null, a, false);
        }

        public static void Hide(MenuAnimator.EAnimation a = MenuAnimator.EAnimation.NoOverride)
        {
            Close(a);
        }
    }

}
