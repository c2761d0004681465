/*
 * Shows matchmaking progress through a four-state machine that starts in Waiting. Awake renders
 * that state and wires the dismiss button to OnCancel; StartMatchmaking switches to Running with a
 * spinner. Success, Timeout and Failure set a translated message through _ChangeState and _Setup,
 * then hide the popup at once with no animation.
 */
using Battleship.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class MatchmakingPopup : Popup<MatchmakingPopup>
	{
		public event System.Action OnCancel;

		public int              ActivityTimeout              = 10;

		[SerializeField] private Transform m_LoadingContainer 	= null;
		[SerializeField] private LoadingIcon m_LoadingIconPrefab 	= null;
		private LoadingIcon      m_LoadingIconInstance = null;
		[SerializeField] private Button m_RetryButton 			= null;
		
		private string			m_StateString			= null;

		public enum ActivityState
		{
			Waiting,
			Running,
			FinishedSuccess,
			FinishedError,
		}

		private ActivityState m_ActivityState			= ActivityState.Waiting;
		
		

		protected override void Awake()
		{
			base.Awake();
			// Rendering in Awake shows the Waiting fallback text, because m_StateString is still
			// null, and plays the ticker sound.
			_Setup();
			m_DismissButton.onClick.AddListener(() => { _Cancel(); });
		}

		public void StartMatchmaking()
		{
			// Running with the translated searching text and a spinner under m_LoadingContainer.
			_ChangeState(ActivityState.Running, Utils.GetTranslation("PopUp/Text/Finding"));
		}

		private void _Cancel()
		{
			if (OnCancel != null)
			{
				OnCancel();
			}
		}

		

		public void Timeout()
		{
			// Timeout and Failure show the same translated text, so callers cannot tell them apart
			// from the message.
			_ChangeState(ActivityState.FinishedError, Utils.GetTranslation("PopUp/Text/PlayerNotFound"));
			Hide(MenuAnimator.EAnimation.None);
		}

		public void Success()
		{
			_ChangeState(ActivityState.FinishedSuccess, Utils.GetTranslation("PopUp/Text/Found"));
			Hide(MenuAnimator.EAnimation.None);
		}

		public void Failure()
		{
			_ChangeState(ActivityState.FinishedError, Utils.GetTranslation("PopUp/Text/PlayerNotFound"));
			Hide(MenuAnimator.EAnimation.None);
		}

		private void _ChangeState(ActivityState newState, string stateString = null)
		{
			m_ActivityState		= newState;
			m_StateString		= stateString;
			_Setup();
		}

		private void _Reset()
		{
			if(m_LoadingIconInstance != null)
			{
				Destroy(m_LoadingIconInstance.gameObject);
			}
			// The retry button is hidden on every rebuild and shown again only in FinishedError.
			m_RetryButton.gameObject.SetActive(false);
		}


		private void _Setup()
		{
			_Reset();

			AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundCarouselTicker);

			switch(m_ActivityState)
			{
				case ActivityState.Waiting:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Starting activity!";
				}break;
				case ActivityState.Running:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Activity running...";
					// _Reset destroys this instance on the next state change.
					m_LoadingIconInstance	= Instantiate(m_LoadingIconPrefab, m_LoadingContainer);
				}break;
				case ActivityState.FinishedSuccess:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Finished successfully!";
				}break;
				case ActivityState.FinishedError:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Finished unsuccessfully :(";
					m_RetryButton.gameObject.SetActive(true);

				}break;
				default:
					break;
			}

		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			StopAllCoroutines();
		}

	}
}
