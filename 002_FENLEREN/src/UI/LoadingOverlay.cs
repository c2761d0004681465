/*
 * One loading overlay style: a named object that is shown or hidden by switching its GameObject on
 * or off, and that starts its indicator animation in Start.
 */
using UnityEngine;

namespace FENLEREN.UI
{
    public class LoadingOverlay : MonoBehaviour
    {
        [SerializeField] private string m_StyleName;
        [SerializeField] private Animation m_AnimatedIndicator;
        
        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        void Start()
        {
            // Start runs the first time the object is active, so the animation begins on the first
            // show.
            m_AnimatedIndicator.Play();
        }

        public string GetStyleName()
        {
            return m_StyleName;
        }
    }
}
