/*
 * Builds the feedback for a single shot. The list holds target placement, the player panel, a
 * reaction and shot banner each delayed 1.15 s, and a queue. That queue waits 0.8 s, shows the
 * cell result, then adds a hit-points loss and possibly a tutorial lesson. Whether it was a hit is
 * read from the target cell's current state on the opponent grid.
 */
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Feedback;

namespace Battleship
{
    public class FeedbackSingleShot : FeedbackList
    {
        private Game m_Game;
        private ActionSingleShot m_Action;

        public FeedbackSingleShot(Game game, ActionSingleShot action, int opponentEnergyBeforeAction)
        {
            m_Game = game;
            m_Action = action;

            GamePlayer targetPlayer = m_Game.GetOpponentForPlayer(m_Action.playerId);
            Grid grid = targetPlayer.grid;

            int currentOpponentEnergy = opponentEnergyBeforeAction;

            bool hit = false;
            Cell.State state = grid[m_Action.m_TargetCoord].state;
            // On a hit, the opponent energy passed to the cell step is one more than before the
            // action; for example, 2 becomes 3.
            if (state == Cell.State.HIT)
            {
                hit = true;
                currentOpponentEnergy++;
            }

            FeedbackQueue cellAttackedFeedbackQueue = new FeedbackQueue();

            Add(new FeedbackPlaceTarget(game, action.playerId, action.m_TargetCoord));

            Add(new FeedbackActionPlayerPanel(game, action));
            Add(new FeedbackReaction(game, hit, 1.15f));
            Add(new FeedbackShotBanner(m_Game, hit, 1.15f));

            // The queue is added while still empty. Steps added to it afterwards remain part of
            // this list.
            Add(cellAttackedFeedbackQueue);
            cellAttackedFeedbackQueue.Add(new FeedbackWait(0.8f));
            cellAttackedFeedbackQueue.Add(new FeedbackCellAttacked(game, action.playerId, action.m_TargetCoord, action.m_PreviousCellState, currentOpponentEnergy));

            if (hit)
            {
                cellAttackedFeedbackQueue.Add(new FeedbackLoseHitPoints(m_Game, targetPlayer, 1));
            }

            // The chain-shot lesson is queued only when the local player fired, the game is
            // against AI, and the shot hit.
            if (m_Game.GetLocalPlayer().playerId == m_Action.playerId)
            {
                if(game.GameModifiers.Variation == EVariation.VsAI)
                {
                    if (state == Cell.State.HIT)
                    {
                        cellAttackedFeedbackQueue.Add(new FeedbackFTUELesson(FTUE.EFTUEIds.ChainShot));
                    }
                }
            }
        }

        public override void OnStart()
        {
            m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action, true);

            Audio.AudioSystem.Instance.PlayAudioFile(Audio.EAudioFile.SoundFiringShot, false);

            base.OnStart();
        }
    }
}
