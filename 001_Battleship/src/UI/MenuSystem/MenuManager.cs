/*
 * Keeps the stack of open menus and popups and drives their transitions through a MenuAnimator.
 * OpenMenu pushes a menu, queuing a fade-out of the current top, then the menu's show animation,
 * and raises its canvas sorting order. CloseTopMenu pops a menu and queues the reverse,
 * deactivating or destroying the closed menu when its hide ends. A menu flagged
 * DisableMenusUnderneath deactivates the menus below it on open, down to the next such menu, and
 * they come back on close. Update handles the Escape and R keys and then ticks the animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Battleship.UI.MenuSystem
{
    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy; if several managers exist, the last one to wake
        /// is the one stored.
        /// </summary>
        public static MenuManager Instance { get; set; }

        #region Prefabs

        /// <summary>
        /// When set, Awake activates DebugGameObject instead of showing the main menu.
        /// </summary>
        public bool DebugGame;
        public GameObject DebugGameObject;

        [Header("Menu Prefabs")]
        public TitleMenu TitleMenuPrefab;
        public MainMenu MainMenuPrefab;
        public GameModesMenu GameModesPrefab;
        public ArenaSelectionMenu ArenaSelectionPrefab;
        public InviteFriendMenu InviteFriendPrefab;
        public HeadToHeadMenu FleetSelectionPrefab;
        public PauseMenu PauseMenuPrefab;
        public ProfileMenu ProfilePrefab;
        public ShopMenu ShopPrefab;
        public CommanderSelectionMenu CommanderSelectionPrefab;
        public SettingsMenu SettingsPrefab;
        public FleetDeploymentMenu FleetDeploymentPrefab;
        public GameplayMenu GameplayPrefab;
        public ResultsMenu ResultsPrefab;
        public RewardsMenu RewardsPrefab;

        [Header("Popup Prefabs")]
        public Prompt PromptPrefab;
        public MatchmakingPopup MatchmakingPopupPrefab;
        public JoinFriendGamePopup JoinFriendGamePrefab;
        public DisconnectPopup DisconnectPrefab;
        public InfoPopup InfoPopupPrefab;
        public EnjoyingAppPopup EnjoyingAppPopup;
        public RateAppPopup RateAppPopup;
        public FeedbackPopup FeedbackPopup;

        public FriendsListPopup FriendListPrefab;
        public ActivityPopup ActivityPopupPrefab;

        [Header("Feedback System")] public AnimationsOverlay AnimationsOverlayPrefab;
        public StartTurnBanner StartTurnBannerPrefab;
        public EndGameBanner EndGameBannerPrefab;
        public ShotBanner ShotFeedbackBannerPrefab;
        public ShipSunkBanner ShipSunkBannerPrefab;
        /// <summary>
        /// Created in Awake from AnimationsOverlayPrefab; it is null before that.
        /// </summary>
        AnimationsOverlay m_AnimationsOverlay;
        #endregion
        public AnimationsOverlay AnimationsOverlay
        {
            get { return m_AnimationsOverlay; }
        }
        /// <summary>
        /// The top of the stack is the menu currently in front. Enumerating a Stack goes from top
        /// to bottom, which the DisableMenusUnderneath walks below rely on.
        /// </summary>
        Stack<Menu> menuStack = new Stack<Menu>();


        /// <summary>
        /// Holds the last value passed to ToggleTimeWarning, even when no GameplayMenu was open to
        /// receive it.
        /// </summary>
        public bool timeWarning { get; private set; }

        /// <summary>
        /// Instance is assigned first, so it is already set when MainMenu.Show runs.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            if (DebugGame)
            {
                DebugGameObject.SetActive(true);
            }
            else
            {
                // Default behaviour on load of application.
                MainMenu.Show();
            }

            
            _InitAnimationsOverlay();
        }

        private void OnDestroy()
        {

            Instance = null;
           
        }

        /// <summary>
        /// Instantiates the prefab for T as a child of this object. It neither pushes the menu onto
        /// the stack nor returns the new instance.
        /// </summary>
        public void CreateInstance<T>() where T : Menu
        {
            var prefab = GetPrefab<T>();
            Instantiate(prefab, transform);
        }

        /// <summary>
        /// Passed as the curve to every transition; only SlideAndFadeTransition reads it.
        /// </summary>
        [Header("Animator Settings")]
        [SerializeField]
        AnimationCurve m_TranslationEasing;
        /// <summary>
        /// Seconds per transition, shared by every open and close.
        /// </summary>
        [SerializeField]
        float m_TransitionDuration;
        MenuAnimator m_MenuAnimator = new MenuAnimator();

        /// <summary>
        /// Scratch list for ResetToMenu. Menus are collected here first because closing them while
        /// enumerating the stack would invalidate the enumerator.
        /// </summary>
        List<Menu> m_MenusToClose = new List<Menu>();

        /// <summary>
        /// NoOverride means target.showAnimation is used. With an empty stack the target is only
        /// enabled and pushed, with no transition and no sorting change. Opening the menu already
        /// on top is refused, but a menu deeper in the stack is pushed again.
        /// </summary>
        public void OpenMenu(Menu target, MenuAnimator.EAnimation overrideShowAnimation)
        {                
            if (menuStack.Count > 0)
            {
                var topMenu = menuStack.Peek();
                if (target == topMenu)
                {
                    FENLEREN.Debugging.M.LogWarning("UI.MenuManager", "Trying to open a screen which is already showing?");
                    return;
                }

                MenuAnimator.EAnimation animationToUse = overrideShowAnimation != MenuAnimator.EAnimation.NoOverride ? overrideShowAnimation : target.showAnimation;

                if (animationToUse != MenuAnimator.EAnimation.None)
                {
                    // Perform the transition on the menu to the target
                    // We always fade out between two menu's if we're animating
                    m_MenuAnimator.NewTransition(
                        new MenuAnimator.TransitionParams(topMenu, target, MenuAnimator.ETransition.Hide, MenuAnimator.EAnimation.Fade, m_TransitionDuration, m_TranslationEasing), null, null);

                    // Both transitions use autoPlay, so their Init has already set the target's
                    // starting alpha or position, and the fade-out plays fully before this show.
                    // The lambda runs when the show ends, after the Push below, so the target is
                    // on the stack by then and must be skipped. The walk stops after the first
                    // menu that itself disables menus underneath.
                    m_MenuAnimator.NewTransition(new MenuAnimator.TransitionParams(topMenu, target, MenuAnimator.ETransition.Show, animationToUse, m_TransitionDuration, m_TranslationEasing), null, () =>
                    {
                        if (target.DisableMenusUnderneath)
                        {
                            foreach (var menu in menuStack)
                            {
                                if (menu == target) continue;

                                menu.gameObject.SetActive(false);
                                menu.Unload();
                                if (menu.DisableMenusUnderneath)
                                    break;
                            }
                        }
                    });
                }
                else
                {
                    // Without animation the target appears at once at full alpha, except a
                    // GameplayMenu, which starts invisible; TempShow and TempHide change that
                    // alpha later.
                    target.canvasGroup.alpha = target.GetType() == typeof(GameplayMenu) ? 0f : 1f;


                    // Here the target is not yet pushed, so the walk starts at the old top with no
                    // skip.
                    if (target.DisableMenusUnderneath)
                    {
                        foreach (var menu in menuStack)
                        {
                            menu.gameObject.SetActive(false);
                            menu.Unload();
                            if (menu.DisableMenusUnderneath)
                                break;
                        }
                    }
                }

                var topCanvas = target.GetComponent<Canvas>();
                var nextCanvas = topMenu.GetComponent<Canvas>();

                // Example: a top menu at sorting order 5 puts the target at 6, drawing it above.
                // Both menus need a Canvas component.
                topCanvas.sortingOrder = nextCanvas.sortingOrder + 1;

                
            }


            // Input is enabled and the push happens for every accepted open, before any queued
            // transition has played.
            target.ToggleInput(true);
            menuStack.Push(target);

            _UnloadUnusedAssets();
        }

        void _UnloadUnusedAssets()
        {
           
        }

        /// <summary>
        /// Reloads only when the exact type on top is MainMenu. Peek throws
        /// InvalidOperationException on an empty stack.
        /// </summary>
        public void ReloadMainMenu()
        {
            var mainMenu = menuStack.Peek();
            if (mainMenu.GetType() == typeof(MainMenu))
            {
                var m = (MainMenu)mainMenu;       
                m.Reload();
            }
        }



        void _InitAnimationsOverlay()
        {

            GameObject anim = Instantiate(AnimationsOverlayPrefab.gameObject, transform);
            m_AnimationsOverlay = anim.GetComponent<AnimationsOverlay>();
        }


        /// <summary>
        /// Scans the public instance fields declared on MenuManager itself and returns the first
        /// whose value is a T, including a subclass of T; unassigned and non-Menu fields give null
        /// and are skipped. Reflection does not promise a field order, so if two fields hold a T,
        /// which one is returned is not defined. Throws MissingReferenceException when nothing
        /// matches.
        /// </summary>
        T GetPrefab<T>() where T : Menu
        {
            var fields = this.GetType().GetFields(
                BindingFlags.Instance |
                BindingFlags.Public |
                BindingFlags.DeclaredOnly
                );

            foreach (var field in fields)
            {
                var prefab = field.GetValue(this) as T;

                if (prefab != null)
                {
                    return prefab;
                }
            }

            throw new MissingReferenceException("Prefab not found for type " + typeof(T));

        }

        /// <summary>
        /// Only the menu on top can be closed; with an empty stack, or another menu on top, this
        /// returns with nothing changed.
        /// </summary>
        public void CloseMenu(Menu menu, MenuAnimator.EAnimation overrideHideAnimation)
        {
            if (menuStack.Count == 0)
            {
                FENLEREN.Debugging.M.LogErrorF("UI.MenuManager", menu, "{0} cannot be closed because menu stack is empty", menu.GetType());
                return;
            }

            if (menuStack.Peek() != menu)
            {
                FENLEREN.Debugging.M.LogErrorF("UI.MenuManager", menu, "{0} cannot be closed because it is not on top of stack", menu.GetType());
                return;
            }

            CloseTopMenu(overrideHideAnimation);

        }

        /// <summary>
        /// Pop throws InvalidOperationException on an empty stack; CloseMenu checks for that first.
        /// NoOverride means the popped menu's hideAnimation is used.
        /// </summary>
        public void CloseTopMenu(MenuAnimator.EAnimation overrideHideAnimation)
        {
            
            var origin = menuStack.Pop();

            MenuAnimator.EAnimation animationToUse = overrideHideAnimation != MenuAnimator.EAnimation.NoOverride ? overrideHideAnimation : origin.hideAnimation;

            if (animationToUse != MenuAnimator.EAnimation.None)
            {
                // Close with animations                     
                if (menuStack.Count > 0)
                {
                    var destination = menuStack.Peek();
                    // autoPlay is on, so the start callback runs right here inside NewTransition.
                    // The menus below are reopened and reactivated immediately, top-down until one
                    // that disables menus underneath, while the origin still sits above them.
                    m_MenuAnimator.NewTransition(new MenuAnimator.TransitionParams(origin, destination, MenuAnimator.ETransition.Hide, animationToUse, m_TransitionDuration, m_TranslationEasing), () =>
                        {
                            // When we start the hide transition we want to re-enable the menus underneath
                            foreach (var menu in menuStack)
                            {
                                menu.Reopen();
                                menu.gameObject.SetActive(true);
                                if (menu.DisableMenusUnderneath)
                                    break;
                            }
                        }, () =>
                        {
                            // When the hide ends we want to hide the origin menu
                            if (origin.DestroyWhenClosed == true)
                                Destroy(origin.gameObject);
                            else
                            {
                                origin.gameObject.SetActive(false);
                                // added to make sure that the skyscraper wasn't showing in other menus
                                // additionally should save performance since we keep all the menus instansiated
                                origin.Unload();
                            }

                        });

                    // The destination fades in after the origin's hide finishes; this transition's
                    // Init has just set its alpha to 0.
                    m_MenuAnimator.NewTransition(new MenuAnimator.TransitionParams(origin, destination, MenuAnimator.ETransition.Show, MenuAnimator.EAnimation.Fade, m_TransitionDuration, m_TranslationEasing), null, null);

                }
                else
                {
                    // With nothing left beneath, no transition is queued and the menu is removed
                    // at once.
                    if (origin.DestroyWhenClosed == true)
                        Destroy(origin.gameObject);
                    else
                    {
                        origin.gameObject.SetActive(false);
                        // added to make sure that the skyscraper wasn't showing in other menus
                        // additionally should save performance since we keep all the menus instansiated
                        origin.Unload();
                    }
                }
            }
            else
            {
                if (origin.DestroyWhenClosed == true)
                    Destroy(origin.gameObject);
                else
                {
                    origin.gameObject.SetActive(false);
                    // added to make sure that the skyscraper wasn't showing in other menus
                    // additionally should save performance since we keep all the menus instansiated
                    origin.Unload();
                }

                // Without animation the menus below come back immediately at full alpha, and,
                // unlike the animated path, Reopen is not called.
                foreach (var menu in menuStack)
                {
                    menu.gameObject.SetActive(true);
                    menu.canvasGroup.alpha = 1f;

                    if (menu.DisableMenusUnderneath)
                        break;
                }
            }


            
            _UnloadUnusedAssets();
        }

        /// <summary>
        /// Closes every menu above the topmost one of exact type T, without animation; if no menu
        /// of type T is open, every menu is closed. Nothing happens while transitions are queued or
        /// playing, or with one menu or fewer. forceDestroy marks each visited menu for
        /// destruction, including the T menu itself. Example: with the stack [Popup, Gameplay,
        /// Main] from top to bottom and T as MainMenu, the popup is closed, then the gameplay menu.
        /// </summary>
        public void ResetToMenu<T>(bool forceDestroy = false) where T : Menu
        {
            if (menuStack.Count <= 1 || (m_MenuAnimator != null && m_MenuAnimator.IsPlaying))
                return;

            m_MenusToClose.Clear();

            foreach (var menu in menuStack)
            {
                // Shuffle all the menus to the destroy array
                if (forceDestroy)
                    menu.DestroyWhenClosed = true;

                if (menu.GetType() != typeof(T))
                {
                    m_MenusToClose.Add(menu);
                }
                else
                {
                    break;
                }
            }

            // Closing in top-down order keeps each menu on top when its turn comes, so CloseMenu
            // accepts it.
            for (int i = 0; i < m_MenusToClose.Count; i++)
            {
                CloseMenu(m_MenusToClose[i], MenuAnimator.EAnimation.None);
            }

            _UnloadUnusedAssets();
        }

        /// <summary>
        /// The feedback flag is reset before menus are closed, and MainMenu.Show runs even when
        /// ResetToMenu returned early.
        /// </summary>
        public void ResetToMainMenu()
        {
            FeedbackController.Instance.ForceResetFlag();
            ResetToMenu<MainMenu>();

            MainMenu.Show();
        }

        /// <summary>
        /// Same pattern as ResetToMainMenu, with HeadToHeadMenu as the menu to keep.
        /// </summary>
        public void ResetForRematch()
        {
            ResetToMenu<HeadToHeadMenu>();
            HeadToHeadMenu.Show();
        }

        /// <summary>
        /// Matches the exact type only, searching top-down; returns the topmost instance, or null.
        /// </summary>
        public T GetMenu<T>() where T: Menu<T>
        {
            foreach (var menu in menuStack)
            {
                if (menu.GetType() == typeof(T))
                    return menu as T;
            }

            return null;
        }

        /// <summary>
        /// Returns the top menu, ignoring any popups if ignorePopups is true.
        /// </summary>
        /// <param name="ignorePopups"></param>
        /// <returns></returns>
        public Menu GetTopMenu(bool ignorePopups)
        {
            // A menu counts as a popup only when its direct base type is Popup<T>, so a class
            // deriving from a Popup subclass is not treated as one. GetGenericTypeDefinition
            // throws InvalidOperationException for a menu whose base type is not generic.
            foreach (var menu in menuStack)
            {
                var baseClass = menu.GetType().BaseType.GetGenericTypeDefinition();
                bool isPopup = baseClass.IsAssignableFrom(typeof(Popup<>));
                if (!ignorePopups || !isPopup)
                    return menu;
            }

            return null;
        }

        /// <summary>
        /// Escape is ignored while the animator is busy or the stack is empty. An active tutorial
        /// lesson takes the press first and is dismissed instead of going back. The animator is
        /// ticked last, after any menu changes the keys caused.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (menuStack.Count > 0 && !m_MenuAnimator.IsPlaying)
                {
                    if (FTUE.FTUEController.Instance.GetCurrentLesson() == null)
                    {
                        var currentMenu = menuStack.Peek();
                        if (currentMenu.GetType() == typeof(MainMenu))
                        {
                            var m = (MainMenu)currentMenu;
                            m.ShowExitPopup();
                        }
                        else
                            menuStack.Peek().OnBackPressed();

                        
                    }
                    else
                        FTUE.FTUEController.Instance.DismissCurrent();




                }
            }

            // R resets to the main menu on any frame, with no animator or tutorial check.
            if (Input.GetKeyDown(KeyCode.R))
            {
                ResetToMainMenu();
            }

            if (m_MenuAnimator != null)
                m_MenuAnimator.Update(Time.deltaTime);
        }

        /// <summary>
        /// Temporarily sets the gameplay menu going behind the matchmaking popup back to being visible. 
        /// !!REMEMBER TO SET BACK TO ZERO!!
        /// </summary>
        public void TempShow()
        {
            // Needs a GameplayMenu on the stack, since GetMenu returns null otherwise.
            var gpMenu = GetMenu<GameplayMenu>();
            gpMenu.canvasGroup.alpha = 1f;
        }

        /// <summary>
        /// Hides the gameplay menu after TempShow.
        /// </summary>
        public void TempHide()
        {
            var gpMenu = GetMenu<GameplayMenu>();
            gpMenu.canvasGroup.alpha = 0f;
        }

        /// <summary>
        /// Goes through Instance rather than this object, and forwards the flag only when a
        /// GameplayMenu is on the stack.
        /// </summary>
        internal void ToggleTimeWarning(bool v)
        {
            timeWarning = v;
            GameplayMenu menu = Instance.GetMenu<GameplayMenu>();
            if (menu != null)
                menu.ToggleTimeWarning(v);
        }
    }
}
