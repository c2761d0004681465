using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Battleship.UI.MenuSystem
{
    /// <summary>
    /// Menu shown as a pop-up with header and body text; the dismiss button invokes
    /// OnPopupDismissed before hiding.
    /// </summary>
    public class Popup<T> : Menu<T> where T : Menu<T>
    {        
        public delegate void DismissDelegate();
        public DismissDelegate OnPopupDismissed;

        protected PopupArgs m_PopupArgs;

        [SerializeField] protected Transform m_PopupTransform;
        [SerializeField] protected TextMeshProUGUI m_HeaderLabel;
        [SerializeField] protected TextMeshProUGUI m_BodyLabel;
        [SerializeField] protected Button m_DismissButton;
               
        public Transform PopupTransform { get { return m_PopupTransform; } }

        protected override void Awake()
        {
            base.Awake();

            if (m_DismissButton != null)
            {
                m_DismissButton.onClick.AddListener(() =>
               {
                   if (OnPopupDismissed != null)
                       OnPopupDismissed();
                   Hide();
               });
            }
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Drops subscribers so they are not kept alive after destruction.
            OnPopupDismissed = null;
        }

        //------------------------------------------------------

        /// <summary>
        /// Main use is when we want to dynamically set the content 
        /// of the popup based on parameters. e.g. MainMenu activity
        /// where popups at runtime
        /// </summary>
        /// <param name="args"></param>
        /// <param name="a"></param>
        /// <returns></returns>
        public static Popup<T> Show(Args args, MenuAnimator.EAnimation a = MenuAnimator.EAnimation.NoOverride)
        {
            Battleship.Audio.AudioSystem.Instance.PlayAudioFile(Battleship.Audio.EAudioFile.SoundCarouselTicker, true);
            Open(args, a, true);
            var popup = Instance as Popup<T>;
            // Instance is cast after Open; the cast gives null if the instance is not a Popup<T>.
            Utils.AnimatePopup(popup.gameObject, 0.35f);
            return popup;
        }

        /// <summary>
        /// Setup is called by open. We override it incase we want to modify
        /// or add things to the popups opening.
        /// </summary>
        protected override void Setup()
        {
            // Args must be PopupArgs, otherwise the label assignments below throw.
            m_PopupArgs = m_BaseArgs as PopupArgs;

            m_HeaderLabel.text = m_PopupArgs.header;
            m_BodyLabel.text = m_PopupArgs.body;                        
        }

        public static void Hide(MenuAnimator.EAnimation a = MenuAnimator.EAnimation.NoOverride)
        {
            Close(a);
        }
                                

        protected override void Reset()
        {
            base.Reset();
            // Editor Reset expects the children Popup, Header and Body under the content transform
            // by those exact names.
            m_PopupTransform = contentRectTransform.Find("Popup");
            m_HeaderLabel = m_PopupTransform.Find("Header").GetComponent<TextMeshProUGUI>();
            m_BodyLabel = m_PopupTransform.Find("Body").GetComponent<TextMeshProUGUI>();
        }

    }
}
