/*
 * Shows the post-game rewards screen and plays its reward animations in sequence. Setup builds one
 * progress bar per mission as it stood before the game, then asks the mission system to finish the
 * game. It compares the missions before and after by index to queue IFeedback steps: a mission bar
 * fill, a medal flight, rank bar fills, a rank-up animation and a mission swap. Update runs that
 * queue one step at a time, calling OnStart on dequeue, OnUpdate while IsFinished is false, then
 * OnEnd, and shows the buttons once the queue is empty. Leaving through main menu or rematch first
 * runs _Cleanup, which stops tweens and audio and destroys the mission bars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FENLEREN;
using FENLEREN.Debugging;
using GameSparks.Core;
using Battleship.Missions;
using Battleship.Feedback;
using Battleship.Ranks;
using Battleship.Audio;
using Battleship.Data;
using Battleship.GameSparks;
using FENLEREN.Analytics;
using FENLEREN.Utils;

namespace Battleship.UI.MenuSystem
{
	public class RewardsMenu : Menu<RewardsMenu>
	{
		/// <summary>
		/// Flies a copy of a mission's medal icon to the rank bar's medal icon along a curved path
		/// for 0.75 s. The step is finished when that tween completes, and OnEnd destroys the copy.
		/// </summary>
		public class FeedbackMedal : IFeedback
		{
			private Image m_Medal;
			private Image m_Target;
			private Image m_Origin;
			private bool m_Finished;

			public FeedbackMedal(Image target, Image origin)
			{
				m_Target = target;
				m_Origin = origin;
			}

			public void OnStart()
			{
				m_Finished = false;
				// A copy is flown so the original icon stays in its bar; parenting it to the
				// original's parent keeps it in the same UI hierarchy.
				m_Medal = Instantiate(m_Origin);
				m_Medal.transform.SetParent(m_Origin.transform.parent);
				// Centred anchors and a fixed 120 by 120 size give the copy a set size whatever
				// anchors the original uses.
				m_Medal.rectTransform.anchorMin = Vector2.one * 0.5f;
				m_Medal.rectTransform.anchorMax = Vector2.one * 0.5f;
				m_Medal.rectTransform.sizeDelta = Vector2.one * 120f;

				// Both world positions are captured once, so the flight does not follow either
				// icon if it moves during the tween.
				Vector3 targetPos = m_Target.transform.position;
				Vector3 originPos = m_Origin.transform.position;

				AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundMissionBarCompleted, true);

				// A control point 300 units above the origin bends the path upward before it
				// descends onto the target.
				Vector3 controlPoint = originPos + Vector3.up * 300f;

				LeanTween.value(m_Medal.gameObject, 0f, 1f, 0.75f).setOnUpdate(delegate (float val)
					{
						m_Medal.transform.position = _Bezier(originPos, targetPos, controlPoint, val);

					}).setOnComplete(_MedalReachedRankBar);
			}

			void _MedalReachedRankBar()
			{
				m_Finished = true;
				AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundCollectingMedals, true);
			}

			/// <summary>
			/// Quadratic Bezier curve; at t = 0.5 it gives 0.25·p0 + 0.5·c0 + 0.25·p1, so the
			/// midpoint is pulled halfway toward the control point.
			/// </summary>
			private Vector3 _Bezier(Vector3 p0, Vector3 p1, Vector3 c0, float t)
			{
				return Mathf.Pow(1-t, 2) * p0 + 2 * t * (1 - t) * c0 + Mathf.Pow(t,2) * p1;
			}

			public void OnUpdate()
			{
				
			}

			/// <summary>
			/// Requires OnStart to have run, since the copy only exists from then on.
			/// </summary>
			public void OnEnd()
			{
				Destroy(m_Medal.gameObject);
			}

			public bool IsFinished()
			{
				return m_Finished;
			}
		}
		 
		/// <summary>
		/// Tweens a progress bar forward by a delta with a repeating beep. When a rank is given,
		/// OnEnd resets the rank bar for that rank.
		/// </summary>
		public class FeedbackUpdateProgress : IFeedback
		{
			private ProgressBar m_ProgressBar;
			private float m_Delta;

			private int m_NewRank;
			private float m_FillPercent;
			private float m_FillRate;
			private int m_Ticks;
			private bool m_Finished;

			/// <summary>
			/// The default newRank of -1 means no reset; any other value makes OnEnd cast the bar
			/// to RankProgressBar.
			/// </summary>
			public FeedbackUpdateProgress(ProgressBar progressBar, float delta, int newRank = -1)
			{
				m_ProgressBar = progressBar;
				m_Delta = delta;
				m_NewRank = newRank;
			}

			public void OnStart()
			{
				// Clamps the delta so the bar never passes MaxValue; for example, Value 8,
				// MaxValue 10 and delta 5 become delta 2.
				float maxDelta = m_ProgressBar.MaxValue - m_ProgressBar.Value;
				m_Delta = Mathf.Min(m_Delta, maxDelta);
				// Duration is ticks × (beep clip length + 0.05 s), where ticks is the filled
				// fraction over 0.05. Delta 2 of MaxValue 10 gives 0.2, which is 4 ticks. A delta
				// of about 2.5% or less rounds to 0 ticks and a zero-length tween.
				m_FillPercent = m_Delta / m_ProgressBar.MaxValue;
				m_FillRate = 0.05f;
				m_Ticks = Mathf.RoundToInt(m_FillPercent / m_FillRate);

				// The start value is captured so each update sets an absolute value instead of
				// adding up per-frame increments.
				float currentProgress = m_ProgressBar.Value;

				float lastBeep = 0f;
				float counter = 0f;

				float addedDelay = 0.05f;
				SAudioFile aFile = AudioSystem.Instance.GetAudioFile(EAudioFile.SoundMissionBarIncreasing, false);
				float stepLength = aFile.Clip.length + addedDelay;
				float time = m_Ticks * stepLength;
						
				LeanTween.value(m_ProgressBar.gameObject, 0f, 1f, time)
					.setOnUpdate(delegate (float val)
					{
						m_ProgressBar.Value = currentProgress + val * m_Delta;

						// Counter sums frame time and is checked before it grows, so the first
						// beep comes only after one full step length has passed.
						if (counter - lastBeep >= stepLength)
						{
							AudioSystem.Instance.PlayAudioFile(aFile);
							lastBeep = counter;
						}
						counter += Time.deltaTime;

					}).setOnComplete(delegate ()
					{
						m_Finished = true;
					});
			}

			public void OnUpdate()
			{
				
			}

			public void OnEnd()
			{
				// The reset runs after the fill has reached full, so a following overflow step
				// runs on the bar as set up for the new rank.
				if (m_NewRank != -1)
				{
					M.Log("UI.RewardsMenu", "Rank bar full, refreshing...");
					((RankProgressBar)m_ProgressBar).ResetForRank(m_NewRank);
				}
			}

			public bool IsFinished()
			{
				return m_Finished;
			}
		}

		/// <summary>
		/// Slides a mission bar's content off to the right over one screen width with an ease-in.
		/// It then re-inits the bar with the new mission and slides the content back in from the
		/// left to its rest position with an ease-out.
		/// </summary>
		public class FeedbackEnterNewMission : IFeedback
		{
			private Mission m_NewMission;
			private MissionProgressBar m_MissionProgress;

			private RectTransform m_MissionProgressContent;
			private Vector3 m_DefaultPos;
			private float m_ScreenOffset;
			private bool m_Finished;


			public FeedbackEnterNewMission(Mission newMission, MissionProgressBar missionProgress)
			{
				m_NewMission = newMission;
				m_MissionProgress = missionProgress;
				// The first child must be a RectTransform. Its rest position is read when Setup
				// queues this step, before any animation has moved it.
				m_MissionProgressContent = m_MissionProgress.transform.GetChild(0) as RectTransform;
				m_DefaultPos = m_MissionProgressContent.localPosition;
				m_ScreenOffset = Screen.width;
			}

			public void OnStart()
			{
				m_Finished = false;
				_OutWithTheOld();
			}

			private void _OutWithTheOld()
			{
				LeanTween.value(m_MissionProgress.gameObject, 0f, 1f, 0.75f).setOnUpdate(delegate (float val)
				{
					m_MissionProgressContent.localPosition = m_DefaultPos + Vector3.right * m_ScreenOffset * val;

				}).setEaseInCubic().setOnComplete(_InWithTheNew);
			}

			private void _InWithTheNew()
			{
				// With a null mission the bar keeps its old content and only the slide and sound
				// play.
				if (m_NewMission != null)
				{
					m_MissionProgress.Init(m_NewMission, false, true);
				}

				AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundMissionReplacement);

				LeanTween.value(m_MissionProgress.gameObject, 1f, 0f, 0.75f).setOnUpdate(delegate (float val)
				{
					m_MissionProgressContent.localPosition = m_DefaultPos + Vector3.left * m_ScreenOffset * val;

				}).setEaseOutCubic().setOnComplete(delegate() {
					m_Finished = true;
				});
			}

			public void OnUpdate()
			{
				
			}

			public void OnEnd()
			{

			}

			public bool IsFinished()
			{
				return m_Finished;
			}

		}

		public class FeedbackRankUp : IFeedback
		{
			/// <summary>
			/// Each row holds start and end frames of the BadgeAnimation clip, and dividing by
			/// MAX_FRAMES turns them into normalized times. The row is chosen by badge stars modulo
			/// 5.
			/// </summary>
			private static float MAX_FRAMES = 1196f;
			private static readonly float[][] AnimationFrameOffsets = new float[][] {
				new float[] {950f, 1196f}, // 0
				new float[] {0f, 235f}, // 1
				new float[] {240f, 475f}, // 2
				new float[] {480f, 715f}, // 3
				new float[] {720f, 950f}  // 4
			};

			private PlayerBadge m_PlayerBadge;
			private RankProgressBar m_RankProgressBar;
			private int m_NewRank;

			private Animator m_RankAnimation;
			private Image m_RankAnimationParent;
			private PlayerBadge m_AnimatedPlayerBadge;
			private float m_MusicStartVolume;

			private float m_NormalizedStartTime;
			private float m_NormalizedEndTime;
			private bool m_Finished;

			public FeedbackRankUp(PlayerBadge playerBadge, RankProgressBar rankProgressBar, int newRank)
			{
				m_PlayerBadge = playerBadge;
				m_RankProgressBar = rankProgressBar;
				m_NewRank = newRank;
			}

			public void OnStart()
			{
				// The prefab is loaded and instantiated under the animations overlay on every
				// start. The first Image found acts as the dark background, and the Animator,
				// found even when inactive, stays hidden until the badge moves.
				var animetion = Resources.Load<GameObject>("Animation/PlayerBadgeRankAnimation");
				var rankBadgeAnimatedContainerObj = Instantiate(animetion, MenuManager.Instance.AnimationsOverlay.transform);

				m_RankAnimationParent = rankBadgeAnimatedContainerObj.GetComponentInChildren<Image>();
				m_RankAnimationParent.transform.SetAsLastSibling();
				m_RankAnimation = rankBadgeAnimatedContainerObj.GetComponentInChildren<Animator>(true);
				m_RankAnimation.gameObject.SetActive(false);

				PlayerBadgeAnimated animatedListener = rankBadgeAnimatedContainerObj.GetComponentInChildren<PlayerBadgeAnimated>(true);
				// Animation events from the clip arrive here as strings and drive the badge's
				// sound and sprite changes.
				animatedListener.OnAnimationEventTriggered += BadgeAnimationEventCallback;

				m_AnimatedPlayerBadge = m_RankAnimation.GetComponentInChildren<PlayerBadge>();
				// The animated badge starts at newRank - 1 with the player's avatar; the "badge"
				// and "label" events switch it to newRank.
				m_AnimatedPlayerBadge.Init(m_NewRank - 1, false);
				m_AnimatedPlayerBadge.SetAvatar(m_PlayerBadge.Avatar);

				// Must follow the Init above, because the offsets depend on the stars that Init
				// gives the animated badge.
				float[] normalizedOffsets = _GetAnimationNormalizedOffsets();
				m_NormalizedStartTime = normalizedOffsets[0];
				m_NormalizedEndTime = normalizedOffsets[1];

				// Saved here because _MoveBadge mutes the music; the volume is faded back to this
				// value when the step ends.
				m_MusicStartVolume = AudioSystem.Instance.MusicAudioSource.volume;

				// Runs three stages in order: move and scale the badge, fade the background from
				// alpha 0 to 1 over 0.5 s, then play the clip segment.
				_MoveBadge(delegate () {
					_FadeBg(0f, 1f, 0.5f, delegate() {
						_StartBadgeAnimation();
					});
				});
			}

			private void _FadeBg(float fromAlpha, float toAlpha, float duration, System.Action cb = null)
			{
				LeanTween.value(m_RankAnimationParent.gameObject, fromAlpha, toAlpha, duration).setOnUpdate((val) => {
					m_RankAnimationParent.color = new Color(0, 0, 0, val);
				}).setOnComplete(cb);
			}

			private void _MoveBadge(System.Action cb)
			{
				AudioSystem.Instance.MusicAudioSource.volume = 0f;
				AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundRankBadgeAppearing, true);
				m_RankAnimation.transform.position = m_PlayerBadge.transform.position;
				m_RankAnimation.gameObject.SetActive(true);

				Vector3 startPos = m_RankAnimation.transform.localPosition;
				// The end position is 200 units below the parent's origin in local space, while
				// the scale grows from 1 to 2 over the same 0.5 s.
				Vector3 endPos = Vector2.down * 200f;

				LeanTween.value(m_RankAnimationParent.gameObject, 0f, 1f, 0.5f).setOnUpdate((val) => {
					m_RankAnimation.transform.localPosition = Vector3.Lerp(startPos, endPos, val);
					m_RankAnimation.transform.localScale = Vector3.Lerp(Vector3.one,Vector3.one * 2f, val);
				}).setEaseOutCubic().setOnComplete(delegate() {
					AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundRankUpCelebration, false);
					cb();
				});
			}

			/// <summary>
			/// Event types other than the three listed are ignored; "label" also sets the badge
			/// sprite.
			/// </summary>
			public void BadgeAnimationEventCallback(string type)
			{ 
				switch (type) {
				case "badge":
					{
						AudioSystem.Instance.PlayAudioFile (EAudioFile.SoundRankBadgeSwitching, true);
						m_AnimatedPlayerBadge.SetBadge (m_NewRank);
						break;
					}
				case "label":
					{
						AudioSystem.Instance.PlayAudioFile (EAudioFile.SoundRankNumberChanging, true);
						m_AnimatedPlayerBadge.SetLabel (m_NewRank);
						m_AnimatedPlayerBadge.SetBadge (m_NewRank);
						break;
					}
				case "star":
					{
						AudioSystem.Instance.PlayAudioFile (EAudioFile.SoundRankStarAddedToBadge, true);
						break;
					}
				default:
					break;
				}
			}

			/// <summary>
			/// Plays from the row's start time and polls until its end time. It then freezes the
			/// clip with speed 0 and updates the real player badge. After one more second it
			/// removes the overlay, fades the music back and marks the step finished.
			/// </summary>
			private void _StartBadgeAnimation()
			{
				m_RankAnimation.enabled = true;
				m_RankAnimation.Play("BadgeAnimation", 0, m_NormalizedStartTime);
				CoroutineExecutor.Instance.StartCoroutine(_WaitOnAnimation(delegate() {
					m_RankAnimation.speed = 0f;
					// delayed badge switch
					m_PlayerBadge.Init (m_NewRank, false);
					CoroutineExecutor.Instance.DelayedExecute (delegate() {
						Destroy(m_RankAnimationParent.gameObject);
						AudioSystem.Instance.FadeMusicToValue (m_MusicStartVolume, 0.5f);
						m_Finished = true;
					}, 1f, null);
				}));
			}

			private IEnumerator _WaitOnAnimation(System.Action onEndCallback)
			{
				bool playing = true;
				while (playing)
				{
					var rankStateInfo = m_RankAnimation.GetCurrentAnimatorStateInfo (0);

					// The check runs every 0.1 s, so the freeze can land up to about 0.1 s past
					// the end time; a state with zero speed ends the wait at once.
					if (rankStateInfo.speed > 0f && rankStateInfo.normalizedTime < m_NormalizedEndTime) {
						yield return new WaitForSeconds (0.1f); 
					} else {
						playing = false;
					}
				}
				onEndCallback();
			}

			private float[] _GetAnimationNormalizedOffsets()
			{
				// For example, 7 stars gives 7 % 5 = 2, so frames 240–475 give normalized times of
				// about 0.201–0.397.
				int currentStars = m_AnimatedPlayerBadge.BadgeStars;
				int inRank = currentStars % 5;
				return new float[] { AnimationFrameOffsets [inRank] [0] / MAX_FRAMES, AnimationFrameOffsets [inRank] [1] / MAX_FRAMES };
			}

			public void OnUpdate()
			{
				
			}

			public void OnEnd()
			{

			}

			public bool IsFinished()
			{
				return m_Finished;
			}
		}

		[Header("RewardsMenu specific")]
		[SerializeField] private TextMeshProUGUI m_PlayerNameLabel;
		[SerializeField] private PlayerBadge m_PlayerBadge;
		[SerializeField] private RankProgressBar m_PlayerRankProgress;
		[SerializeField] private MissionProgressBar m_MissionProgressBarPrefab;
		[SerializeField] private Transform m_MissionsContainer;
		[SerializeField] private Button m_MainMenuButton;
		[SerializeField] private Button m_RematchButton;

		List<MissionProgressBar> m_MissionProgressList;

		ResultsArgs m_ResultArgs;
		Game m_Game;
		GamePlayer m_Player;

		/// <summary>
		/// Update waits for Initialized, and Completed makes sure OnAnimationsCompleted runs once.
		/// </summary>
		bool m_AnimationsInitialized;
		bool m_AnimationsCompleted;
		IFeedback m_CurrentAnim;
		Queue<IFeedback> m_AnimationQueue;
		ActivityPopup m_ActivityPopup;

		public static void Show(ResultsArgs args)
		{
			Open(args);
		}

		protected override void Setup()
		{
			m_ResultArgs = m_BaseArgs as ResultsArgs;
			m_Game = m_ResultArgs.game;
			var localPlayer = m_Game.GetLocalPlayer();
			m_Player = localPlayer;

			m_AnimationsInitialized = false;
			m_AnimationsCompleted = false;

			m_MainMenuButton.gameObject.SetActive(false);
			m_RematchButton.gameObject.SetActive(false);

			//  Setup player badge and rank bar
			m_PlayerNameLabel.text = Utils.StandardizeFBDisplayName(GameSparksService.Instance.playerDisplayName, -1);
		
			m_PlayerBadge.Init(AppController.Instance.User);
			m_PlayerRankProgress.Init(AppController.Instance.User);

			//  Setup missions progress list
			m_MissionProgressList = new List<MissionProgressBar>();
			m_AnimationQueue = new Queue<IFeedback>();

			//  end this game for our mission stats so we can see how much progress we
			//  made for missions (what we haven't already captured during the game)
			m_Player.missionStats.EndGame(m_Game);

			//  init mission progress bars (initially to what we had before the game)
			int starsBeforeNow = m_Player.User.stars;
			var statsBeforeNow = m_Player.missionStats;
			var missionsBeforeNow = MissionSystem.Instance.GetMissions();

			// Bars are created in GetMissions order, so bar i is compared with missionsAfterNow[i]
			// below.
			foreach (var mission in missionsBeforeNow)
			{
				MissionProgressBar mPB = Instantiate(m_MissionProgressBarPrefab, m_MissionsContainer);
				mPB.Init(mission, false, true);
				m_MissionProgressList.Add(mPB);
			}

			//  update game with said missions (will check completion and replace)
			if (!m_Game.GameModifiers.IsReplay)
			{
				// A mission counts as replaced when the key at the same index changes after
				// FinishedGame.
				MissionSystem.Instance.FinishedGame(m_Game, m_Player, false);

				int starsDuringThisMenu = 0;

				//  figure out what we need to do for animations
				var missionsAfterNow = MissionSystem.Instance.GetMissions();
				// A 0.75 s pause before the first reward animation.
				m_AnimationQueue.Enqueue(new FeedbackWait(0.75f));
				for (int i = 0; i < m_MissionProgressList.Count; i++)
				{
					MissionProgressBar mPB = m_MissionProgressList[i];
					// Only missions with positive progress get steps, so a replaced mission with
					// zero progress gets no medal, star or swap animation.
					int progressToCompleteMission = statsBeforeNow[mPB.Mission];
					if (progressToCompleteMission > 0)
					{
						m_AnimationQueue.Enqueue(new FeedbackUpdateProgress(mPB, progressToCompleteMission));

						//  if replacement occurs, set it up
						if (missionsAfterNow[i].key != mPB.Mission.key)
						{
							m_AnimationQueue.Enqueue(new FeedbackMedal(m_PlayerRankProgress.MedalIcon, mPB.MedalIcon));

							// The star range covers this reward on top of rewards already queued
							// in this loop. For example, 10 stars before, 3 earlier and a reward
							// of 5 give a check from 13 to 18.
							int starsToAdd = mPB.Mission.starsReward;
							int minStars = starsBeforeNow + starsDuringThisMenu;
							int maxStars = starsBeforeNow + starsDuringThisMenu + starsToAdd;
							int rankTo = -1;
							bool isHigher = RankSystem.IsRankUp(minStars, maxStars, out rankTo);
							if (isHigher)
							{
								// On a rank-up, the bar is first filled to full and reset for
								// rankTo + 1, then any overflow is added. For example, MaxValue
								// 10, Value 7 and a reward of 5 give a fill of 3 and an overflow
								// of 2.
								float toFilLRemaining = m_PlayerRankProgress.MaxValue - m_PlayerRankProgress.Value;
								float overFlow = starsToAdd - toFilLRemaining;
								m_AnimationQueue.Enqueue(new FeedbackUpdateProgress(m_PlayerRankProgress, toFilLRemaining, rankTo + 1));

								if (overFlow > 0)
								{
									m_AnimationQueue.Enqueue(new FeedbackUpdateProgress(m_PlayerRankProgress, overFlow));
								}

								m_AnimationQueue.Enqueue(new FeedbackRankUp(m_PlayerBadge, m_PlayerRankProgress, rankTo));
								// Analytics and the achievement are recorded while queuing, before
								// the rank-up animation plays.
								AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AchievedRank").AddParameter("Rank", rankTo));
								AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AchievedRankString").AddParameter("Rank", "R" + rankTo));
								BattleshipAchievements.Instance.SetAchieved(BattleshipAchievements.EAchievements.ACH_RANK_UP);
							}
							else
							{
								m_AnimationQueue.Enqueue(new FeedbackUpdateProgress(m_PlayerRankProgress, starsToAdd));
							}

							m_AnimationQueue.Enqueue(new FeedbackEnterNewMission(missionsAfterNow[i], mPB));

							// Keeps the running total so the next replaced mission's rank check
							// starts after this reward.
							starsDuringThisMenu += starsToAdd;
						}
					}
				}
			}

			// A replay queues nothing, so its buttons show at once.
			m_AnimationsInitialized = true;
		}

		/// <summary>
		/// With animate true, the buttons start at scale 0 and pop in over 0.25 s along a bounce
		/// curve, the main menu one 0.05 s later; with false they are set to full scale at once.
		/// Rematch shows for AI games that are not fake multiplayer matches, and for friend
		/// invites.
		/// </summary>
		void OnAnimationsCompleted(bool animate=true)
		{
			var rematchButtonTransform = m_RematchButton.transform;
			var scaleTo = animate ? Vector3.zero : Vector3.one;
			m_MainMenuButton.transform.localScale = scaleTo;
			rematchButtonTransform.localScale = scaleTo;

			bool isFakeMPMatch = m_Game.OpponentInfo != null && m_Game.OpponentInfo.IsFakeMPMatch;
			//only allow rematch for AI and friend games
			bool showButton = m_Game.GameModifiers.Variation == EVariation.VsAI && !isFakeMPMatch;
			m_RematchButton.gameObject.SetActive(showButton || m_Game.GameModifiers.Variation == EVariation.InviteFriend);
			m_MainMenuButton.gameObject.SetActive(true);

			AnimationCurve c = Utils.GetAnimationCurveBounce();

			if (animate)
			{
				LeanTween.value(m_RematchButton.gameObject, 0f, 1f, 0.25f).setOnUpdate(delegate (float dt)
				{
					m_RematchButton.transform.localScale = Vector3.one * c.Evaluate(dt);
				});

				LeanTween.value(m_MainMenuButton.gameObject, 0f, 1f, 0.25f).setOnUpdate(delegate (float dt)
				{
					m_MainMenuButton.transform.localScale = Vector3.one * c.Evaluate(dt);
				}).setDelay(0.05f);
			}
		}

		/// <summary>
		/// A step dequeued in a frame is also checked for completion that frame. OnEnd runs in the
		/// frame IsFinished first returns true, and the next step is dequeued on the following
		/// frame.
		/// </summary>
		void Update()
		{
			//  if first interaction, cause all feedback to play
			if (!m_AnimationsCompleted && m_AnimationsInitialized && m_AnimationQueue != null)
			{
				if (m_CurrentAnim == null)
				{
					if (m_AnimationQueue.Count > 0)
					{
						m_CurrentAnim = m_AnimationQueue.Dequeue();
						if (m_CurrentAnim != null)
						{
							m_CurrentAnim.OnStart();
						}
					}
					else if (!m_AnimationsCompleted)
					{
						m_AnimationsCompleted = true; //only need to do this once
						OnAnimationsCompleted();
						return;
					}
				}

				bool finished = m_CurrentAnim.IsFinished();
				if (finished)
				{
					if (m_CurrentAnim != null)
					{
						m_CurrentAnim.OnEnd();
						m_CurrentAnim = null;
					}
				}
				else
				{
					m_CurrentAnim.OnUpdate();
				}
			}
		}

		public static void Hide()
		{
			Close();
		}

		/// <summary>
		/// Only acts while a rematch popup is open.
		/// </summary>
		public void OppDeclinedRematch()
		{
			if (m_ActivityPopup != null)
			{
				m_ActivityPopup.Failure();
			}
		}

		public void OppAcceptedRematch()
		{
			_Cleanup();

		}

		/// <summary>
		/// Stops audio coroutines and fades the music to full over 0.5 s. When a queue exists, it
		/// cancels all LeanTween tweens, not only this menu's, and clears the queue. Finally it
		/// destroys every mission bar.
		/// </summary>
		private void _Cleanup()
		{
			//Stop victory sound
			AudioSystem.Instance.StopAllCoroutines();
			AudioSystem.Instance.FadeMusicToValue(1f, 0.5f);


			m_ActivityPopup = null;
			if (m_AnimationQueue != null)
			{
				LeanTween.cancelAll();
				m_AnimationQueue.Clear();
			}

			for (int i = 0; i < m_MissionProgressList.Count; i++)
			{
				Destroy(m_MissionProgressList[i].gameObject);
			}
			m_MissionProgressList.Clear();
		}

		/// <summary>
		/// Friend-invite games cancel matchmaking before cleanup.
		/// </summary>
		public void OnMainMenuClicked()
		{
			if (m_Game.GameModifiers.Variation == EVariation.InviteFriend)
			{
				GameSparksService.Instance.gsChallengesHandler.CancelMatchmaking();
			}

			_Cleanup();

			//make sure main menu is initiated 
			MenuManager.Instance.ResetToMainMenu();
		}

		/// <summary>
		/// An AI rematch cleans up and goes straight to the head-to-head menu. Otherwise it shows a
		/// waiting popup and sends a rematch request, and OppAcceptedRematch or OppDeclinedRematch
		/// handle the reply.
		/// </summary>
		public void OnRematchClicked()
		{

			if (m_Game.GameModifiers.Variation == EVariation.VsAI)
			{
				_Cleanup();
				_GotoHeadToHeadMenu();
			}
			else
			{
				ActivityPopup.ActivityArgs activityPopupArgs = new ActivityPopup.ActivityArgs(string.Empty, string.Empty, "Waiting for opponent", "Waiting for opponent", "Success", "Opponent declined the rematch", "Timed out", 10f);
				m_ActivityPopup = Popup<ActivityPopup>.Show(activityPopupArgs) as ActivityPopup;

				m_ActivityPopup.OnCancel += _OnRematchCanceled;
				m_ActivityPopup.StartActivity();
				GameSparksService.Instance.gsChallengesHandler.RematchFriend(m_Game.OpponentInfo.Id, m_Game.GameModifiers.GameMode, m_Game.arenaId, _RematchCallback);
			}

			AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("RestartGame"));
		}

		/// <summary>
		/// Unsubscribes itself so a later popup does not call it twice.
		/// </summary>
		void _OnRematchCanceled()
		{
			m_ActivityPopup.OnCancel -= _OnRematchCanceled;
			Popup<ActivityPopup>.Hide(MenuAnimator.EAnimation.NoOverride);
			m_ActivityPopup = null;
		}

		private void _RematchCallback(int arg1, GSData arg2)
		{
		}

		/// <summary>
		/// Rebuilds menu args from the finished game so the head-to-head menu reopens with the same
		/// commanders, mode, arena, variation, opponent and turn time, marked as a rematch. The
		/// arena background is set before the menu is shown.
		/// </summary>
		private void _GotoHeadToHeadMenu()
		{
			MenuManager.Instance.ResetToMenu<HeadToHeadMenu>();

			MenuArgs args = new MenuArgs();
			args.SelectedCommanderId = m_Game.GetLocalPlayer().commanderId;
			args.SelectedGameMode = m_Game.GameModifiers.GameMode;
			args.SelectedArenaId = m_Game.GetLocalPlayer().ArenaDescId;
			args.SelectedVariation = m_Game.GameModifiers.Variation;
			args.SelectedOpponentCommanderId = m_Game.GetOpponentForPlayer(m_Game.GetLocalPlayer().playerId).commanderId;
			args.OpponentInfo = m_Game.OpponentInfo;
			args.TurnTime = m_Game.matchTimer.maxTime;
			args.IsRematch = true;

			GameController.Instance.SetArenaBackground(args.SelectedArenaId, true);

			HeadToHeadMenu.Show(args);
		}
			
		/// <summary>
		/// Back is ignored while any reward step is queued or running.
		/// </summary>
		public override void OnBackPressed()
		{
			if (m_AnimationQueue != null && m_AnimationQueue.Count == 0 && m_CurrentAnim == null)
			{
				OnMainMenuClicked();
			}
		}
	}
}
