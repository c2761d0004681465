/*
 * A dialog that collects its child MessageBoxButton components in Awake, subscribes to each one's
 * click, and reports the clicked button's name to OnButtonClicked listeners. A click on a button
 * marked as closing hides the box, and hiding destroys the GameObject, so each box is used only
 * once.
 */
using System;
using FENLEREN.Debugging;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEREN.UI
{
    public class MessageBox : MonoBehaviour
    {
        public event Action<MessageBox, string> OnButtonClicked;

        MessageBoxButton[] m_Buttons;
        [SerializeField] Text m_Text;
        [SerializeField] Text m_Title;
        [SerializeField] String m_MessageBoxName;

        void Awake()
        {
            // Only buttons present at Awake are wired, and inactive ones are skipped by
            // GetComponentsInChildren; any others neither raise events nor are found by name.
            m_Buttons = GetComponentsInChildren<MessageBoxButton>();

            for (int i = 0; i < m_Buttons.Length; i++)
            {
                m_Buttons[i].OnClick += OnClicked;
            }
        }

        public MessageBoxButton GetButtonByName(string buttonName)
        {
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                if (m_Buttons[i].GetButtonName() == buttonName)
                {
                    return m_Buttons[i];
                }
            }

            return null;
        }

        public String GetName()
        {
            return m_MessageBoxName;
        }

        public void SetText(string text)
        {
            m_Text.text = text;
        }

        public void SetTitle(string title)
        {
            m_Title.text = title;
        }

        void OnClicked(MessageBoxButton button)
        {
            M.LogF("MessageBox", "Button {0} was clicked", button.GetButtonName());

            if (OnButtonClicked != null)
            {
                OnButtonClicked(this, button.GetButtonName());
            }

            // Listeners run before the box closes, so they can still read it.
            if (button.ClosesMessageBox())
            {
                Show(false);
            }
        }

        public void Show(bool show)
        {
            gameObject.SetActive(show);

            // Hiding destroys the box rather than disabling it, so a hidden box cannot be shown
            // again; the controller clones a new one each time.
            if (!show)
            {
                Destroy(gameObject);
            }
        }
    }
}
