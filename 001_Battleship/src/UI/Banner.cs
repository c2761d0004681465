/*
 * An abstract base for banner UI that exposes its text label and background image to other code
 * through read-only properties.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Battleship.UI
{
    public abstract class Banner : MonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI m_Label;

        [SerializeField]
        protected Image m_BannerImage;

        public Image BannerBackground { get { return m_BannerImage; } }

        public TextMeshProUGUI Label
        {
            get
            {
                return m_Label;
            }
        }
    }
}
