/*
 * Represents one tutorial lesson in the scene. While enabled it is registered with the controller,
 * and it can trigger itself on enable. Show instantiates a popup prefab and fills it with
 * translated title and description text keyed by the lesson id. It then moves the popup to an
 * optional locator and animates it in. The popup's button is locked for one second and then given
 * a short scale bounce. Dismiss forwards to the popup's screen component, which reports back to
 * the controller and destroys the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.FTUE
{
	public class FTUELesson : MonoBehaviour
	{
        public EFTUEIds Id
        {
            get
            {
                return m_FTUEId;
            }
            set
            {
                m_FTUEId = value;
            }
        }

        /// <summary>
        /// Registers on each OnEnable and unregisters on OnDisable, so a lesson whose menu was
        /// hidden and shown again can still be triggered.
        /// </summary>
        private void OnEnable()
        {
            // Registration has to come before the trigger, because TriggerLesson only searches
            // lessons already in the available list.
            FTUEController.Instance.SetAvailable( this );

            if ( m_TriggerWhenGameObjectActivated )
            {
                FENLEREN.Singleton<FTUEController>.Instance.TriggerLesson( m_FTUEId );
            }
        }

        private void OnDisable()
        {
            // Guards against no controller instance being returned while this object is being
            // disabled, for example during teardown.
            if ( FTUEController.Instance != null )
            {
                FTUEController.Instance.SetUnavailable( this );
            }
        }

        private void OnDestroy()
        {

        }

        public void Dismiss()
        {
            if ( m_Popup != null )
            {
                m_Popup.GetComponent<FTUEScreen>().OnDismiss();
            }
        }

        public void Show()
		{
            // While a popup from this lesson is alive, a second Show does nothing. Once the popup
            // is destroyed, Unity's overloaded null check lets a later Show build a new one.
            if ( m_Popup != null )
            {
                return;
            }

            m_Popup = Instantiate( m_Prefab, m_PopupParent );
            Audio.AudioSystem.Instance.PlayAudioFile( Audio.EAudioFile.SoundCarouselTicker, true );
            // The title key is "FTUE/" plus the id name, and the description key adds
            // "/Description". For ChainShot these are "FTUE/ChainShot" and
            // "FTUE/ChainShot/Description".
            string title = Utils.GetTranslation( "FTUE/" + m_FTUEId.ToString(), false );
            string text = Utils.GetTranslation( "FTUE/" + m_FTUEId.ToString() + "/Description", false );

            m_Popup.GetComponent<FTUEScreen>().Init( m_FTUEId, title, text, m_FocusObject );

            if ( m_Locator != null )
            {
                // Converts the locator's world position into the space of the screen panel's
                // parent, so assigning localPosition puts the panel on the locator.
                Vector2 locatorPos = m_Locator.position;
                RectTransform rt = m_Popup.GetComponent<FTUEScreen>().Screen;
                Vector2 pos = rt.parent.InverseTransformPoint( locatorPos );
                rt.transform.localPosition = pos;
            }

            Utils.AnimatePopup( m_Popup, 0.35f );

            StartCoroutine( _EnableButtonCoroutine() );
        }

        private IEnumerator _EnableButtonCoroutine()
        {
            // If the popup has no Button, the coroutine ends at once and nothing is locked.
            Button button = m_Popup.GetComponentInChildren<Button>();
            if ( button != null )
            {
                button.interactable = false;
                // The one-second lock keeps a tap made as the popup appears from dismissing it
                // straight away.
                yield return new WaitForSeconds( 1f );
                button.interactable = true;
                // The scale goes to 1.2, then 0.9, then back to 1, each step over 0.1 seconds,
                // chained through completion callbacks.
                LeanTween.scale( button.gameObject, Vector3.one * 1.2f, 0.1f ).setOnComplete( () => _BounceBackPopupButton( button ) );                
            }
        }

        private void _BounceBackPopupButton( Button button )
        {
            LeanTween.scale( button.gameObject, Vector3.one * 0.9f, 0.1f ).setOnComplete(
                ( ) => {
                    LeanTween.scale( button.gameObject, Vector3.one, 0.1f );
                }
                );
        }
     
		[SerializeField]
		private EFTUEIds                        m_FTUEId;
        [SerializeField]
        private GameObject                      m_Prefab;
        [SerializeField]
        private bool                            m_TriggerWhenGameObjectActivated = false;
        [SerializeField]
        private Transform                       m_PopupParent;
        [SerializeField]
        private Transform                       m_Locator;
        [SerializeField]
        private Transform                       m_FocusObject;

        private GameObject                      m_Popup;
	}
}
