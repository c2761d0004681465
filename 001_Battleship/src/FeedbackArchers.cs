/*
 * Builds the feedback for an archers action: energy spent, then an arrow animation at the centre
 * coordinate. The target cells are then revealed in random order, and hit points drop if any cell
 * is hit. The constructor reads the opponent grid once, in shuffled order, to count hits and pass
 * a running energy value to each cell reveal. OnStart pushes the action message before the
 * children start.
 */
using UnityEngine;
using Battleship.Data;
using Battleship.View;
using Battleship.Feedback;

namespace Battleship
{
	public class FeedbackArchers : FeedbackList
	{
		Game m_Game;
		Battleship.Data.Action.ActionArchers m_Action;
		
		private int m_PlayerEnergy;
		private int m_OpponentEnergy;
		private int m_Cost;
		
		public FeedbackArchers(Game game, Battleship.Data.Action.ActionArchers action, int playerEnergyBeforeAction, int opponentEnergyBeforeAction, int actionCost)
		{
			m_Game = game;
			m_Action = action;
			m_PlayerEnergy = playerEnergyBeforeAction;
			m_OpponentEnergy = opponentEnergyBeforeAction;
			m_Cost = actionCost;

			// This is a shuffled list of target indexes. Iteration i shows target j =
			// shuffledIndexes[i], so delays follow the shuffled order while coords and previous
			// states are read at j.
			int[] shuffledIndexes = Utils.RandomisedIndexArray(m_Action.m_TargetCoords.Length);
			FeedbackQueue archers = new FeedbackQueue (); 
			archers.Add (new FeedbackArchersDropOne (m_Game, m_Action));

			FeedbackList cellFeedbacks = new FeedbackList ();
			int hitCount = 0;

			GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Action.playerId);
			Grid gridOpponent = opponent.grid;
			var currentOpponentEnergy = m_OpponentEnergy;
			
			for( int i=0;i<shuffledIndexes.Length; i++)
			{
				var j = shuffledIndexes[i];
				var cell = gridOpponent[m_Action.m_TargetCoords[j]];

				var cellState = cell.state;
				// Every target cell now in HIT state adds one energy and one hit. The previous
				// state is not compared here, unlike the airstrike and bomb loops.
				if ( cellState == Cell.State.HIT )
				{
					currentOpponentEnergy += 1;
					hitCount += 1;
				}
				FeedbackQueue queue = new FeedbackQueue();
				queue.Add(new FeedbackWait(0.15f*i));
				// Only the last revealed cell's queue gets the reaction and banner. They go after
				// its wait, so hitCount already covers every target. With 4 targets, i = 3 and the
				// delay is 0.45.
				if (i == shuffledIndexes.Length - 1)
				{
					queue.Add(new FeedbackReaction(m_Game, hitCount > 0, 0.15f*i));
					queue.Add(new FeedbackShotBanner(m_Game, hitCount > 0, 0.15f * i));
				}
                queue.Add(new FeedbackCellAttacked(game, m_Action.playerId, m_Action.m_TargetCoords[j],
                    m_Action.m_PreviousCellStates[j], currentOpponentEnergy));
				
				cellFeedbacks.Add(queue);
			}
			// Energy spending is added to this list directly. The cell reveals and hit loss sit
			// behind the arrow drop in their own entries.
			Add (new FeedbackSpendEnergy (game, action.playerId, m_PlayerEnergy, m_Cost));
			archers.Add (cellFeedbacks);
			Add (archers);
            if (hitCount > 0)
            {
                Add(new FeedbackLoseHitPoints(m_Game, opponent, hitCount));
            }
		}

		public override void OnStart()
		{
			m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action);
			base.OnStart ();
		}

		/// <summary>
		/// Spawns one arrow prefab half a cell above the centre coordinate on the opponent grid's
		/// top layer. It plays the firing sound and adds the arrow's FeedbackAnimator as its child.
		/// </summary>
		class FeedbackArchersDropOne : FeedbackQueue {
			Game m_Game;
			Battleship.Data.Action.ActionArchers m_Action;

			Battleship.Data.Coord m_Coords;

			public FeedbackArchersDropOne(Game game, Battleship.Data.Action.ActionArchers action)
			{
				m_Game = game;
				m_Action = action;
				m_Coords = action.m_CenterCoord ;
			}

			public override void OnStart ()
			{
				var uiGridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;
				Battleship.Audio.AudioSystem.Instance.PlayAudioFile(Audio.EAudioFile.SoundFiringArchers);
				var obj = Resources.Load<GameObject> ("Textures/GridAttachments/AnimPrefabs/Arrow");
				obj = (GameObject)MonoBehaviour.Instantiate (obj, uiGridView.m_TopLayer);
				Vector3 position = uiGridView.GetPositionForCoordinate (m_Coords);
				position = position + new Vector3 (0, uiGridView.cellSize / 2);
				obj.transform.localPosition = position;
				// All three axes are set to 53.3, which is 106.6 halved.
				obj.transform.localScale = new Vector3 (106.6f/2, 106.6f/2, 106.6f/2);
				Animator anim = obj.GetComponent<Animator> ();
				var feedbackanimator = anim.GetComponent<FeedbackAnimator> () ;
				// A FeedbackAnimator is added and set up only if the prefab lacks one. An existing
				// component keeps its own animation name and pool settings.
				if (feedbackanimator == null) {
					feedbackanimator = anim.gameObject.AddComponent<FeedbackAnimator> ();
					feedbackanimator.SetAnimName ("ArrowAnimation");
					// Not pooled, so with the default argument EndAnimation destroys the arrow.
					feedbackanimator.SetReturnToPool (false);
				}
				Add(feedbackanimator);
				base.OnStart ();
			}
		}

		/// <summary>
		/// Like FeedbackArchersDropOne, but places the arrow exactly on the target at the given
		/// index. It uses the projectile sound and no scale or offset.
		/// </summary>
		class FeedbackArchersDrop : FeedbackQueue {
			Game m_Game;
			Battleship.Data.Action.ActionArchers m_Action;

			Battleship.Data.Coord m_Coords;

			public FeedbackArchersDrop(Game game, Battleship.Data.Action.ActionArchers action, int index)
			{
				m_Game = game;
				m_Action = action;
				m_Coords = action.m_TargetCoords[index];
			}
			
			public override void OnStart ()
			{
				var uiGridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;
				Battleship.Audio.AudioSystem.Instance.PlayAudioFile(Audio.EAudioFile.SoundFiringProjectiles);
				var obj = Resources.Load<GameObject> ("Textures/GridAttachments/AnimPrefabs/Arrow");
				obj = (GameObject)MonoBehaviour.Instantiate (obj, uiGridView.m_TopLayer);
				obj.transform.localPosition = uiGridView.GetPositionForCoordinate(m_Coords);
				Animator anim = obj.GetComponent<Animator> ();
				var feedbackanimator = anim.GetComponent<FeedbackAnimator> () ;
				if (feedbackanimator == null) {
					feedbackanimator = anim.gameObject.AddComponent<FeedbackAnimator> ();
					feedbackanimator.SetAnimName ("ArrowAnimation");
					feedbackanimator.SetReturnToPool (false);
				}
				Add(feedbackanimator);
				base.OnStart ();
			}
		}
	}
}
