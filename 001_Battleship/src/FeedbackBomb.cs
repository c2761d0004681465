/*
 * Builds the feedback for two area attacks, bomb and bombardment. Each constructor reads the
 * opponent grid once to count hits and to build staggered cell reveals with a running energy
 * value. These go into a queue behind a drop animation, followed by the hit-point loss. Energy
 * spending, the reaction and the banner sit beside that queue, with a 0.85 s delay. The nested
 * drop classes spawn their prefab only when started, since they need the grid view's positions.
 */
using System;
using Battleship.Data;
using UnityEngine;
using Battleship.View;
using Battleship.Feedback;

namespace Battleship
{
	public class FeedbackBomb : FeedbackList
	{
		Game m_Game;
		Battleship.Data.Action.ActionBomb m_Action;
		
		private int m_PlayerEnergy;
		private int m_OpponentEnergy;
		private int m_Cost;
		
		public FeedbackBomb(Game game, Battleship.Data.Action.ActionBomb action, int playerEnergyBeforeAction, int opponentEnergyBeforeAction, int actionCost)
		{
			m_Game = game;
			m_Action = action;
			m_PlayerEnergy = playerEnergyBeforeAction;
			m_OpponentEnergy = opponentEnergyBeforeAction;
			m_Cost = actionCost;

			// The drop animation is first in this queue, so the cell reveals and the hit loss
			// follow it.
			FeedbackQueue bomb = new FeedbackQueue ();
			bomb.Add (new FeedbackBombDrop (game, m_Action));
			int[] shuffledIndexes = Utils.RandomisedIndexArray(m_Action.m_AttackedCoords.Length);

			FeedbackList cellFeedbacks = new FeedbackList ();
			int hitCount = 0;

			GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Action.playerId);
			Grid gridOpponent = opponent.grid;
			var currentOpponentEnergy = m_OpponentEnergy;

			// The loop counts fresh hits and energy on the cell shown at shuffledIndexes[i], so
			// each energy value belongs to the cell displayed.
			for( int i=0;i<m_Action.m_AttackedCoords.Length; i++)
			{
				int j = shuffledIndexes [i];
				var cell = gridOpponent[m_Action.m_AttackedCoords[j]];

				var cellState = cell.state;
				if ( cellState == Cell.State.HIT && m_Action.m_PreviousCellStates[j] != Cell.State.HIT )
				{
					currentOpponentEnergy += 1;
					hitCount += 1;
				}
				
				FeedbackQueue queue = new FeedbackQueue();
				// Delays grow by 0.1 s per shuffled step, not per coordinate index.
				queue.Add(new FeedbackWait(0.1f*i));
                queue.Add(new FeedbackCellAttacked(game, m_Action.playerId, m_Action.m_AttackedCoords[j],
                    m_Action.m_PreviousCellStates[j], currentOpponentEnergy));
				
				cellFeedbacks.Add(queue);
			}
			bomb.Add (cellFeedbacks);
			if (hitCount > 0)
			{
				bomb.Add(new FeedbackLoseHitPoints(m_Game, opponent, hitCount));
			}
			// The banner and reaction use hitCount from the whole loop, so any new hit among the
			// attacked cells makes them show a hit.
			Add (new FeedbackSpendEnergy (game, action.playerId, m_PlayerEnergy, m_Cost));
			Add (bomb);
			Add (new FeedbackShotBanner (m_Game, hitCount > 0, 0.85f));
			Add (new FeedbackReaction (m_Game, hitCount > 0, 0.85f));
		}
		
		public override void OnStart()
		{
			m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action);
			base.OnStart ();
		}

		/// <summary>
		/// Places the bomb prefab at the mean screen position of all attacked cells and adds its
		/// FeedbackAnimator as a child.
		/// </summary>
		class FeedbackBombDrop : FeedbackQueue {
			Game m_Game;
			Battleship.Data.Action.ActionBomb m_Action;
			
			public FeedbackBombDrop(Game game, Battleship.Data.Action.ActionBomb action)
			{
				m_Game = game;
				m_Action = action;
			}
			
			public override void OnStart ()
			{
				var uiGridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;
				Battleship.Audio.AudioSystem.Instance.PlayAudioFile(Audio.EAudioFile.SoundFiringBomb);
				var numberOfCoords = m_Action.m_AttackedCoords.Length;
				float posX = 0f;
				float posY = 0f;
				for (int i = 0; i < numberOfCoords; ++i)
				{
					var coordPosition = uiGridView.GetPositionForCoordinate(m_Action.m_AttackedCoords[i]);
					posX += coordPosition.x;
					posY += coordPosition.y;
				}

				// This is the average of the summed positions. For example, cells at (0,0) and
				// (100,40) give (50,20).
				var tempposX = posX / numberOfCoords;
				var tempposY = posY / numberOfCoords;
				var finalPosition = new Vector2(tempposX , tempposY);
				
				var obj = Resources.Load<GameObject> ("Textures/GridAttachments/AnimPrefabs/Bomb");
				obj = (GameObject)MonoBehaviour.Instantiate (obj, uiGridView.m_TopLayer);
				obj.transform.localPosition = finalPosition;
				Animator anim = obj.GetComponent<Animator>();
				// The animator is set up only when the prefab has none; otherwise the existing
				// settings stand.
				var feedbackanimator = anim.GetComponent<FeedbackAnimator> () ;
				if (feedbackanimator == null) {
					feedbackanimator = anim.gameObject.AddComponent<FeedbackAnimator> ();
					feedbackanimator.SetAnimName ("BombAnimation");
					feedbackanimator.SetReturnToPool (false);
				}
				Add(feedbackanimator);
				
				base.OnStart ();
			}
		}
	}

	
	
	/// <summary>
	/// Bombardment builds the same structure as FeedbackBomb, with a different drop animation. Its
	/// hit test counts every target cell in HIT state, without checking the previous state.
	/// </summary>
	public class FeedbackBombardment : FeedbackList
	{
		Game m_Game;
		Battleship.Data.Action.ActionBombardment m_Action;
		
		private int m_PlayerEnergy;
		private int m_OpponentEnergy;
		private int m_Cost;
		
		public FeedbackBombardment(Game game, Battleship.Data.Action.ActionBombardment action, int playerEnergyBeforeAction, int opponentEnergyBeforeAction, int actionCost)
		{
			m_Game = game;
			m_Action = action;
			m_PlayerEnergy = playerEnergyBeforeAction;
			m_OpponentEnergy = opponentEnergyBeforeAction;
			m_Cost = actionCost;

			// The queue holds the drop, then all cell reveals, then the hit loss if any.
			FeedbackQueue bombardends = new FeedbackQueue();
			bombardends.Add (new FeedbackBombardmentDrop(game, m_Action));
			int[] shuffledIndexes = Utils.RandomisedIndexArray(m_Action.m_TargetCoords.Length);

			FeedbackList cellFeedbacks = new FeedbackList ();
			int hitCount = 0;

			GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Action.playerId);
			Grid gridOpponent = opponent.grid;
			var currentOpponentEnergy = m_OpponentEnergy;

			// Same pattern as FeedbackBomb: counting on the cell shown at shuffledIndexes[i].
			for( int i=0;i<m_Action.m_TargetCoords.Length; i++)
			{
				int j = shuffledIndexes [i];
				var cell = gridOpponent[m_Action.m_TargetCoords[j]];

				var cellState = cell.state;
				if ( cellState == Cell.State.HIT )
				{
					currentOpponentEnergy += 1;
					hitCount += 1;
				}

				FeedbackQueue queue = new FeedbackQueue();
				queue.Add(new FeedbackWait(0.1f*i));
                queue.Add(new FeedbackCellAttacked(game, m_Action.playerId, m_Action.m_TargetCoords[j],
                    m_Action.m_PreviousCellStates[j], currentOpponentEnergy));
				
				cellFeedbacks.Add(queue);
			}

			bombardends.Add (cellFeedbacks);

			if (hitCount > 0)
			{
				bombardends.Add(new FeedbackLoseHitPoints(m_Game, opponent, hitCount));
			}

			Add (new FeedbackSpendEnergy (game, action.playerId, m_PlayerEnergy, m_Cost));
			Add (bombardends);
			// Here the reaction is added before the banner, the reverse of FeedbackBomb's order.
			// Both use the same 0.85 s delay.
			Add (new FeedbackReaction (m_Game, hitCount > 0, 0.85f));
			Add (new FeedbackShotBanner (m_Game, hitCount > 0, 0.85f));
		}
		
		public override void OnStart()
		{
			m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action);
			base.OnStart ();
		}

		/// <summary>
		/// Spawns the bombardment prefab relative to the action's centre coordinate, scaled 1.3 in
		/// x and y.
		/// </summary>
		class FeedbackBombardmentDrop : FeedbackQueue {
			Game m_Game;
			Battleship.Data.Action.ActionBombardment m_Action;
			
			public FeedbackBombardmentDrop(Game game, Battleship.Data.Action.ActionBombardment action)
			{
				m_Game = game;
				m_Action = action;
			}
			public override void OnStart ()
			{
				var uiGridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;
				Battleship.Audio.AudioSystem.Instance.PlayAudioFile(Audio.EAudioFile.SoundFiringBombardment);
				var coord = m_Action.m_CenterCoord;
				// The position is taken from the cell two rows off the centre (Coord offset 0,
				// -2), then raised by a third of a cell.
				var pos = uiGridView.GetPositionForCoordinate(coord + new Coord(0,-2));
				pos = pos + new Vector2(0, uiGridView.cellSize/3);
				var obj = Resources.Load<GameObject> ("Textures/GridAttachments/AnimPrefabs/Bombardment");
				obj = (GameObject)MonoBehaviour.Instantiate (obj, uiGridView.m_TopLayer);
				obj.transform.localPosition = pos;
				obj.transform.localScale = new Vector3 (1.3f, 1.3f, 1f);
				Animator anim = obj.GetComponent<Animator>();
				var feedbackanimator = anim.GetComponent<FeedbackAnimator> () ;
				if (feedbackanimator == null)
				{
					feedbackanimator = anim.gameObject.AddComponent<FeedbackAnimator> ();
					feedbackanimator.SetAnimName("BombardmentAnimation");
					feedbackanimator.SetReturnToPool(false);
				}
				Add(feedbackanimator);
				base.OnStart ();
			}
		}
	}
}
