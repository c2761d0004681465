/*
 * Parental consent prompt that only keeps its ParentalConsentArgs; the base class fills title and
 * body and passes button clicks to callbacks the controller sets.
 */
using UnityEngine;
using Battleship;

namespace FENLEREN.GDPR
{
	public class ParentalConsentPopup : Popup<ParentalConsentPopup>
	{	
	    private ParentalConsentArgs m_ParentalConsentArgs;

	    public static ParentalConsentPopup Show(PoupupArgs args)
	    {
	        Open(args);
	        return Instance;
	    }

	    protected override void Setup()
	    {
	        base.Setup();

	        m_ParentalConsentArgs = m_Args as ParentalConsentArgs;
	    }

	    public static void Hide()
	    {
	        Close();
	    }

	    private void Start()
	    {
	    }

	    private void Update()
	    {
	    }
	}

}
