/*
 * One-button popup that runs a callback from its args: Setup swaps the confirm listeners for
 * ButtonCallback, which closes the popup before invoking the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using Battleship;

namespace FENLEREN.GDPR
{
	public class GenericGDPRPopup : Popup<GenericGDPRPopup>
	{
	    private GenericGDPRPopupArgs m_GenericArgs;

	    public static GenericGDPRPopup Show(GenericGDPRPopupArgs args)
	    {
	        Open(args);
	        return Instance;
	    }

	    protected override void Setup()
	    {
	        base.Setup();
	        m_GenericArgs = m_Args as GenericGDPRPopupArgs;

	        // Removing the listeners also drops the base Awake's _OnConfirmClicked, so
	        // OnConfirmCallback is not used by this popup.
	        m_ConfirmButton.onClick.RemoveAllListeners();
	        m_ConfirmButton.onClick.AddListener(ButtonCallback);
	    }

	    private void ButtonCallback()
	    {
	        Hide();
	        if (m_GenericArgs != null && m_GenericArgs.callback != null)
	            m_GenericArgs.callback();
	    }

	    public static void Hide()
	    {
	        Close();
	    }
	}

}
