/*
 * Privacy policy popup that, besides the base title and body, copies the args' WarningText into an
 * optional warning label; its buttons are answered by the controller's accept and decline steps.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Battleship;

namespace FENLEREN.GDPR
{
	public class PrivacyPolicyPopup : Popup<PrivacyPolicyPopup>
	{
	    [SerializeField]
	    private TextMeshProUGUI m_WarningLabel;
	    private PrivacyPolicyArgs m_PrivacyPolicyArgs;

	    public static PrivacyPolicyPopup Show(PoupupArgs args)
	    {
	        Open(args);
	        return Instance;
	    }

	    protected override void Setup()
	    {
	        base.Setup();

	        m_PrivacyPolicyArgs = m_Args as PrivacyPolicyArgs;
	        if (m_WarningLabel != null)
	        {
	            m_WarningLabel.text = m_PrivacyPolicyArgs.WarningText;
	        }

	    }


	    public static void Hide()
	    {
	        Close();
	    }
	}

}
