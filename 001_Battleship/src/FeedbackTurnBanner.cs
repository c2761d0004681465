/*
 * Shows the turn-start banner on the animations overlay. It enters with the background sliding and
 * fading in, slides the label across the screen, and exits with the background sliding out and
 * fading. The animation runs as a chain of LeanTween callbacks, and the last callback destroys the
 * banner and marks the feedback finished. A mouse release in OnUpdate cancels the tweens, destroys
 * the banner and finishes at once. An energy reward feedback, when given, is started at the moment
 * the label begins to move.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.UI;
using Battleship.UI.MenuSystem;
using FENLEREN;
using TMPro;
using UnityEngine;


namespace Battleship
{
	public class FeedbackTurnBanner : Battleship.Feedback.IFeedback
	{
		private StartTurnBanner 						m_StartTurnBanner;
		public StartTurnBanner 							startTurnBanner
		{
			get
			{ 
				return m_StartTurnBanner;
			}
		}

		private bool 									m_PlayerTurn;

		private float 									m_ScreenWidth;

		private float 									m_TextOffset = 50f;                       // hardcoded offset for label

		private float 									m_LabelStartOffset;

		private float 									m_LabelEndOffset;

		private float 									m_BannerStartOffset;

		private float 									m_BannerEndOffset;

		private bool 									m_Finished;

		private static float 							ENTRY_TIME 		= 0.2f;
		
		private static float							SHOWING_TIME	= 0.5f;
		
		private static float							EXIT_TIME		= 0.25f;

		private FeedbackRewardEnergyTurn				m_EnergyFeedback;
		
		public FeedbackTurnBanner(bool playerTurn, FeedbackRewardEnergyTurn energyFeedback, EGameMode gameMode)
		{
			Transform parent = MenuManager.Instance.AnimationsOverlay.transform;

			m_StartTurnBanner = GameObject.Instantiate(MenuManager.Instance.StartTurnBannerPrefab, parent) as StartTurnBanner;
			m_StartTurnBanner.Init (playerTurn);
			// The energy bonus image shows only on the local player's turn in Commanders mode.
			m_StartTurnBanner.energyBonusImage.gameObject.SetActive(playerTurn && gameMode == EGameMode.Commanders);

			m_ScreenWidth = Screen.width;
			m_PlayerTurn = playerTurn;
			m_EnergyFeedback= energyFeedback;

			// On the player's turn, both label and background move left to right; otherwise right
			// to left. With a 1080-pixel screen, the background goes from -1080 to 1080.
			m_LabelStartOffset =  m_PlayerTurn ? -m_TextOffset : m_TextOffset;
			m_LabelEndOffset = m_PlayerTurn ? m_TextOffset : -m_TextOffset;

			m_BannerStartOffset = m_PlayerTurn ? -m_ScreenWidth : m_ScreenWidth;
			m_BannerEndOffset = m_PlayerTurn ? m_ScreenWidth : -m_ScreenWidth;
		}

		public bool IsFinished()
		{ 
			return m_Finished;
		}

		public void OnEnd()
		{

		}

		public void OnStart()
		{
			MenuManager.Instance.AnimationsOverlay.SetVisible (true);
			AudioSystem.Instance.PlayAudioFile (EAudioFile.SoundBattleFeedbackBannerTransition, true);

			m_StartTurnBanner.Label.transform.localPosition = Vector3.right * m_LabelStartOffset;
			m_StartTurnBanner.BannerBackground.transform.localPosition = Vector3.right * m_BannerStartOffset;

			m_StartTurnBanner.gameObject.SetActive(true);
			_EnterBanner();
		}

		public void OnUpdate()
		{
			// A mouse release skips the banner.
			if (Input.GetMouseButtonUp (0))
			{
				m_Finished = true;
				LeanTween.cancel (m_StartTurnBanner.gameObject);
				GameObject.Destroy (m_StartTurnBanner.gameObject);
			}
		}

		private void _EnterBanner()
		{
			// The value goes from 1 to 0, so the background moves from its start offset to 0 while
			// fading in from transparent to white. At dt 0.5 on a 1080-pixel screen, x is -540 and
			// alpha is 0.5.
			LeanTween.value(m_StartTurnBanner.gameObject, 1, 0, ENTRY_TIME).setOnUpdate((float dt) =>
                {
					m_StartTurnBanner.BannerBackground.color = Color.Lerp(Color.white, new Color(1,1,1,0), dt);
					m_StartTurnBanner.BannerBackground.transform.localPosition = Vector3.right * (dt * m_BannerStartOffset);
				}).setOnComplete(() =>
					{
						_MoveLabel();
					});
		}

		private void _MoveLabel()
		{
			// The energy reward receives the label and exit durations so its flight can follow the
			// rest of the banner.
			if (m_EnergyFeedback != null)
			{
				m_EnergyFeedback.StartFlying(this, SHOWING_TIME, EXIT_TIME);
			}
			// The label slides between the two offsets, from -50 to 50 on the player's turn.
			LeanTween.value(m_StartTurnBanner.gameObject, m_LabelStartOffset, m_LabelEndOffset, SHOWING_TIME).setOnUpdate((float dt) =>
                {
					m_StartTurnBanner.Label.transform.localPosition = Vector3.right * dt;
				}).setOnComplete(() =>
					{
						_ExitBanner();
					});
		}

		private void _ExitBanner()
		{
			// The value goes from 0 to 1, moving the background from 0 to the end offset while
			// fading it out.
			LeanTween.value(m_StartTurnBanner.gameObject, 0, 1, EXIT_TIME).setOnUpdate((float dt) =>
                {
					m_StartTurnBanner.BannerBackground.color = Color.Lerp(Color.white, new Color(1,1,1,0), dt);
					m_StartTurnBanner.BannerBackground.transform.localPosition = Vector3.right * (dt * m_BannerEndOffset);
				}).setOnComplete(() =>
					{
						GameObject.Destroy(m_StartTurnBanner.gameObject);
						m_Finished = true;
					});
		}
	}
}
