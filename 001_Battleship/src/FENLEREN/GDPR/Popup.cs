/*
 * Base for the GDPR popups. Popup wires the confirm and cancel buttons to settable callbacks and
 * fills title and body from PoupupArgs; Popup<T> keeps one live instance per popup type in a
 * static Instance, creates it through GDPRPopupController when missing, and registers it in the
 * controller's queue on Open. Open assigns the args before calling Setup, since Setup reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using Battleship;
using FENLEREN.Debugging;
namespace FENLEREN.GDPR
{
	public class PoupupArgs
	{
	    public string Title;
	    public string Body;
	}

	/// <summary>
	/// T must be the derived class itself, so each popup type gets its own static Instance, set
	/// when its object wakes and cleared when it is destroyed.
	/// </summary>
	public abstract class Popup<T> : Popup where T : Popup<T>
	{
		protected static T Instance { get; private set; }

		protected override void Awake()
		{
		    base.Awake();
			Instance = (T)this;
		}

		protected void OnDestroy()
		{
			Instance = null;
		}

		/// <summary>
		/// A missing instance is created first; the controller then queues it, possibly closing the
		/// popup at the queue's front, and Setup runs only after m_Args is assigned.
		/// </summary>
		public static void Open(PoupupArgs args, bool hideCurrent = true)
		{
		    if (Instance == null)
		    {
		        GDPRPopupController.Instance.CreateInstance<T>();
		    }

            if (Instance == null)
            {
                M.LogError(GDPRDEBUG_CHANNEL, "INSTANCE NULL!!!!");
            }

            GDPRPopupController.Instance.OpenPopup(Instance, hideCurrent);

		    Instance.m_Args = args;

            Instance.Setup();
		}

        /// <summary>
        /// Closing succeeds only when this popup is at the front of the controller's queue;
        /// otherwise the controller leaves it open.
        /// </summary>
        public static void Close()
        {
            if (Instance != null)
            {
                GDPRPopupController.Instance.ClosePopup(Instance);
            }
            else
            {
                M.LogError(GDPRDEBUG_CHANNEL, "Popup instance is null, failed to close!");
            }
        }

	    protected override void Setup()
	    {
	        base.Setup();
	    }


	}

	public abstract class Popup : MonoBehaviour
	{
	    protected const string GDPRDEBUG_CHANNEL = "GDPR.Popup";

	    public System.Action OnConfirmCallback;
	    public System.Action OnCancelCallback;

	    [SerializeField]
	    protected TextMeshProUGUI m_TitleLabel;
	    [SerializeField]
	    protected TextMeshProUGUI m_BodyLabel;
	    [SerializeField]
	    protected Button m_ConfirmButton;
	    [SerializeField]
	    protected Button m_CancelButton;
	    [SerializeField]
	    protected Transform m_PopupTransform;

	    protected PoupupArgs m_Args;

	    /// <summary>
	    /// Does nothing without args; a null or empty Title or Body hides its label instead of
	    /// showing old text.
	    /// </summary>
	    protected virtual void Setup()
	    {
	        if (m_Args != null)
	        {
	            if (m_TitleLabel != null)
	            {
	                if (!string.IsNullOrEmpty(m_Args.Title) && m_TitleLabel != null)
	                {
	                    m_TitleLabel.text = m_Args.Title;
	                    m_TitleLabel.gameObject.SetActive(true);
	                }
	                else
	                {
	                    m_TitleLabel.gameObject.SetActive(false);
	                }
	            }
	            if (m_BodyLabel != null)
	            {
	                if (!string.IsNullOrEmpty(m_Args.Body))
	                {
	                    m_BodyLabel.text = m_Args.Body;
	                    m_BodyLabel.gameObject.SetActive(true);
	                }
	                else
	                {
	                    m_BodyLabel.gameObject.SetActive(false);
	                }
	            }
	        }
	    }

	    /// <summary>
	    /// Listeners are added once per object here; a subclass overriding Awake must call
	    /// base.Awake, as Popup&lt;T&gt; does, or its buttons stay unwired.
	    /// </summary>
	    protected virtual void Awake()
	    {
	        if (m_ConfirmButton != null)
	        {
	            m_ConfirmButton.onClick.AddListener(_OnConfirmClicked);
	        }

	        if (m_CancelButton != null)
	        {
	            m_CancelButton.onClick.AddListener(_OnCancelClicked);
	        }
	    }

	    /// <summary>
	    /// Both handlers only forward to the public callbacks, which callers assign after Show
	    /// returns; with none assigned a click has no effect.
	    /// </summary>
	    protected void _OnConfirmClicked()
	    {
	        M.Log(GDPRDEBUG_CHANNEL, "Popup confirm");
	        if (OnConfirmCallback != null)
	            OnConfirmCallback();
	    }

	    protected void _OnCancelClicked()
	    {
	        M.Log(GDPRDEBUG_CHANNEL, "Popup cancel");
	        if (OnCancelCallback != null)
	            OnCancelCallback();
	    }
	}
}
