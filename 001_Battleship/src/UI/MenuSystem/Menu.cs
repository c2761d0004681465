/*
 * Generic base for screen menus: each concrete subclass T gets a static Instance that Awake sets
 * and OnDestroy clears, and static Open and Close route that instance through MenuManager. Open
 * creates the menu on first use or reactivates it, fits its CanvasScaler to the screen shape,
 * hands it to MenuManager, stores the args and calls Setup, keeping isReadyToShow false
 * throughout. The non-generic Menu holds the shared Inspector settings and the hooks that
 * subclasses implement.
 */
using UnityEngine;
using UnityEngine.UI;
using FENLEREN.Debugging;

namespace Battleship.UI.MenuSystem
{
	public abstract class Menu<T> : Menu where T : Menu<T>
	{
        public static T Instance
        {
            get;
            private set;
        }

        protected virtual void Awake()
        {
            Instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            Instance = null;
        }

        protected static void Open(Args args = null,
                                   MenuAnimator.EAnimation overrideAnimation = MenuAnimator.EAnimation.NoOverride,
                                   bool startDisabled = false)
		{
			// Instance is read right after CreateInstance, so creating the menu must run its Awake
			// and assign Instance.
			if (Instance == null)
			{
				// Create a new Menu using the Prefab
				MenuManager.Instance.CreateInstance<T>();

				// Make canvas scaler aspect ratio aware
				CanvasScaler cs = Instance.GetComponent<CanvasScaler>();

				// A screen wider than the reference matches height (1), otherwise width (0). With
				// a 1920x1080 reference (1.78), a 2340x1080 screen (2.17) matches height and a 4:3
				// screen (1.33) matches width.
				float screenRatio = (float)Screen.width / (float)Screen.height;
				float referenceRatio = cs.referenceResolution.x / cs.referenceResolution.y;

				if (screenRatio > referenceRatio)
				{
					cs.matchWidthOrHeight = 1.0f;
				}
				else
				{
					cs.matchWidthOrHeight = 0.0f;
				}

				cs.enabled = true;
			}
			else
			{
				Instance.gameObject.SetActive(true);
			}

			// With startDisabled, OpenMenu and Setup below still run, only with the object
			// inactive.
			if (startDisabled)
			{
                Instance.gameObject.SetActive(false);
			}

			// Stays false while OpenMenu and Setup run; args are stored before Setup so Setup can
			// read m_BaseArgs, which is null when none were passed.
			Instance.isReadyToShow = false;

			MenuManager.Instance.OpenMenu(Instance, overrideAnimation);
			Instance.m_BaseArgs = args;
			Instance.Setup();

			Instance.isReadyToShow = true;
		}

        protected static void Close(
            MenuAnimator.EAnimation overrideAnimation = MenuAnimator.EAnimation.NoOverride)
        {
			// Closing with no live instance only logs an error.
			if(Instance == null)
			{
                M.LogErrorF("UI.Menu", "Trying to close menu {0} but Instance is null", typeof(T));
                return;
            }
			MenuManager.Instance.CloseMenu(Instance, overrideAnimation);
        }

        protected static void SetReadyToShow(bool state)
        {
            if (Instance != null)
            {
                Instance.isReadyToShow = state;
            }
        }

		// If the user has pressed the back button while the current menu was active,
		// this function will be called.  To override this behaviour, simply override
		// the function and do nothing.
		public override void OnBackPressed()
		{
            M.LogF("UI.Menu", "OnBackPressed in {0}", typeof(T));
			Close();
		}
	}

	public abstract class Menu : MonoBehaviour
	{
		[Header("Animation Components")]
		public CanvasGroup canvasGroup;
		public RectTransform contentRectTransform;
		public GraphicRaycaster graphicRaycaster;

		[Tooltip("Transition animation to play when showing")]
		public MenuAnimator.EAnimation showAnimation = MenuAnimator.EAnimation.NoOverride;

		[Tooltip("Transition animation to play when hiding")]
		public MenuAnimator.EAnimation hideAnimation = MenuAnimator.EAnimation.NoOverride;

		[Header("Transition Settings")]
		[Tooltip("Enable/Disable user input while a screen transition is playing")]
		public bool clickShieldDuringTransition = true;

		[HideInInspector]
		public bool isReadyToShow;

		[Header("Menu Persistence")]
		[Tooltip("Destroy the Game Object when menu is closed (reduces memory usage)")]
		public bool DestroyWhenClosed = true;

		[Tooltip("Disable menus that are under this one in the stack")]
		public bool DisableMenusUnderneath = true;

		protected bool m_IsSetup;
		protected Args m_BaseArgs;

		protected abstract void Setup();
		public abstract void OnBackPressed();
		protected Menu() { }

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor; the menu needs a
		/// child named Content, or Find returns null and GetComponent throws.
		/// </summary>
		protected virtual void Reset()
		{
			canvasGroup = GetComponent<CanvasGroup>();
			contentRectTransform = transform.Find("Content").GetComponent<RectTransform>();
			graphicRaycaster = GetComponent<GraphicRaycaster>();
		}

		// Makes any changes neccesary to the menu when it is reopened	
		public virtual void Reopen()
		{

		}

        public virtual void Unload()
        {
        }

		public void ToggleInput(bool v)
        {
            canvasGroup.interactable = v;
        }
	}
}
