/*
 * Scrollable terms popup that resets its scroll view to the top on every Setup; its logging uses
 * its own channel name, which hides the base constant.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship;
using FENLEREN.Debugging;

namespace FENLEREN.GDPR
{
	public class TermsAndConditionsPopup : Popup<TermsAndConditionsPopup>
	{
	    private new const string GDPRDEBUG_CHANNEL = "GDPR.TermsAndConditionsPopup";

	    [SerializeField]
	    private ScrollRect m_ScrollRect;

	    private TermsAndConditionsArgs m_TermsAndConditionsArgs;


	    public static TermsAndConditionsPopup Show(PoupupArgs args)
	    {
	        Open(args);
	        return Instance;
	    }

	    protected override void Setup()
	    {
	        base.Setup();
	        m_TermsAndConditionsArgs = m_Args as TermsAndConditionsArgs;
	        if (m_ScrollRect != null)
	        {
	            // On a ScrollRect's vertical range, 1 is the top and 0 the bottom.
	            m_ScrollRect.verticalNormalizedPosition = 1f;
	        }
	    }

	    public static void Hide()
	    {
	        Close();
	    }

	    /// <summary>
	    /// Enables confirm once the view is within the bottom tenth, e.g. 0.05 qualifies and 0.2
	    /// does not, and nothing here disables it again. The Vector2 parameter fits
	    /// ScrollRect.onValueChanged and is not read.
	    /// </summary>
	    private void _OnScrollRectUpdated(Vector2 dt)
	    {
	        M.Log(GDPRDEBUG_CHANNEL, m_ScrollRect.verticalNormalizedPosition.ToString());
	        if (m_ScrollRect.verticalNormalizedPosition <= 0.1f)
	        {
	            m_ConfirmButton.interactable = true;
	        }
	    }

	    private void Start()
	    {

	    }

	    private void Update()
	    {
	    }
	}

}
