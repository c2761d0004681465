/*
 * Age-entry popup: a keypad feeds the typed value into Age, and the confirm button stays disabled
 * from Setup until a key other than "-1" is pressed; the controller reads Age in its confirm
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship;

namespace FENLEREN.GDPR
{
	public class AgeGatePopup : Popup<AgeGatePopup> 
	{
	    [SerializeField]
	    private Keypad m_Keypad;

	    private AgeGateArgs m_AgeGateArgs;
	    private string m_Age;

	    public string Age
	    {
	        get
	        {
	            return m_Age;
	        }
	    }

	    public static AgeGatePopup Show(PoupupArgs args)
	    {
	        Open(args);
	        return Instance;
	    }

	    protected override void Setup()
	    {
	        base.Setup();
	        m_AgeGateArgs = m_Args as AgeGateArgs;
	        m_ConfirmButton.interactable = false;
	    }

	    public static void Hide()
	    {
	        Close();
	    }

	    private void Start()
	    {
	        if (m_Keypad != null)
	        {
	            m_Keypad.OnKeyPressed = _OnKeyPressed;
	        }
	    }

	    private void _OnKeyPressed(string key)
	    {
	        // A "-1" key disables confirm and leaves m_Age unchanged; any other key re-enables
	        // confirm and copies the keypad's whole input into m_Age.
	        m_ConfirmButton.interactable = key != "-1";
	        if (key != "-1") m_Age = m_Keypad.InputValue;
	    }
		
	}
}
