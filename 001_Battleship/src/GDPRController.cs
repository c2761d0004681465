/*
 * Keeps the user's consent and under-16 flags, persists them in PlayerPrefs, and picks which named
 * credential entry the rest of the game reads. Awake restores both flags, so SetUserConsent runs
 * at startup, selects the credentials and raises UpdateUserConsentEvent. A nested class builds a
 * random subtraction question with one right and one wrong answer.
 */
using FENLEREN.Debugging;
using TMPro;
using UnityEngine;

public class GDPRController : FENLEREN.Singleton<GDPRController>
{
    /// <summary>
    /// Event For Users Consent 
    /// </summary>
    /// <param name="consent"></param>
    public delegate void UpdateUserConsentDelegate(bool consent);

    public event UpdateUserConsentDelegate UpdateUserConsentEvent;

    public bool userConsent { get; private set; }
    public bool needParentConsent { get; private set; }

    [System.Serializable]
    public struct SGSCredentials
    {
        public string name;
        public string secretDev;
        public string secretLive;
    }

    /// <summary>
    /// Set in inspector the values of the credentials
    /// </summary>
    [SerializeField]
    SGSCredentials[] m_Credentials;

    SGSCredentials m_CredentialInUse;

    public string credentialsName
    {
        get
        {
            return m_CredentialInUse.name;
        }
    }

    public string credentialsSecret
    {
        get
        {
            // Always the live secret of the selected entry.
            return m_CredentialInUse.secretLive;
        }
    }

    void Awake()
    {
        // Missing keys default to 0, so a first launch starts without consent and without the
        // under-16 flag.
        SetUserConsent(PlayerPrefs.GetInt("user_consent", 0) == 1);
        SetParentNeed(PlayerPrefs.GetInt("user_underage", 0) == 1);
    }

    public void SetParentNeed(bool userUnder16)
    {
        needParentConsent = userUnder16;
        var v = userUnder16 ? 1 : 0;
        PlayerPrefs.SetInt("user_underage", v);
    }

    public void SetUserConsent(bool v)
    {
        int intv = (v) ? 1 : 0;
        userConsent = v;

        PlayerPrefs.SetInt("user_consent", intv);

        /// Choose the credentials for sgs connection
        var credentials =  (userConsent) ? GetCredentials("device") : GetCredentials("gdpr");
        // Consent selects the entry named device and no consent the one named gdpr; a missing name
        // leaves the default struct selected.
        m_CredentialInUse = credentials;

        if (UpdateUserConsentEvent != null)
        {
            UpdateUserConsentEvent(userConsent);
        }
    }

    SGSCredentials GetCredentials(string name)
    {
        // Linear search that returns the first entry whose name matches exactly.
        for (int i = 0; i < m_Credentials.Length; ++i)
        {
            if(name == m_Credentials[i].name)
            {
                return m_Credentials[i];
            }
        }

        M.LogError("GDPR.GDPRController", "GDRP Credentials " + name + " do not exist.");
        // Default struct, so the name and both secrets are null.
        return new SGSCredentials();
    }

    #region QuestionsAndAnswers

    /// <summary>
    /// Random Class to select a random question for the user
    /// </summary>
    public class QuestionsAndAnswer
    {
        public int m_Answer;
        public int m_WrongAnswer;

        public QuestionsAndAnswer(ref TextMeshProUGUI rightAnswer, ref TextMeshProUGUI wrongAnswer, ref TextMeshProUGUI questionText)
        {
            // Integer Range excludes the upper bound, so each operand is 50 to 399 and the answer
            // lies between -349 and 349.
            int op1 = Random.Range(50, 400);
            int op2 = Random.Range(50, 400);

            m_Answer = op1 - op2;
            // The wrong answer sits 5 to 19 away on a random side, so it never equals the right
            // one; example: 120 - 300 gives -180, and a difference of 7 gives -173 or -187.
            int difference = Random.Range(5, 20);
            float randomSide = Random.Range(0f, 1f);
            m_WrongAnswer = (randomSide > 0.5f) ? m_Answer + difference : m_Answer - difference;

            questionText.text = op1.ToString() + " - " + op2.ToString() + " = ?";
            rightAnswer.text = m_Answer.ToString();
            wrongAnswer.text = m_WrongAnswer.ToString();

            M.Log("GDPR.GDPRController", "The correct Answer is " + m_Answer);
        }
    }

    #endregion QuestionsAndAnswers
}
