/*
 * A singleton that holds message box templates; ShowMessageBox finds a template by name, clones it
 * under this controller, fills in the text and title, and shows the copy.
 */
using UnityEngine;

namespace FENLEREN.UI
{
    public class MessageBoxController : Singleton<MessageBoxController>
    {
        [SerializeField] private MessageBox[] m_MessageBoxes = null;

        public MessageBox ShowMessageBox(string name, string text, string title = "")
        {
            for (int i = 0; i < m_MessageBoxes.Length; i++)
            {
                if (m_MessageBoxes[i].GetName() == name)
                {
                    // Each call makes a new copy, since closing a box destroys it, and the
                    // template itself stays untouched.
                    var cloned = Instantiate(m_MessageBoxes[i].gameObject, transform, false);
                    cloned.name = "MessageBox";
                    var mb = cloned.GetComponent<MessageBox>();
                    mb.SetText(text);
                    mb.SetTitle(title);
                    mb.Show(true);
                    return mb;
                }
            }

            // An unknown name returns null.
            return null;
        }

        public T ShowMessageBox<T>(string name, string text, string title = "") where T : MessageBox
        {
            // The cast throws InvalidCastException when the box is not a T, and a null result
            // stays null.
            return (T)this.ShowMessageBox(name, text, title);
        }
    }
}
