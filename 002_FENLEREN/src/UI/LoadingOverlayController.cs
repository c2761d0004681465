/*
 * A singleton that shows one of several loading overlays, chosen by style name, and hides the one
 * shown last.
 */
using UnityEngine;

namespace FENLEREN.UI
{
    public class LoadingOverlayController : Singleton<LoadingOverlayController> 
    {
        [SerializeField] private LoadingOverlay[] m_LoadingStyles = null;
        
        private LoadingOverlay m_Current;

        public void Show(string style = "Default")
        {
            // An unknown style shows nothing and leaves m_Current as it was, so Hide still hides
            // the earlier overlay; showing a second style does not hide the first.
            for (int i = 0; i < m_LoadingStyles.Length; i++)
            {
                if (m_LoadingStyles[i].GetStyleName() == style)
                {
                    m_Current = m_LoadingStyles[i];
                    m_Current.Show(true);
                    return;
                }
            }
        }

        public void Hide()
        {
            if (m_Current != null)
            {
                m_Current.Show(false);
            }
        }
    }
}
