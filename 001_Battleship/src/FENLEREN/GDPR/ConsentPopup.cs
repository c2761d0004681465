/*
 * Consent prompt that only keeps its ConsentArgs; the base Setup fills title and body, and the
 * buttons call callbacks the controller assigns after Show.
 */
using UnityEngine;
using Battleship;

namespace FENLEREN.GDPR
{
	public class ConsentPopup : Popup<ConsentPopup>
	{
	    private ConsentArgs m_ConsentArgs;

	    public static ConsentPopup Show(PoupupArgs args)
	    {
	        Open(args);
	        return Instance;
	    }

	    protected override void Setup()
	    {
	        base.Setup();

	        m_ConsentArgs = m_Args as ConsentArgs;
	    }

	    public static void Hide()
	    {
	        Close();
	    }

	}

}
