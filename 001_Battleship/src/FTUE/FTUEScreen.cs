/*
 * Drives the popup for one lesson. Init sets the texts and clones the focus object into the
 * popup's hierarchy. Start wires the dismiss button and the clone's button. OnDismiss removes the
 * clone, tells the controller the lesson was dismissed and destroys the popup itself.
 */
using FENLEREN.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.FTUE
{
    public class FTUEScreen : MonoBehaviour
    {
        public RectTransform Screen
        {
            get
            {
                return m_Screen;
            }
        }

        public virtual void Init( EFTUEIds lesson, string title, string text, Transform focusObject )
        {
            m_Id = lesson;
            m_FocusObject = focusObject;

            if ( m_Title != null )
            {
                m_Title.text = title;
            }

            m_Text.text = text;

            if ( m_FocusObject != null )
            {
                // The clone is reparented next to the screen panel, so it belongs to the popup
                // while the original stays where it was.
                m_FocusClone = Instantiate( focusObject, focusObject.parent );
                m_FocusClone.transform.SetParent( m_Screen.parent );
            }
        }

        void Start()
        {
            m_Button.onClick.AddListener( OnDismiss );
            // Init is called right after Instantiate in the same frame, so Start runs after it and
            // the clone already exists here.
            if ( m_FocusClone != null && m_FocusClone.GetComponent<Button>() != null )
            {
                m_FocusClone.GetComponent<Button>().onClick.AddListener( 
                    ( ) => { 
                        // Pressing the clone runs the original button's handlers and then
                        // dismisses, so the copy acts as if the real object had been pressed.
                        m_FocusObject.GetComponent<Button>().onClick.Invoke();
                        OnDismiss(); 
                    } 
                    );
            }
        }

        public void OnDismiss()
        {
            if ( m_FocusClone != null )
            {
                Destroy( m_FocusClone.gameObject );
            }

            FTUEController.Instance.Dismissed( m_Id );
            Destroy( gameObject );

        }

        [SerializeField]
        private Button                          m_Button;
        [SerializeField]
        private TextMeshProUGUI                 m_Title;
        [SerializeField]
        private TextMeshProUGUI                 m_Text;
        [SerializeField]
        private RectTransform                   m_Screen;

        private EFTUEIds                        m_Id;
        private Transform                       m_FocusObject;
        private Transform                       m_FocusClone;
    }
}
