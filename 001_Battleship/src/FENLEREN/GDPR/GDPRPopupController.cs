/*
 * Runs the consent flow as a chain of popups: StartProcedure or StartReviewProcedure shows the
 * first popup, each popup's confirm or cancel callback calls the next step, and the chain ends in
 * SetDone, which stores the result and fires the caller's callbacks. Popups are instantiated from
 * the public prefab fields, found by type through reflection, and tracked in m_PopupQueue; opening
 * a popup normally destroys the one at the queue's front. UserUnderage and UserConsent start from
 * PlayerPrefs in Awake and are changed by the steps before SetDone persists them. The args classes
 * at the end carry each popup's texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battleship;
using System.Linq;
using FENLEREN.Debugging;

namespace FENLEREN.GDPR
{
	// Inside FENLEREN, a bare Utils would name the namespace FENLEREN.Utils.
	using Utils = Battleship.Utils;

	/// <summary>
	/// One instance survives scene loads; Instance is set in Awake and cleared in OnDestroy, so it
	/// is null before this object wakes.
	/// </summary>
	public class GDPRPopupController : MonoBehaviour
	{
	    public static GDPRPopupController Instance
	    {
	        get
	        {
	            return s_Instance;
	        }
	    }

	    public bool IsShowingPopup
	    {
	        get
	        {
	            // True while any popup is queued; DismissAll empties the queue.
	            return m_PopupQueue.Count > 0;   
	        }
	    }

	    public bool Done
	    {
	        get
	        {
	            return m_Done;
	        }
	    }

	    public bool UserUnderage
	    {
	        get;
	        private set;
	    }

	    public bool UserConsent
	    {
	        get;
	        private set;
	    }

	    public bool ParentConsent
	    {
	        get;
	        private set;
	    }
	    
		private void Awake()
	    {
	        DontDestroyOnLoad(gameObject);
	        s_Instance = this;

	        // Missing keys default to 0, so a first launch starts without consent and not
	        // underage; ParentConsent is never loaded or saved and always starts false.
	        int consent = PlayerPrefs.GetInt("user_consent", 0);
	        int underage = PlayerPrefs.GetInt("user_underage", 0);

	        UserConsent = consent == 1;
	        ParentConsent = false;
	        UserUnderage = underage == 1;
	    }

	    private void OnDestroy()
	    {
	        s_Instance = null;
	    }

	    /// <summary>
	    /// With hideCurrent, the popup at the queue's front is closed and destroyed before p is
	    /// added; with false, p waits behind it. The queue is first-in first-out, so the front is
	    /// the earliest popup still queued.
	    /// </summary>
	    public void OpenPopup(Popup p, bool hideCurrent = true)
	    {
	        if (hideCurrent)
	        {
	            if (m_PopupQueue.Count > 0)
	            {
	                var current = m_PopupQueue.Peek();
	                if (current != null) 
	                {
	                    ClosePopup(current);
	                }
	            }
	        }

	        m_PopupQueue.Enqueue(p);
	    }
	    

	    /// <summary>
	    /// Only the popup at the queue's front can be closed; an empty queue or a different popup
	    /// returns early without removing anything, and the object is destroyed only after a
	    /// successful dequeue.
	    /// </summary>
	    public void ClosePopup(Popup p)
	    {
	        if (m_PopupQueue.Count == 0)
	        {
	            M.LogWarning(GDPRDEBUG_CHANNEL, "Queue empty!");
	            return;
	        }
	        var current = m_PopupQueue.Peek();
	        if (current != p)
	        {
	            M.LogWarning(GDPRDEBUG_CHANNEL, "Popup not on top!");
	            return;
	        }
	        var popup = m_PopupQueue.Dequeue();
	        Destroy(popup.gameObject);
	    }

		/// <summary>
		/// The new object is parented to this controller, so it also survives scene loads; its own
		/// Awake is what registers it as Popup&lt;T&gt;.Instance.
		/// </summary>
		public void CreateInstance<T>() where T : Popup
	    {
	        var p = GetPrefab<T>();
	        Instantiate(p, this.transform);
	    }

	    /// <summary>
	    /// Scans only the public instance fields declared on this class and returns the first whose
	    /// value is a T; unassigned fields give null and are skipped, and if none matches a
	    /// MissingReferenceException is thrown. A new popup type needs a public field here holding
	    /// its prefab.
	    /// </summary>
	    private T GetPrefab<T>() where T : Popup
	    {
	        var fields = this.GetType().GetFields(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
	        for(var index = 0; index < fields.Length; index++)
	        {
	            var f = fields[index];
	            var popup = f.GetValue(this) as T;
	            if (popup != null)
	                return popup;
	        }
	        throw new MissingReferenceException("Prefab not found for type " + typeof(T));
	    }

		/// <summary>
		/// With save, the flags go to PlayerPrefs, or to GDPRController instead when m_IsReview is
		/// set. At most one callback fires, chosen by UserConsent, and both are then cleared so a
		/// later SetDone fires neither unless new ones are stored.
		/// </summary>
		public void SetDone(bool done, bool save)
	    {
	        if (save)
	        {
	            if (!m_IsReview)
	            {
	                PlayerPrefs.SetInt("user_underage", UserUnderage ? 1 : 0);
	                PlayerPrefs.SetInt("user_consent", (UserConsent) ? 1 : 0);
	            }
	            else
	            {
	                Singleton<GDPRController>.Instance.SetUserConsent(UserConsent);
	                Singleton<GDPRController>.Instance.SetParentNeed(UserUnderage);
	            }
	        }
	        
	        if (UserConsent && m_OnConsentGrantedCallback != null)
	        {
	            m_OnConsentGrantedCallback();
	        }

	        if (!UserConsent && m_OnConsentDeclinedCallback != null)
	        {
	            m_OnConsentDeclinedCallback();
	        }

	        m_OnConsentDeclinedCallback = m_OnConsentGrantedCallback = null;
	        m_Done = done;
		}

	    /// <summary>
	    /// Destroyed Unity objects compare equal to null, so entries already destroyed elsewhere
	    /// are dequeued and skipped instead of throwing.
	    /// </summary>
	    public void DismissAll()
	    {
	        if (m_PopupQueue == null)
	            return;

	        while(m_PopupQueue.Count>0)
	        {
	            var p = m_PopupQueue.Dequeue();
	            if (p == null)
	                continue;

	            var g = p.gameObject;
	            if (g != null)
	                Destroy(g);
	        }
	    }

	    /// <summary>
	    /// Starts at the age gate. The typed age is parsed with Convert.ToInt32 on confirm: "15" is
	    /// below LEGAL_AGE 16, marks the user underage and goes straight to the parent quiz, while
	    /// "16" goes on to the terms step.
	    /// </summary>
	    public void StartProcedure(bool isReview)
	    {
	        m_IsReview = isReview;

	        var args = new AgeGateArgs();
	        args.Title = Utils.GetTranslation("GDPR/Button/EnterAge", false);
	        var a = AgeGatePopup.Show(args);
	        a.OnConfirmCallback = delegate
	        {
	            if(System.Convert.ToInt32(a.Age) >= LEGAL_AGE)
	            {
	                UserUnderage = false;
	                OnAgeGateAllowed();
	            }
	            else
	            {
	                UserUnderage = true;
	                OnParentalConsentConfirmed();
	            }
	        };
	    }

	    /// <summary>
	    /// Stores the callbacks SetDone will fire. With showActionNeeded, an underage user goes to
	    /// the parental consent popup and others see a consent prompt first; without it,
	    /// GDPRController's needParentConsent picks the parental popup or the terms step directly.
	    /// </summary>
	    public void StartReviewProcedure(bool showActionNeeded, System.Action onConsentGranted = null, System.Action onConsentDeclined = null)
	    {
	        m_IsReview = true;
	        m_OnConsentGrantedCallback = onConsentGranted;
	        m_OnConsentDeclinedCallback = onConsentDeclined;
	        if (showActionNeeded)
	        {
	            if (UserUnderage)
	            {
	                OnAgeGateDenied();
	            }
	            else
	            {
	                var args = new ConsentArgs();
	                args.Title = Utils.GetTranslation("GDPR/Text/ConsentRequired", false);
	                args.Body = Utils.GetTranslation("GDPR/Text/ConsentRequired2", false);
	                var popup = ConsentPopup.Show(args);
	                popup.OnConfirmCallback = delegate
	                {
	                    if (Singleton<GDPRController>.Instance.needParentConsent)
	                    {
	                        OnAgeGateDenied();
	                    }
	                    else
	                    {
	                        OnAgeGateAllowed();
	                    }
	                };
	                // Cancelling drops both callbacks, so the caller gets neither, and destroys
	                // the prompt without calling SetDone.
	                popup.OnCancelCallback = delegate
	                {
	                    m_OnConsentGrantedCallback = null;
	                    m_OnConsentDeclinedCallback = null;
	                    Destroy(popup.gameObject);
	                };
	            }
	        } 
	        else
	        {
	            if (Singleton<GDPRController>.Instance.needParentConsent)
	            {
	                OnAgeGateDenied();
	            }
	            else
	            {
	                OnAgeGateAllowed();
	            }
	        }
	    }

	    /// <summary>
	    /// The body joins ten keys: "GDPR/Text/TCDescription" for i 0, then the same key with 1 to
	    /// 9 appended. Each entry ends in a newline and odd i add another, so entries pair up (0
	    /// and 1, blank line, 2 and 3, and so on), with one final newline.
	    /// </summary>
	    public void OnAgeGateAllowed()
	    {
	        var args = new TermsAndConditionsArgs();
	        args.Title = Utils.GetTranslation("GDPR/Text/TCHeader", false);
	        var sb = new System.Text.StringBuilder();

	        for(int i =0; i<10; i++)
	        {
	            sb.Append(Utils.GetTranslation("GDPR/Text/TCDescription" + (i> 0 ? i.ToString() : string.Empty), false));
	            sb.Append("\n");
	            if (i % 2 != 0)
	                sb.Append("\n");
	        }
	        sb.Append("\n");
	        args.Body = sb.ToString();

	        var t = TermsAndConditionsPopup.Show(args);
	        t.OnConfirmCallback = OnTermsAndConditionsContinue;
	    }

	    /// <summary>
	    /// Confirm moves on to the parent quiz; cancel destroys this popup without ending the flow.
	    /// </summary>
	    public void OnAgeGateDenied()
	    {
	        var args = new ParentalConsentArgs();
	        args.Title = Utils.GetTranslation("GDPR/Text/ParentalConsent", false);
	        args.Body = Utils.GetTranslation("GDPR/Text/ParentalConsent2", false);

	        var p = ParentalConsentPopup.Show(args);
	        p.OnConfirmCallback = OnParentalConsentConfirmed;
	        p.OnCancelCallback = delegate
	        {
	            Destroy(p.gameObject);
	        };
	    }

	    /// <summary>
	    /// Three tries allow up to three questions in ParentNeededPopup; its OnSuccess leads to the
	    /// terms step and its OnFailure ends the flow without consent.
	    /// </summary>
	    public void OnParentalConsentConfirmed()
	    {
	        var p = ParentNeededPopup.Show(new ParentNeededArgs()
	        {
	            Title = Utils.GetTranslation("GDPR/Text/UnderAgeHeader", false),
	            Body = string.Format("{0}\n\n\n{1}", Utils.GetTranslation("GDPR/Text/UnderAgeDescription", false), Utils.GetTranslation("GDPR/Text/UnderAgeDescription2", false)),
	            tries = 3
	        });

	        p.OnSuccess = OnParentalConsentSuccess;
	        p.OnFailure = OnParentalConsentFailure;
	    }

	    public void OnParentalConsentSuccess()
	    {
	        OnAgeGateAllowed();
	    }

	    /// <summary>
	    /// Failing the quiz clears UserConsent, saves the result and ends the flow.
	    /// </summary>
	    public void OnParentalConsentFailure()
	    {
	        // ParentConsent is cleared as well, and all popups are dismissed before SetDone so
	        // nothing is left queued when completion is reported.
	        ParentConsent = false;
	        UserConsent = false;

	        DismissAll();
	        GDPRPopupController.Instance.SetDone(true, true);
	    }


	    /// <summary>
	    /// The body is the keys "GDPR/Text/PrivacyPolicy1" and "GDPR/Text/PrivacyPolicy2", each
	    /// followed by a newline; accept grants consent, decline asks for confirmation.
	    /// </summary>
	    public void OnTermsAndConditionsContinue()
	    {
	        var args = new PrivacyPolicyArgs();
	        args.Title = Utils.GetTranslation("GDPR/Text/PrivacyPolicyHeader", false);
	        
	        var sb = new System.Text.StringBuilder();

	        for(int i = 1; i < 3; i++)
	        {
	            sb.Append(Utils.GetTranslation("GDPR/Text/PrivacyPolicy" + i.ToString(), false));
	            sb.Append("\n");
	        }

	        args.Body = sb.ToString();

	        var p = PrivacyPolicyPopup.Show(args);
	        p.OnConfirmCallback = OnPrivacyPolicyAccept;
	        p.OnCancelCallback = OnPrivacyPolicyDecline;
	    }

	    /// <summary>
	    /// The only step of the flow that sets UserConsent to true; all popups are removed before
	    /// the result is saved and reported.
	    /// </summary>
	    public void OnPrivacyPolicyAccept()
	    {
	        UserConsent = true;

	        DismissAll();
	        SetDone(true, true);
	    }

	    /// <summary>
	    /// The dialog opens with hideCurrent false, so the privacy policy popup stays at the
	    /// queue's front; confirming records the user's decline, while cancel destroys only the
	    /// dialog and leaves the policy popup.
	    /// </summary>
	    public void OnPrivacyPolicyDecline()
	    {
	        var args = new DeclinedConsentArgs();
	        args.Title = Utils.GetTranslation("GDPR/Button/AreyouSure", false);
	        args.Body = Utils.GetTranslation("GDPR/Text/Consent2", false);
	        
	        var dc = DeclinedConsentPopup.Show(args);
	        dc.OnConfirmCallback = delegate
	        {
	            OnDeclineConsentConfirm(false);
	        };
	        dc.OnCancelCallback = delegate
	        {
	            Destroy(dc.gameObject);
	        };
	    }

	    /// <summary>
	    /// parent selects which flag is cleared, ParentConsent when true and UserConsent otherwise;
	    /// either way all popups go and SetDone(true, true) runs.
	    /// </summary>
	    public void OnDeclineConsentConfirm(bool parent)
	    {
	        if (parent)
	        {
	            ParentConsent = false;
	        }
	        else
	        {
	            UserConsent = false;
	        }

	        DismissAll();
	        SetDone(true, true);
	    }
	        
	    /// <summary>
	    /// Goes through Close, which removes the dialog only when it is at the queue's front.
	    /// </summary>
	    public void OnDeclineConsentCancel()
	    {
	        DeclinedConsentPopup.Hide();
	    }

	    private const string GDPRDEBUG_CHANNEL = "GDPR.GDPRController";

		private static GDPRPopupController s_Instance;

	    private System.Action m_OnConsentGrantedCallback;
	    private System.Action m_OnConsentDeclinedCallback;
	    private bool m_Done;

	    /// <summary>
	    /// Prefab slots searched by GetPrefab; each needs a prefab of its own popup type for that
	    /// type's Show to work, and any other public instance field added here is scanned too.
	    /// </summary>
	    public AgeGatePopup AgeGatePopupPrefab;
	    public ParentalConsentPopup ParentalConsentPopup;
	    public ConsentPopup ConsentPopupPrefab;
	    public DeclinedConsentPopup DeclinedConsentPopupPrefab;
	    public ParentNeededPopup ParentNeededPopupPrefab;
	    public PrivacyPolicyPopup PrivacyPolicyPopupPrefab;
	    public TermsAndConditionsPopup TermsAndConditionsPopupPrefab;
	    public GenericGDPRPopup GenericGDPRPopupPrefab;

	    private Queue<Popup> m_PopupQueue = new Queue<Popup>();
	    private bool m_IsReview;

	    /// <summary>
	    /// An age at or above this passes the age gate in StartProcedure.
	    /// </summary>
	    private readonly int LEGAL_AGE = 16;
	}

	#region Popup Args

	public class AgeGateArgs : PoupupArgs
	{

	}

	public class ConsentArgs : PoupupArgs
	{

	}

	public class DeclinedConsentArgs : PoupupArgs
	{

	}

	public class GenericGDPRPopupArgs : PoupupArgs
	{
	    /// <summary>
	    /// Runs after GenericGDPRPopup hides itself on confirm.
	    /// </summary>
	    public System.Action callback;
	}

	public class ParentalConsentArgs : PoupupArgs
	{

	}

	public class ParentNeededArgs : PoupupArgs
	{
	    public int tries = -1;
	}

	public class PrivacyPolicyArgs : PoupupArgs
	{

	    /// <summary>
	    /// Copied into PrivacyPolicyPopup's warning label when that label is set.
	    /// </summary>
	    public string WarningText;

	}

	public class TermsAndConditionsArgs : PoupupArgs
	{

	}

	#endregion

}
