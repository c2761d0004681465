/*
 * Builds the feedback for a salvo action. It covers spending energy, one staggered drop animation
 * and cell result for each target coordinate in shuffled order, and a hit-points loss when any
 * target was hit. The constructor reads each target cell's current state on the opponent grid to
 * count hits and a running opponent energy total. The outer list holds the spend-energy step, a
 * nested list of per-shot queues, and the optional hit-points step. OnStart pushes the action
 * message to the local player's feedback UI before starting the children.
 */
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Feedback;
using Battleship.View;
using FENLEREN;
using UnityEngine;

namespace Battleship
{
    public class FeedbackSalvo : FeedbackList
    {
        /// <summary>
        /// Per-shot queue. It spawns the salvo animation prefab on the opponent grid's top layer at
        /// one target coordinate and plays it as its first step.
        /// </summary>
        private class FeedbackSalvoDrop: FeedbackQueue
        {
            Game m_Game;
            ActionSalvo m_Action;
            Coord m_Coords;

            public FeedbackSalvoDrop(Game game, ActionSalvo action, int index)
            {
                m_Game = game;
                m_Action = action;
                // The index selects an entry of m_TargetCoords and must be within its length.
                m_Coords = action.m_TargetCoords[index];
            }

            public override void OnStart()
            {
                UIGridView opponentGridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;

                Audio.AudioSystem.Instance.PlayAudioFile(Audio.EAudioFile.SoundFiringSalvo);

                GameObject prefab = Resources.Load<GameObject>("Textures/GridAttachments/AnimPrefabs/Salvo");
                prefab = GameObject.Instantiate(prefab, opponentGridView.m_TopLayer);

                prefab.transform.localPosition = opponentGridView.GetPositionForCoordinate(m_Coords);
                Animator animator = prefab.GetComponent<Animator>();
                FeedbackAnimator feedbackAnimator = animator.GetComponent<FeedbackAnimator>();
                // A FeedbackAnimator is added and configured only when the prefab has none.
                if (feedbackAnimator == null)
                {
                    feedbackAnimator = animator.gameObject.AddComponent<FeedbackAnimator>();
                    feedbackAnimator.SetAnimName("SalvoAnimation");
                    feedbackAnimator.SetReturnToPool(false, true);
                }

                // Added before base.OnStart so the queue starts with the animation as its step.
                Add(feedbackAnimator);

                base.OnStart();
            }
        }

        private Game m_Game;
        private ActionSalvo m_Action;
        private int m_PlayerEnergy;
        private int m_OpponentEnergy;
        private int m_Cost;

        public FeedbackSalvo(Game game, ActionSalvo action, int playerEnergyBeforeAction, int opponentEnergyBeforeAction, int actionCost)
        {
            m_Game = game;
            m_Action = action;
            m_PlayerEnergy = playerEnergyBeforeAction;
            m_OpponentEnergy = opponentEnergyBeforeAction;
            m_Cost = actionCost; 

            // Random generator
            int[] randomiser = Utils.RandomisedIndexArray(m_Action.m_TargetCoords.Length);

            FeedbackList sequentialFeedback = new FeedbackList();

            int hitCount = 0;

            GamePlayer targetPlayer = m_Game.GetOpponentForPlayer(m_Action.playerId);
            Grid grid = targetPlayer.grid;

            // Opponent energy counts up once per hit, following the shuffled order. Each cell step
            // gets the total after its own shot: from 3, with hits at shuffled positions 0 and 2,
            // the steps get 4, 4, 5.
            int currentOpponentEnergy = m_OpponentEnergy;

            // Sequential shots
            float timeBetweenShots = 0.5f;
            for (int i = 0; i < randomiser.Length; i++)
            {
                int shotIndex = randomiser[i];

                // A target counts as a hit if its grid cell already reads HIT.
                Cell.State targetState = grid[m_Action.m_TargetCoords[shotIndex]].state;

                if (targetState == Cell.State.HIT)
                {
                    currentOpponentEnergy++;
                    hitCount++;
                }

                FeedbackQueue queue = new FeedbackQueue();
                // Shot i waits 0.5 * i seconds before its drop, so the third shot starts after 1.0
                // second.
                queue.Add(new FeedbackWait(timeBetweenShots * i));

                // Only the last shot adds the reaction and the shot banner, each delayed 0.15 * i.
                // With four shots that is 0.45 seconds, and wasHit is true if any shot hit.
                if (i == randomiser.Length - 1)
                {
                    bool wasHit = hitCount > 0;
                    queue.Add(new FeedbackReaction(m_Game, wasHit, 0.15f *i));
                    queue.Add(new FeedbackShotBanner(m_Game, wasHit, 0.15f *i));
                }

                FeedbackQueue sequence = new FeedbackQueue();
                sequence.Add(new FeedbackSalvoDrop(m_Game, m_Action, shotIndex));
                // The previous cell state uses the same shuffled index, so it matches the attacked
                // coordinate.
                sequence.Add(new FeedbackCellAttacked(game, m_Action.playerId, m_Action.m_TargetCoords[shotIndex], m_Action.m_PreviousCellStates[shotIndex], currentOpponentEnergy));
                queue.Add(sequence);

                sequentialFeedback.Add(queue);
            }

            Add(new FeedbackSpendEnergy(game, action.playerId, m_PlayerEnergy, m_Cost));
            Add(sequentialFeedback);

            // One hit-points step covers all hits together, rather than one per shot.
            if(hitCount > 0)
            {
                Add(new FeedbackLoseHitPoints(m_Game, targetPlayer, hitCount));
            }
        }

        public override void OnStart()
        {
            m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action, true);
            base.OnStart();
        }
    }
}
