/*
 * Drives a popup through a small state machine for a long-running activity. The caller shows it
 * with ActivityArgs, calls StartActivity, then reports Success, Failure or Timeout. Every state
 * change goes through _ChangeState, which stores the state and its message, stops the timeout
 * coroutine once the state is no longer Running, and rebuilds the UI in _Setup. A coroutine
 * counting down in one-second steps moves an activity that is still running to the error state.
 * The single action button raises OnCancel while waiting or running, hides the popup after an
 * error, and does nothing after success.
 */
using System;
using System.Collections;
using Battleship.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class ActivityPopup : Popup<ActivityPopup>
	{
		public event Action OnCancel;

		[SerializeField] private Transform		m_LoadingContainer		= null;
		[SerializeField] private LoadingIcon	m_LoadingIconPrefab		= null;
		/// <summary>
		/// Spinner created when the state becomes Running; _Reset destroys it on the next rebuild.
		/// </summary>
		private LoadingIcon		m_LoadingIconInstance	= null;
		[SerializeField] private Button			m_ActionButton			= null;

		private TMPro.TextMeshProUGUI m_ActionButtonLabel = null;
		/// <summary>
		/// Message for the current state; when it is null, _Setup shows a built-in fallback text
		/// instead.
		/// </summary>
		private string			m_StateString			= null;

		private ActivityArgs	m_ActivityArgs			= null;
		private ActivityState	m_ActivityState			= ActivityState.Waiting;
		private Coroutine		m_TimeoutRoutine		= null;

		public enum ActivityState
		{
			Waiting,
			Running,
			FinishedSuccess,
			FinishedError,
		}

		public class ActivityArgs : PopupArgs
		{
			public string RunningMsg;
			public string WaitingMsg;
			public string SuccessMsg;
			public string FailureMsg;
			public string TimeoutMsg;

			/// <summary>
			/// Length of the timeout in seconds, counted down by TimeoutRoutine in whole-second
			/// steps.
			/// </summary>
			public float Timeout;

			public ActivityArgs(string h, string b, string runMsg, string waitMsg, string succMsg, string failMsg, string timeoutMsg = "", float timeout = 10f)
				: base(h, b)
			{
				RunningMsg = runMsg;
				WaitingMsg = waitMsg;
				SuccessMsg = succMsg;
				FailureMsg = failMsg;
				Timeout = timeout;
				TimeoutMsg = timeoutMsg;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// The label is fetched once here and rewritten by _Setup for every state, so the
			// button needs a TextMeshProUGUI child.
			m_ActionButtonLabel	= m_ActionButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			m_ActionButton.onClick.AddListener(OnActionButtonPressed);
		}

		protected override void Setup()
		{
			base.Setup();

			// StartActivity, Success, Failure and Timeout all read m_ActivityArgs, so the popup
			// must be shown with ActivityArgs; the as-cast yields null for any other args type.
			m_ActivityArgs = m_BaseArgs as ActivityArgs;

		}

		private void _Cancel()
		{
			if(OnCancel != null)
			{
				OnCancel.Invoke();
			}
		}

		public void StartActivity()
		{
			_ChangeState(ActivityState.Running,m_ActivityArgs.RunningMsg);

			// The state is set to Running first, so the routine's final check sees Running unless
			// a result arrives before the time is up.
			m_TimeoutRoutine = StartCoroutine(TimeoutRoutine());
		}

		private IEnumerator TimeoutRoutine()
		{
			// Example: Timeout 10 gives ten one-second waits; Timeout 2.5 loops at t = 2.5, 1.5
			// and 0.5, so about three seconds pass.
			float t = m_ActivityArgs.Timeout;
			while(t > 0f)
			{
				t--;
				yield return new WaitForSeconds(1f);
			}
			// If Success, Failure or Timeout already ran, the state is no longer Running and this
			// routine leaves the result alone.
			if(this.gameObject != null
			   && m_ActivityState == ActivityState.Running)
			{
				_ChangeState(ActivityState.FinishedError, m_ActivityArgs.TimeoutMsg);
			}
		}

		public void Timeout()
		{
			_ChangeState(ActivityState.FinishedError, m_ActivityArgs.TimeoutMsg);
		}

		public void Success()
		{
			_ChangeState(ActivityState.FinishedSuccess, m_ActivityArgs.SuccessMsg);
		}

		public void Failure()
		{
			_ChangeState(ActivityState.FinishedError, m_ActivityArgs.FailureMsg);
		}

		private void _ChangeState(ActivityState newState, string stateString = null)
		{
			m_ActivityState		= newState;
			m_StateString		= stateString;
			// Moving to Running again leaves an existing timer going; any other state ends it.
			if(m_ActivityState != ActivityState.Running && m_TimeoutRoutine != null)
			{
				StopCoroutine(m_TimeoutRoutine);
				m_TimeoutRoutine = null;
			}
			_Setup();
		}

		private void _Reset()
		{
			if(m_LoadingIconInstance != null)
			{
				Destroy(m_LoadingIconInstance.gameObject);
			}
		}


		private void _Setup()
		{
			_Reset();

			// The ticker sound plays on every state change, not only the first.
			AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundCarouselTicker);

			switch(m_ActivityState)
			{
				case ActivityState.Waiting:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Starting activity!";
					m_ActionButtonLabel.text= Utils.GetTranslation("General/Button/Cancel");
					m_ActionButton.interactable = false;
				}break;
				case ActivityState.Running:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Activity running...";
					m_LoadingIconInstance	= Instantiate(m_LoadingIconPrefab, m_LoadingContainer);
					m_ActionButtonLabel.text= Utils.GetTranslation("General/Button/Cancel");
					m_ActionButton.interactable = true;
				}break;
				case ActivityState.FinishedSuccess:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Finished successfully!";
					m_ActionButtonLabel.text= Utils.GetTranslation("General/Button/Cancel");
					m_ActionButton.interactable = false;
				}break;
				case ActivityState.FinishedError:
				{
					m_BodyLabel.text			= m_StateString != null ? m_StateString : "Finished unsuccessfully :(";
					// Only the error state reactivates the button object, since it now acts as the
					// close button.
					m_ActionButton.gameObject.SetActive(true);
					m_ActionButtonLabel.text	= Utils.GetTranslation("PopUp/Button/Ok");
					m_ActionButton.interactable = true;

				}break;
				default:
					break;
			}

		}

		public void OnActionButtonPressed()
		{
			switch(m_ActivityState)
			{
				case ActivityState.Waiting:
				case ActivityState.Running:
				{
					_Cancel();
				}break;
				// Success leaves the button non-interactable, so nothing is done here.
				case ActivityState.FinishedSuccess:
				{

				}break;
				case ActivityState.FinishedError:
				{
					Hide(MenuAnimator.EAnimation.None);
				}break;
				default:
					break;
			}
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The timeout routine runs on this component, so this stops it when the popup is
			// destroyed.
			StopAllCoroutines();
		}

	}


}
