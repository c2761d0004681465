/*
 * Builds the torpedo feedback: first the energy spend, then a sequence of sound, a 0.5 s wait, the
 * torpedo travel animation, per-cell attack feedback and hit point loss. FeedbackTorpedoShape
 * instantiates the torpedo and works out its start point, end point and travel distance from the
 * action's direction. FeedbackTorpedoDiving then chains LeanTween callbacks (fade in, travel, fade
 * out) and is finished only when the last callback destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Audio;
using Battleship.UI;
using FENLEREN;
using Battleship.View;
using Battleship.Feedback;

namespace Battleship 
{
	public class FeedbackTorpedo: FeedbackList
	{
		private Game 						m_Game;
		
		private ActionTorpedo				m_Action;
		
		private int 						m_PlayerEnergy;
		
		private int 						m_OpponentEnergy;
		
		private int							m_Cost;
		

		public FeedbackTorpedo(Game game, ActionTorpedo action, int playerEnergyBeforeAction, int opponentEnergyBeforeAction, int actionCost)
		{
			m_Game = game;
			m_Action = action;
			m_PlayerEnergy = playerEnergyBeforeAction;
			m_OpponentEnergy = opponentEnergyBeforeAction;
			m_Cost = actionCost;

			
			FeedbackQueue feedbackSequence = new FeedbackQueue();

			/* Torpedo sound			*/
			feedbackSequence.Add (new FeedbackSoundEffect (EAudioFile.SoundFiringTorpedo, true));


			feedbackSequence.Add(new FeedbackWait(0.5f));
			feedbackSequence.Add(new FeedbackTorpedoShape(m_Game, m_Action));


			int shipHits = 0;

			GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Action.playerId);
			Grid grid = opponent.grid;
			
			// The running energy total rises by one per HIT cell in coordinate order and is passed
			// to each cell feedback.
			int cumulativeEnergy = m_OpponentEnergy;


			FeedbackList typingList = new FeedbackList();

			for (int i = 0; i < m_Action.m_AttackedCoords.Length; i++)
			{
				Cell.State state = grid [m_Action.m_AttackedCoords [i]].state;
				
				if (state == Cell.State.HIT)
				{
					cumulativeEnergy += 1;
					shipHits += 1;
				}

				FeedbackQueue subQueue = new FeedbackQueue();
				subQueue.Add(new FeedbackWait(0.15f * i));
				subQueue.Add(new FeedbackCellAttacked(game, m_Action.playerId, m_Action.m_AttackedCoords [i], m_Action.m_PreviousCellStates [i], cumulativeEnergy));

				// The reaction and banner are delayed by the last cell's wait. With 4 cells both
				// wait 0.45 s, in step with the final cell's animation.
				if (i == m_Action.m_AttackedCoords.Length - 1)
				{
					typingList.Add(new FeedbackReaction(m_Game, shipHits > 0, 0.15f * i, 1));
					typingList.Add(new FeedbackShotBanner(m_Game, shipHits > 0, 0.15f * i));
				}

				typingList.Add(subQueue);

			}

			feedbackSequence.Add(typingList);

			if (shipHits > 0)
			{
				feedbackSequence.Add(new FeedbackLoseHitPoints(m_Game, opponent, shipHits));
			}

			//add lose energy
			Add(new FeedbackSpendEnergy(game, action.playerId, m_PlayerEnergy , m_Cost));

			Add(feedbackSequence);
		}

		public override void OnStart()
		{
			m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action, true);
			base.OnStart ();
		}
		

		private class FeedbackTorpedoShape : FeedbackList
		{	
			private Game 								m_Game;
			
			private ActionTorpedo						m_Action;
			

			private Coord[] 							m_AttackedCoords;

			public FeedbackTorpedoShape(Game game, ActionTorpedo action)
			{
				m_Game = game;
				m_Action = action;

				m_AttackedCoords = m_Action.m_AttackedCoords;

				Grid opponentGrid = m_Game.GetOpponentForPlayer (m_Action.playerId).grid;
			}
			
			public override void OnStart()
			{
				GameObject obj = Resources.Load<GameObject>("Textures/GridAttachments/AnimPrefabs/Torpedo");
				UIGridView gridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;
				obj = GameObject.Instantiate<GameObject>(obj, gridView.m_TopLayer);

				// This base scale is later tripled in FeedbackTorpedoDiving.OnStart.
				obj.transform.localScale = new Vector3(2.6666667f, 2.3333333f, 1);

				Vector2 target, finalPos;
			
				Grid opponentGrid = m_Game.GetOpponentForPlayer(m_Action.playerId).grid;
				// The longer grid side, times the cell size, sets the maximum travel distance that
				// scales the animation time. A 10 by 8 grid gives 10.
				int maxLength = (opponentGrid.bounds.h > opponentGrid.bounds.w) ? opponentGrid.bounds.h : opponentGrid.bounds.w;

				Vector2 horDir = new Vector2(m_Action.m_Direction.x, m_Action.m_Direction.y);
				int direction = 1;

				// The torpedo travels from the first attacked cell toward the last one.
				target = gridView.GetPositionForCoordinate(m_Action.m_AttackedCoords[0]);

				finalPos = gridView.GetPositionForCoordinate(m_Action.m_AttackedCoords[m_Action.m_AttackedCoords.Length - 1]);

				


				float halfFactor = 2;
				float distance;
				Vector2 offset;

				// For horizontal travel, the start moves back two cells against the direction.
				// With cellSize 50 and direction 1, target.x drops by 100.
				if (horDir.x != 0)
				{
					float percent = 0.333333333333f;
					float p = percent * m_AttackedCoords.Length * gridView.cellSize;
					direction = (horDir.x > 0) ? 1 : -1;
					target.x -= (gridView.cellSize * direction * halfFactor);
					offset = new Vector2(p ,0) * direction;

					distance = Mathf.Abs(finalPos.x - target.x);
				}
				else
				{
					float percent = -0.25f;
					float p = percent * m_AttackedCoords.Length * gridView.cellSize;
					
					direction = (horDir.y > 0) ? 1 : -1;
					// For vertical travel, the start moves two cells along the sign of the
					// direction, which is the opposite sign rule from the horizontal branch.
					target.y += (gridView.cellSize * direction * halfFactor);
					offset = new Vector2(0 , p) * direction;

					distance = Mathf.Abs(finalPos.y - target.y);
				}

				
				bool hasHit = _HasHit(gridView);
				
				// The shifted start becomes the tween's origin and the last cell's position its
				// destination.
				Add(new FeedbackTorpedoDiving(obj, target, finalPos, horDir, maxLength * gridView.cellSize, distance, hasHit));
				
				base.OnStart();
			}

			private bool _HasHit(UIGridView gridView)
			{
				Cell cell = gridView.GetCellByCoordinate(m_AttackedCoords[m_AttackedCoords.Length - 1]).data;
				Cell.State previousState = m_Action.m_PreviousCellStates[m_AttackedCoords.Length - 1];
				
				// A hit counts only if the last cell was UNATTACKED, SHIELD or BROKEN_SHIELD
				// before and is HIT now.
				bool wasValid = previousState == Cell.State.UNATTACKED || previousState == Cell.State.SHIELD || previousState == Cell.State.BROKEN_SHIELD;
				bool isNowHit = cell.state == Cell.State.HIT;
				
				return (wasValid && isNowHit);
			}
		}

		private class FeedbackTorpedoDiving : Battleship.Feedback.IFeedback
		{
			private float 								m_TorpedoMaxAlpha = 0.7f;

			private GameObject							m_Object;
			
			private Vector2								m_From;
			
			private Vector2								m_Target;

			private Vector2 							m_Dir;

			private bool								m_Finished;

			private float 								m_AnimTotalSize;

			private float 								m_MidAnimTime;

			private float								m_FirstAnimTime;

			private float 								m_ThirdAnimTime;

			private bool 								m_hasHit;
		
			private CanvasGroup							m_CanvasGroup;


			public FeedbackTorpedoDiving(GameObject obj, Vector2 from, Vector2 target, Vector2 dir, float maxDistance, float distance, bool hasHit)
			{
				m_Object = obj;
				m_Dir = dir;
				m_From = from;
				m_Target = target;

				m_Finished = false;
				// Travel time scales with distance over the maximum distance. For distance 300 and
				// maximum 500: total 1.8, middle 0.9, first and third 0.225 each.
				m_AnimTotalSize = 3 * distance/maxDistance;

				m_MidAnimTime = m_AnimTotalSize / 2;
				m_FirstAnimTime = m_AnimTotalSize / 8;
				m_ThirdAnimTime = m_FirstAnimTime;

				m_hasHit = hasHit;

				m_CanvasGroup = m_Object.GetComponent<CanvasGroup>();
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
                // Alpha starts at 0 so the first tween can fade the torpedo in.
                m_CanvasGroup.alpha = 0;

                _SetTorpedoRotation();

				m_Object.transform.localScale *= 3;

				_FirstAnim();
			}

			/// <summary>
			/// Horizontal travel rotates by -90 degrees for positive x and 90 for negative x.
			/// Vertical travel rotates by 180 for positive y and 0 otherwise.
			/// </summary>
			private void _SetTorpedoRotation()
			{
				Vector2 torpedoDir = m_Dir;
				
				if (torpedoDir.x != 0)
				{
					int dir = (torpedoDir.x > 0) ? 1 : -1;
					m_Object.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-90*dir));
				}
				else
				{
					int dir = (torpedoDir.y > 0) ? 1 : 0;;
					m_Object.transform.localRotation = Quaternion.Euler(new Vector3(0,0,180*dir));
				}
			}

			private void _FirstAnim()
			{
				var img = m_Object.GetComponentInChildren<Image>();

                Color color = img.color;

				m_Object.transform.localPosition = m_From;

				// This move targets the position just set, so it acts as a timed pause while alpha
				// rises from 0 to 1. Its completion starts the travel.
				LeanTween.moveLocal(m_Object, (Vector3)m_From, m_FirstAnimTime).setOnComplete(_SecondAnim);
                LeanTween.value(m_Object, 0, 1, m_FirstAnimTime).setOnUpdate((float dt) =>
                {
                    TorpedoColorUpdate(dt);
                });

			}

			private void _SecondAnim()
			{
				// Travels to the last cell over the middle time, then starts the fade out.
				LeanTween.moveLocal(m_Object, (Vector3)m_Target, m_MidAnimTime).setOnComplete(_ThirdAnim);
			}

			private void _ThirdAnim()
			{
				if (!m_hasHit) LeanTween.moveLocal(m_Object, (Vector3)m_Target, m_ThirdAnimTime);

				// Fades from the maximum alpha to 0 over the third time. Its completion ends the
				// animation.
				LeanTween.value(m_Object, m_TorpedoMaxAlpha, 0, m_ThirdAnimTime).setOnUpdate((float dt) =>
				{
                    TorpedoColorUpdate(dt);
                }).setOnComplete(_EndAnim);
			}

            void TorpedoColorUpdate(float dt)
            {
                m_CanvasGroup.alpha = dt;
            }

			private void _EndAnim()
			{
				// IsFinished becomes true only here, so the containing sequence waits for the fade
				// out to complete.
				m_Finished = true;
				GameObject.Destroy(m_Object);
			}
			
			public void OnUpdate()
			{
				
			}
		}
	}
}
