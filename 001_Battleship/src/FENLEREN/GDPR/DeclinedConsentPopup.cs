/*
 * Dialog for confirming a decline of consent; Show opens it with hideCurrent false, so the popup
 * already at the front of the controller's queue stays open beneath it.
 */
using UnityEngine;
using Battleship;

namespace FENLEREN.GDPR
{
	public class DeclinedConsentPopup : Popup<DeclinedConsentPopup>
	{	
	    private DeclinedConsentArgs m_ConsentArgs;

	    public static DeclinedConsentPopup Show(PoupupArgs args)
	    {
	        Open(args, false);
	        return Instance;
	    }

	    protected override void Setup()
	    {
	        base.Setup();

	        m_ConsentArgs = m_Args as DeclinedConsentArgs;
	    }

	    public static void Hide()
	    {
	        Close();
	    }
	}

}
