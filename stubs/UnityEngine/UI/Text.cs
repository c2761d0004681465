// Stands in for UnityEngine.UI.Text (the legacy label): keeps its text; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }
}
