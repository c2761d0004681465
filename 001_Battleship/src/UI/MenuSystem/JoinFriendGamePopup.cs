/*
 * Shows progress of joining a friend's game through a four-state machine. JoinFriendGame moves to
 * Running with a spinner and a cancel button; Success, Timeout and Failure move to a final state
 * with a translated message. Each change goes through _ChangeState and is rendered by _Setup. The
 * one action button raises OnCancel while waiting or running, hides the popup after an error, and
 * does nothing after success.
 */
using System;
using Battleship.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class JoinFriendGamePopup : Popup<JoinFriendGamePopup>
	{
		public event Action OnCancel;
		public int              ActivityTimeout              = 10;

		[SerializeField] private Transform      m_LoadingContainer      = null;
		[SerializeField] private LoadingIcon    m_LoadingIconPrefab     = null;
		private LoadingIcon     m_LoadingIconInstance   = null;
		[SerializeField] private Button         m_ActionButton          = null;

		private TMPro.TextMeshProUGUI m_ActionButtonLabel = null;

		private string m_StateString = null;

		public enum ActivityState
		{
			Waiting,
			Running,
			FinishedSuccess,
			FinishedError,
		}

		private ActivityState m_ActivityState = ActivityState.Waiting;

		protected override void Awake()
		{
			base.Awake();
			// The label is read once here; _Setup writes it on every state change, so the button
			// needs a TextMeshProUGUI child.
			m_ActionButtonLabel = m_ActionButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			m_ActionButton.onClick.AddListener(OnActionButtonPressed);
		}
		private void _Cancel()
		{
			if (OnCancel != null)
			{
				OnCancel();
			}
		}

		/// <summary>
		/// Awake does not call _Setup, so this class sets no labels until the first state change
		/// such as this one.
		/// </summary>
		public void JoinFriendGame()
		{
			_ChangeState(ActivityState.Running, Utils.GetTranslation("PopUp/Text/JoiningGame"));
		}

		/// <summary>
		/// Timeout and Failure both end in FinishedError and differ only in their message.
		/// </summary>
		public void Timeout()
		{
			_ChangeState(ActivityState.FinishedError, Utils.GetTranslation("PopUp/Text/NotAvailable"));
		}

		public void Success()
		{
			_ChangeState(ActivityState.FinishedSuccess, Utils.GetTranslation("PopUp/Text/Found"));
		}

		public void Failure()
		{
			_ChangeState(ActivityState.FinishedError, Utils.GetTranslation("PopUp/Text/InvalidCode"));
		}

		private void _ChangeState(ActivityState newState, string stateString = null)
		{
			m_ActivityState		= newState;
			m_StateString		= stateString;
			_Setup();
		}

		/// <summary>
		/// Only the spinner is removed here; labels and the button are reset by each _Setup branch.
		/// </summary>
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

			// The ticker sound plays on every state change.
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
					// Spawned under m_LoadingContainer; _Reset destroys it on the next state
					// change.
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
					// The error state reactivates the button object and relabels it OK, since
					// pressing it now hides the popup.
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
			// Waiting and Running share the cancel path; in FinishedSuccess the button is
			// non-interactable and the press is ignored.
			switch(m_ActivityState)
			{
				case ActivityState.Waiting:
				case ActivityState.Running:
				{
					_Cancel();
				}break;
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
			StopAllCoroutines();
		}

	}
}
