/*
 * Shows a lost-connection popup with a 15-second reconnect countdown that, unless stopped,
 * disconnects from the game and returns to the main menu. StartTimer runs _DCPopupRoutine on the
 * shared CoroutineExecutor and keeps its handle in a static field, which IsShowing reads. Success,
 * Failure and Timeout set a final message through _ChangeState and _Setup and hide the popup at
 * once. The dismiss button and the end of the countdown both reach _ExitToMenu, which stops the
 * timer, calls GameController to disconnect and has MenuManager reset to the main menu.
 */
using Battleship.Audio;
using Battleship.Data;
using FENLEREN.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	public class DisconnectPopup : Popup<DisconnectPopup>
	{
		public int              ActivityTimeout              = 10;

		public event System.Action OnCancel;
		[SerializeField] private LoadingIcon m_LoadingIconPrefab = null;
		[SerializeField] private Transform  m_LoadingIconContainer = null;
		private LoadingIcon      m_LoadingIconInstance   = null;
		[SerializeField] private Button     m_RetryButton           = null;

		private string			m_StateString			= null;
		/// <summary>
		/// Static, so one countdown handle is shared by every instance; StopTimer and _Setup set it
		/// back to null.
		/// </summary>
		private static Coroutine m_DCRoutine            = null;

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
			// Two translated lines joined by a newline; the _Setup call that follows shows them as
			// the Waiting text.
			m_StateString = string.Format("{0}\n{1}", Utils.GetTranslation("PopUp/Text/LostConnection"), Utils.GetTranslation("PopUp/Text/Reconnect"));
			_Setup();
			m_DismissButton.onClick.AddListener(() => { _Cancel(); });
		}

		private void _Cancel()
		{
			// The menu is reset before OnCancel listeners run.
			_ExitToMenu();
			if (OnCancel != null)
			{
				OnCancel();
			}
		}

		private void _ExitToMenu()
		{
			StopTimer();
            GameController.Instance.DisconnectFromGame();
			MenuManager.Instance.ResetToMainMenu();
		}



		public void UpdateBody(string txt)
		{
			m_BodyLabel.text = txt;
		}

		public void Timeout()
		{
			_ChangeState(ActivityState.FinishedError, "Request timed out.");
			Hide(MenuAnimator.EAnimation.None);
		}

		public void Success()
		{
			if (m_DCRoutine != null)
			{
				// Stopped here, before _ChangeState, because _Setup nulls the handle and it could
				// not be stopped afterwards.
				CoroutineExecutor.Instance.StopCoroutine(m_DCRoutine);
			}
			_ChangeState(ActivityState.FinishedSuccess, "Connection restablished!");
			Hide(MenuAnimator.EAnimation.None);
		}

		public void Failure()
		{
			_ChangeState(ActivityState.FinishedError, Utils.GetTranslation("PopUp/Text/NoConnection"));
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
			m_RetryButton.gameObject.SetActive(false);
		}

		private void _Setup()
		{
			// Clearing the static handle here makes IsShowing return false after Awake and after
			// every state change.
			m_DCRoutine = null;
			_Reset();
			
			switch(m_ActivityState)
			{
				case ActivityState.Waiting:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Starting activity!";
				}break;
				case ActivityState.Running:
				{
					m_BodyLabel.text		= m_StateString != null ? m_StateString : "Activity running...";
					// The spinner is parented to the base popup transform rather than a dedicated
					// container.
					m_LoadingIconInstance	= Instantiate(m_LoadingIconPrefab, m_PopupTransform);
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
			// This stops only coroutines owned by this component; the countdown runs on
			// CoroutineExecutor and is stopped through StopTimer.
			StopAllCoroutines();
		}

		internal void ToggleDismiss(bool v)
		{
			m_DismissButton.interactable = v;
		}

		public void StartTimer()
		{
			m_DCRoutine = CoroutineExecutor.Instance.StartCoroutine(_DCPopupRoutine());
		}

		public void StopTimer()
		{
			CoroutineExecutor.Instance.StopCoroutine(m_DCRoutine);
			m_DCRoutine = null;
			Hide(MenuAnimator.EAnimation.NoOverride);
		}

		private System.Collections.IEnumerator _DCPopupRoutine()
		{
			// The starting text is captured once, so each frame rebuilds it with one countdown
			// suffix instead of appending another.
			string body = m_BodyLabel.text;
			float timer		= 15f;

			while (timer > 0f)
			{
				yield return null;
				timer -= Time.deltaTime;
				// Example: with 14.3 s left the cast truncates to 14 and the body ends with
				// "(14s)"; the last partial second shows "(0s)".
				int t = (int)timer;
				UpdateBody(string.Format("{0} ({1})", body, t.ToString() + "s"));
			}
			// Second phase: two seconds showing the no-connection text with dismiss disabled, then
			// the exit to the menu.
			timer = 2f;
			UpdateBody(Utils.GetTranslation("PopUp/Text/NoConnection"));
			ToggleDismiss(false);
			while (timer > 0f)
			{
				yield return null;
				timer -= Time.deltaTime;
			}
			_ExitToMenu();
		}

		public bool IsShowing()
		{
			return m_DCRoutine != null;
		}
	}
}
