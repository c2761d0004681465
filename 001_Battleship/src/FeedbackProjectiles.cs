/*
 * Builds all the feedback for a projectiles action in its constructor. For each target cell, in
 * random order, it queues a staggered wait, a drop animation and a cell-attacked update. These
 * per-cell queues are grouped in one FeedbackList. While building, it keeps a running opponent
 * energy and a hit total taken from the opponent grid's cell states. The top-level list holds the
 * energy spend, the per-cell group and, when any cell is a hit, a hit-point loss. OnStart posts
 * the action message before starting the children.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Data.Logic;
using Battleship.Feedback;
using Battleship.UI;
using Battleship.View;
using Battleship.View.Grid;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship
{
    public class FeedbackProjectiles : FeedbackList
    {
        private Game m_Game;
        private ActionProjectiles m_Action;
        private int m_PlayerEnergy;
        private int m_OpponentEnergy;
        private int m_Cost;


        public FeedbackProjectiles(Game game, ActionProjectiles action, int playerEnergyBeforeAction, int opponentEnergyBeforeAction, int actionCost)
        {
            m_Game = game;
            m_Action = action;
            m_PlayerEnergy = playerEnergyBeforeAction;
            m_OpponentEnergy = opponentEnergyBeforeAction;
            m_Cost = actionCost;

            // The random order decides which cell goes first. i, the position in that order, sets
            // the delay, and currentCellIndex picks the coordinate and previous state.
            int[] randomIndexes = Utils.RandomisedIndexArray(m_Action.m_TargetCoords.Length);
            FeedbackList allCellFeedback = new FeedbackList();
            int totalHits = 0;


            GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Action.playerId);
            Grid grid = opponent.grid;
            int opponentEnergy = m_OpponentEnergy;

            for (int i = 0; i < randomIndexes.Length; ++i)
            {
                int currentCellIndex = randomIndexes[i];
                // Reads the cell state from the opponent grid at construction time. A HIT counts
                // toward totalHits and raises the energy passed to this cell's feedback.
                Cell.State currentCellState = grid[m_Action.m_TargetCoords[currentCellIndex]].state;
                if (currentCellState == Cell.State.HIT)
                {
                    // Running count: with starting energy 3 and hits on the first and third cells
                    // in the random order, the three cells get 4, 4 and 5.
                    ++opponentEnergy;
                    ++totalHits;
                }

                FeedbackQueue cellInOrderFeedback = new FeedbackQueue();
                // The wait grows with the order position: the fourth cell, i = 3, waits 0.45 s.
                cellInOrderFeedback.Add(new FeedbackWait(0.15f * i));

                // Only the last cell in the order adds the reaction and banner. By then totalHits
                // includes every cell, so hit or miss reflects the whole volley.
                if (i == randomIndexes.Length - 1)
                {
                    cellInOrderFeedback.Add(new FeedbackReaction(m_Game, totalHits > 0, 0.15f * i, 1.0f));
                    cellInOrderFeedback.Add(new FeedbackShotBanner(m_Game, totalHits > 0, 0.15f * i));
                }

                // Within a cell, the drop animation runs before the cell state update.
                FeedbackQueue dropAndStateChange = new FeedbackQueue();
                dropAndStateChange.Add(new FeedbackProjectilesDrop(m_Game, m_Action, currentCellIndex));
                dropAndStateChange.Add(new FeedbackCellAttacked(game, m_Action.playerId, m_Action.m_TargetCoords[currentCellIndex], m_Action.m_PreviousCellStates[currentCellIndex], opponentEnergy));

                cellInOrderFeedback.Add(dropAndStateChange);
                allCellFeedback.Add(cellInOrderFeedback);
            }

            Add(new FeedbackSpendEnergy(game, action.playerId, m_PlayerEnergy, m_Cost));
            Add(allCellFeedback);

            // The hit-point loss is added only when at least one cell was a hit, and it carries
            // the total count.
            if (totalHits > 0)
            {
                Add(new FeedbackLoseHitPoints(m_Game, opponent, totalHits));
            }
        }
        public override void OnStart()
        {
            m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action);
            base.OnStart();
        }

        /// <summary>
        /// Per-cell drop queue. In OnStart it spawns the Projectiles prefab on the attacked grid's
        /// top layer at the cell. It then adds the prefab's FeedbackAnimator as its only child
        /// before the base queue starts it.
        /// </summary>
        private class FeedbackProjectilesDrop : FeedbackQueue
        {
            private Game m_Game;
            private ActionProjectiles m_Action;
            private Coord m_Coords;
            
            public FeedbackProjectilesDrop(Game game, ActionProjectiles action, int index)
            {
                m_Game = game;
                m_Action = action;
                m_Coords = action.m_TargetCoords[index];

            }

            public override void OnStart()
            {
                UIGridView view = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;

                AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundFiringProjectiles);

                GameObject obj = Resources.Load<GameObject>("Textures/GridAttachments/AnimPrefabs/Projectiles");
                // Parented to the top layer first; the local position is set afterwards in that
                // layer's space.
                obj = MonoBehaviour.Instantiate(obj, view.m_TopLayer);
                obj.transform.localPosition = view.GetPositionForCoordinate(m_Coords);

                Animator animator = obj.GetComponent<Animator>();
                
                Feedback.FeedbackAnimator feedbackAnimator = animator.GetComponent<Feedback.FeedbackAnimator>();
                // Reuses an animator feedback already on the prefab with its own settings.
                // Otherwise it adds one that plays ProjectilesAnimation and does not return to a
                // pool.
                if (feedbackAnimator == null)
                {
                    feedbackAnimator = animator.gameObject.AddComponent<Feedback.FeedbackAnimator>();
                    feedbackAnimator.SetAnimName("ProjectilesAnimation");
                    feedbackAnimator.SetReturnToPool(false);
                }
                // Added in OnStart because the object exists only from here, and base.OnStart then
                // starts it as the first child.
                Add(feedbackAnimator);

                base.OnStart();
            }
        }


    }
}
