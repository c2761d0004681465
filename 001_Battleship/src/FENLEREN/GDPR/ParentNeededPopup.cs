/*
 * Quiz gate for underage users: Setup reads the allowed tries, wires every option button and
 * builds a question. A right answer calls OnSuccess; a wrong one either builds a new question or,
 * when tries are used up, clears all popups and shows a GenericGDPRPopup whose button calls
 * OnFailure. An answer counts as correct when the button's label text matches
 * m_CorrectOptionLabel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Battleship;

namespace FENLEREN.GDPR
{
	// Inside FENLEREN, a bare Utils would name the namespace FENLEREN.Utils.
	using Utils = Battleship.Utils;

	public class ParentNeededPopup : Popup<ParentNeededPopup>
	{
		public System.Action OnSuccess;
		public System.Action OnFailure;

	    [SerializeField]
	    private TextMeshProUGUI m_ChallengeLabel;
	    [SerializeField]
	    private TextMeshProUGUI m_CorrectOptionLabel;

	    [SerializeField]
	    private TextMeshProUGUI m_IncorrectOptionLabel;

	    [SerializeField]
	    private Transform m_OptionButtonsContainer;

	    private Button[] m_OptionButtons;

	    private ParentNeededArgs m_ParentalConsentArgs;
	    private GDPRController.QuestionsAndAnswer m_CurrentQuestion;

	    private int m_Tries;

	    public static ParentNeededPopup Show(PoupupArgs args)
	    {
	        Open(args);
	        return Instance;
	    }

	    protected override void Setup()
	    {
	        base.Setup();

	        m_ParentalConsentArgs = m_Args as ParentNeededArgs;
	        m_Tries = m_ParentalConsentArgs.tries;


	        m_OptionButtons = m_OptionButtonsContainer.GetComponentsInChildren<Button>();

	        foreach (var button in m_OptionButtons)
	        {
	            button.onClick.RemoveAllListeners();
	            // Each foreach iteration captures its own button, so each listener passes the
	            // button that was clicked.
	            button.onClick.AddListener(() => _OnOptionSelected(button));
	        }
	        _SetupQuestion();
	    }

	    /// <summary>
	    /// Each question uses one try. With tries 3, Setup leaves 2; wrong answers at 2 and at 1
	    /// bring new questions and leave 1 and then 0, so the third wrong answer fails.
	    /// </summary>
	    private void _SetupQuestion()
	    {
	        m_Tries--;
	        m_CurrentQuestion = new GDPRController.QuestionsAndAnswer(ref m_CorrectOptionLabel, ref m_IncorrectOptionLabel, ref m_ChallengeLabel);
	        // Moving a random option button to the first child slot changes the buttons' sibling
	        // order inside the container.
	        var index = UnityEngine.Random.Range(0, m_OptionButtons.Length);
	        m_OptionButtons[index].transform.SetAsFirstSibling();
	    }

	    public static void Hide()
	    {
	        Close();
	    }

	    private void _OnOptionSelected(Button op)
	    {
	        var t = op.GetComponentInChildren<TextMeshProUGUI>().text;
	        if (t == m_CorrectOptionLabel.text)
	        {
	            if (OnSuccess != null)
	                OnSuccess();
	        }
	        else
	        {
	            // Failure happens only when the count is exactly 0; a count that starts at the
	            // default -1 drops below zero after its first decrement and never fails.
	            if (m_Tries == 0)
	            {
	                GDPRPopupController.Instance.DismissAll();
	                GenericGDPRPopup.Show(new GenericGDPRPopupArgs()
	                {
	                    Title = Utils.GetTranslation("GDPR/Text/UnderAgeDescription3", false),
	                    Body = string.Format("{0}\n\n{1}", Utils.GetTranslation("GDPR/Text/UnderAgeDescription4", false),
	                        Utils.GetTranslation("GDPR/Text/UnderAgeDescription5", false)),
	                    callback = OnFailureCallback
	                });
	            }
	            else
	            {
	                _SetupQuestion();
	            }
	        }
	    }

	    private void OnFailureCallback()
	    {
	        if (OnFailure != null)
	            OnFailure();
	    }
	}

}
