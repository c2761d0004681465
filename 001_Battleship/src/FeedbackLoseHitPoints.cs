/*
 * Animates lost hit points on a player banner. FeedbackLoseHitPoints picks the local or opponent
 * banner, pulses its glow along a bounce curve for 0.75 s, and runs one FeedbackHitPointLost per
 * lost segment inside a FeedbackList. It reports finished immediately, so a
 * FeedbackLoseHitPointsWrapper on the glow object calls its OnUpdate each frame until the segments
 * are done, then the hidden banner is refreshed. Each segment waits its delay, plays an explosion,
 * and turns to the inactive colour halfway through it.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.View;
using Battleship.Feedback;
using Battleship.UI;
using UnityEngine;
using UnityEngine.UI;
using Battleship.View.Grid;
using FENLEREN;

namespace Battleship
{
	public class FeedbackHitPointLost : IFeedback
	{
		private Image m_Segment;
		private Animator m_ExplosionAnimation;

		private Color m_StartColor;
		private Color m_FinalColor;

		private float m_Delay;

		private bool m_Finished;

		public FeedbackHitPointLost(Image segment, Color startColor, Color finalColor, GameObject explosionAnimationPrefab, float delay)
		{
			m_Segment = segment;
			m_FinalColor = finalColor;
			m_StartColor = startColor;

			// The explosion is created disabled as a child of the segment and destroyed in OnEnd.
			m_ExplosionAnimation = Utils.InstantiateDisabled<Animator>(explosionAnimationPrefab, segment.transform);

			m_Delay = delay;
		}

		public bool IsFinished()
		{
			return m_Finished;
		}

		public void OnEnd()
		{
			if (m_ExplosionAnimation != null)
			{
				Object.Destroy(m_ExplosionAnimation.gameObject);
			}
		}

		public void OnStart()
		{
			m_Segment.color = m_StartColor;

			FENLEREN.Utils.CoroutineExecutor.Instance.DelayedExecute(() =>
			{
				m_ExplosionAnimation.gameObject.SetActive(true);
				m_ExplosionAnimation.Play("Play", 0, 0f);
			}, m_Delay);
		}

		public void OnUpdate()
		{
			// Until the delayed call enables the animator it is not initialized, so the segment
			// keeps its start colour and the step stays unfinished.
			if (!m_ExplosionAnimation.isInitialized)
			{
				m_Segment.color = m_StartColor;
				return;
			}

			AnimatorStateInfo stateInfo = m_ExplosionAnimation.GetCurrentAnimatorStateInfo(0);

			// While the state is playing and short of its end, the colour switches once past the
			// halfway point; at normalizedTime 1 or more, or with zero speed, the segment is
			// finished.
			if(stateInfo.speed > 0f && stateInfo.normalizedTime < 1f)
			{
			    if( stateInfo.normalizedTime > 0.5f )
    		       m_Segment.color = m_FinalColor;

				m_Finished = false;
			}
			else
			{
				m_Finished = true;
			}
		}
	}

	public class FeedbackLoseHitPoints : IFeedback
	{
		private Game m_Game;
		private GamePlayer m_Player;
		private int m_Hits;

		private AnimationCurve m_AnimationCurve;

		private PlayerBanner m_PlayerBanner;
		private FeedbackList m_SegmentFeedbackList;
		private FeedbackLoseHitPointsWrapper m_Wrapper;

		private bool m_Finished;
		private float m_Delay = 0.1f;

		public FeedbackLoseHitPoints(Game game, GamePlayer player, int hits)
		{
			m_Game = game;
			m_Player = player;
			m_Hits = hits;
			m_PlayerBanner = player.playerId == game.GetLocalPlayer().playerId ? 
								game.UIGameView.PlayerView.currentPlayerBanner : 
								game.UIGameView.OpponentView.currentOpponentBanner;
			m_AnimationCurve = Utils.GetAnimationCurveBounceHPGlow();

			m_Wrapper = m_PlayerBanner.HitPointGlow.gameObject.GetComponent<FeedbackLoseHitPointsWrapper>();
			if (m_Wrapper == null)
			{
				m_Wrapper = m_PlayerBanner.HitPointGlow.gameObject.AddComponent<FeedbackLoseHitPointsWrapper>();
			}
		}

		public bool IsFinished()
		{
			return true;
		}

		public void OnEnd()
		{
		}

		public void OnStart()
		{
			GameObject prefab = ResourceManager.LoadAnimation("HitPointExplosion");
			// At least m_Hits segments must come back; null stops here, leaving no segment list
			// and no glow.
			Image[] segments = m_PlayerBanner.LifeBar.GetLastSegments(m_Hits);

			if(segments == null)
				return;

			m_SegmentFeedbackList = new FeedbackList();
			for(int i=0; i<m_Hits; i++)
			{
				// Delays stagger by 0.1 s per segment, so with 3 hits the explosions start at 0,
				// 0.1 and 0.2 s.
				m_SegmentFeedbackList.Add (new FeedbackHitPointLost(segments[i], m_PlayerBanner.LifeBar.ActiveColor, m_PlayerBanner.LifeBar.InactiveColor, prefab, m_Delay * i) );
			}

			m_PlayerBanner.HitPointGlow.gameObject.SetActive(true);
			LeanTween.value(m_PlayerBanner.gameObject,0f, 1f, 0.75f)
				.setOnUpdate((float dt) =>
				{
					m_PlayerBanner.HitPointGlow.transform.localScale = (Vector3.one * m_AnimationCurve.Evaluate(dt)); 
				})
				.setOnComplete(() =>
				{
					m_PlayerBanner.HitPointGlow.gameObject.SetActive(false);
					m_Finished = true;
				});
				
			if(m_SegmentFeedbackList != null)
				m_SegmentFeedbackList.OnStart();
			
			// Registering with the wrapper makes its Update call OnUpdate every frame from here
			// on.
			m_Wrapper.feedback = this;
		}

		public void OnUpdate()
		{
			if (m_SegmentFeedbackList != null)
			{
				if (!m_SegmentFeedbackList.IsFinished())
				{
					m_SegmentFeedbackList.OnUpdate();
				}
				else
				{
					// Once every segment is done they are ended (explosions destroyed), the
					// matching hidden banner is refreshed, and the wrapper is released so the
					// per-frame updates stop.
					m_SegmentFeedbackList.OnEnd();
					
					if (m_Player.playerId == m_Game.GetLocalPlayer().playerId)
					{
						m_Game.UIGameView.PlayerView.hiddenPlayerBanner.Refresh(true);
					}
					else
					{
						m_Game.UIGameView.OpponentView.hiddenOpponentBanner.Refresh(true);
					}
					m_SegmentFeedbackList = null;
					m_Wrapper.feedback = null;
				}
			}
		}
	}

	/// <summary>
	/// Sits on the banner's glow object and forwards Unity's Update to the registered feedback,
	/// doing nothing while none is set.
	/// </summary>
	public class FeedbackLoseHitPointsWrapper : MonoBehaviour 
	{
		public FeedbackLoseHitPoints feedback { get; set; }

		void Update()
		{
			if (feedback != null)
			{
				feedback.OnUpdate();
			}
		}
	}
}
