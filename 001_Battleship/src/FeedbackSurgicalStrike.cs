/*
 * Builds the surgical strike feedback: first the energy spend, then a sequence of the drop
 * animation, reaction, shot banner, one delayed attack feedback per struck cell, and hit point
 * loss when any cell became HIT. The nested FeedbackSurgicalDrop places the strike animation at
 * the centre of the struck cells.
 */
using UnityEngine;
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.UI;
using Battleship.View;
using FENLEREN;
using FENLEREN.Debugging;
using FENLEREN.Utils;
using Battleship.Feedback;

namespace Battleship
{
	public class FeedbackSurgicalStrike : FeedbackQueue
	{
		private Game 							m_Game;

		private ActionSurgicalStrike 			m_Action;

		private int 							m_PlayerEnergy;

		private int 							m_OpponentEnergy;

		private int 							m_Cost;

		public FeedbackSurgicalStrike(Game game, ActionSurgicalStrike action, int playerEnergyBeforeAction, int opponentEnergyBeforeAction, int actionCost)
		{
			m_Game = game;
			m_Action = action;
			m_PlayerEnergy = playerEnergyBeforeAction;
			m_OpponentEnergy = opponentEnergyBeforeAction;
			m_Cost = actionCost;

			FeedbackQueue feedbackSequence = new FeedbackQueue();
			feedbackSequence.Add(new FeedbackSurgicalDrop(game, m_Action));

			// Coordinate 0 always plays first. The rest follow the order in this array, each entry
			// shifted by one to skip index 0, so the array needs at least Length - 1 entries.
			int[] indexes = Utils.RandomisedIndexArray (m_Action.m_AttackedCoords.Length - 1);
			FeedbackList typingList = new FeedbackList();

			int shipHits = 0;
			GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Action.playerId);
			Grid grid = opponent.grid;

			// The running total starts at the opponent's energy and rises by one per HIT cell in
			// play order. With energy 3 and hits on the second and fourth played cells, the cells
			// receive 3, 4, 4, 5.
			int cumulativeEnergy = m_OpponentEnergy;

			for (int i = 0; i < m_Action.m_AttackedCoords.Length; i++)
			{
				int index = (i == 0) ? 0 :  indexes[i - 1] + 1;
				// The current grid state decides whether a cell counts as a hit, while the state
				// before the strike is taken from the action and passed on.
				Cell.State state = grid [m_Action.m_AttackedCoords [index]].state;

				if (state == Cell.State.HIT)
				{
					cumulativeEnergy += 1;
					shipHits += 1;
				}

				FeedbackQueue subQueue = new FeedbackQueue();
				// Each cell waits 0.15 s times its play position before animating, for example 0.3
				// s for i = 2.
				subQueue.Add(new FeedbackWait(0.15f * i));
				subQueue.Add(new FeedbackCellAttacked(game, m_Action.playerId, m_Action.m_AttackedCoords [index], m_Action.m_PreviousCellStates [index],cumulativeEnergy));

				typingList.Add(subQueue);
			}

			// The reaction and banner are placed ahead of the cell list, so they come before the
			// per-cell animations in this sequence.
			feedbackSequence.Add(new FeedbackReaction(m_Game, shipHits > 0, 0.25f, 1));
			feedbackSequence.Add(new FeedbackShotBanner(m_Game, shipHits > 0));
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
			// Posts the action to the local player's feedback UI and plays the firing sound before
			// the queued children start.
			m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action, true);

			AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundFiringSurgicalStrike, false);
			base.OnStart ();
		}


		/// <summary>
		/// Loads and instantiates the strike animation on the opponent grid's top layer, then runs
		/// its animator as this queue's only child.
		/// </summary>
		private class FeedbackSurgicalDrop : FeedbackQueue
		{
			private Game 						m_Game;
			
			private ActionSurgicalStrike 		m_Action;

			public FeedbackSurgicalDrop(Game game, ActionSurgicalStrike action)
			{
				m_Game = game;
				m_Action = action;
			}
			
			public override void OnStart()
			{
				UIGridView gridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;
				int squareCount = m_Action.m_AttackedCoords.Length;
				
				// Positions are averaged per axis. Cells at (0,0) and (100,0) put the animation at
				// (50,0).
				float averageXPos = 0f;
				float averageYPos = 0f;
				for(int i = 0; i < squareCount; i++)
				{
					Vector2 targetPos = gridView.GetPositionForCoordinate(m_Action.m_AttackedCoords[i]);
					averageXPos += targetPos.x;
					averageYPos += targetPos.y;
				}

				float averageX = averageXPos/squareCount;
				float averageY = averageYPos/squareCount;
				Vector2 targetPosOffset = new Vector2(averageX, averageY);

				GameObject obj = Resources.Load<GameObject>("Textures/GridAttachments/AnimPrefabs/SurgicalStrike");
				obj = GameObject.Instantiate<GameObject>(obj, gridView.m_TopLayer);

				obj.transform.localPosition = targetPosOffset;

				Animator animator = obj.GetComponent<Animator>();

				// A FeedbackAnimator is added and configured only when the instance lacks one. Its
				// name and pool settings are set only in that case.
				FeedbackAnimator anim = animator.GetComponent<FeedbackAnimator>();
				if(anim == null)
				{
					anim = animator.gameObject.AddComponent<FeedbackAnimator>();
				
					anim.SetAnimName("SurgicalStrikeAnimation");
					anim.SetReturnToPool(false);
				}

				// The animator must be added before base.OnStart so the queue starts it.
				Add(anim);

				base.OnStart();
			}
		}
	}
}
