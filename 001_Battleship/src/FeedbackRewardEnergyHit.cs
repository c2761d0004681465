/*
 * Queues the energy-reward effect for a hit cell. A reward label spawned on the grid's top layer
 * fades and grows in at the cell centre, waits, then flies to the energy label of a player banner.
 * A sound then plays and the banner label pulses to show the new energy. The banner is the local
 * player's when playerId is the local player and the opponent's otherwise. The base queue runs
 * these steps in order, and the overrides only forward to it.
 */
using Battleship.Audio;
using Battleship.Data;
using Battleship.View;
using TMPro;
using UnityEngine;

namespace Battleship
{
    public class FeedbackRewardEnergyHit : FeedbackQueue
    {
        public FeedbackRewardEnergyHit(Game game, string playerId, Coord cellId, int newPlayerEnergy)
        {
            UIGameView gameView = game.UIGameView;
            TextMeshProUGUI bannerTextLabel = null;

            if (game.GetLocalPlayer() == game.GetPlayerById(playerId))
            {
                bannerTextLabel = gameView.PlayerView.currentPlayerBanner.energyLabel;
                // Only the local player's banner view gets the hidden-banner energy update.
                gameView.PlayerView.UpdateHiddenBannerEnergy();
            }
            else
            {
                bannerTextLabel = gameView.OpponentView.currentOpponentBanner.energyLabel;
            }

            if (bannerTextLabel != null)
            {

                // Grid view of the player named by playerId; the reward label starts on that grid.
                UIGridView opponentView = game.GetPlayerById(playerId).UIGridView as UIGridView;
                Vector2 targetWorldPos = opponentView.GetWorldPositionForCoordinate(cellId);

                // Spawn in grid
                Transform rewardLabel = Resources.Load<Transform>("Grid/EnergyRewardLabel");
                GameObject newTextObject =
                    GameObject.Instantiate(rewardLabel.gameObject, opponentView.m_TopLayer, false);

                TextMeshProUGUI newTextMeshPro = newTextObject.GetComponent<TextMeshProUGUI>();
                // The banner label's position is taken to world space and then into the new
                // label's parent space, so both ends of the flight share one coordinate space.
                Vector2 initalWorldPosition = bannerTextLabel.transform.parent.TransformPoint(bannerTextLabel.transform.localPosition);
                Vector2 initialPosition = newTextObject.transform.parent.InverseTransformPoint(initalWorldPosition);

                Vector2 finalPosition = newTextObject.transform.parent.InverseTransformPoint(targetWorldPos);
                // Offsets by half a cell on each axis; for example, a cellSize of 80 adds (40,40).
                finalPosition = finalPosition + new Vector2(opponentView.cellSize / 2.0f, opponentView.cellSize / 2.0f);

                // Hidden until the appear step raises alpha.
                newTextMeshPro.alpha = 0.0f;
                
                // Start and end positions are the same, so the label only grows from scale zero
                // and fades in over 0.15 s. Ownership is false here because the fly step later
                // destroys the object.
                Add(new FeedbackRewardAppear(newTextMeshPro, finalPosition, finalPosition, 
                    Vector2.zero, Vector2.one, 0.0f, 1.0f, 0.15f, false, false));

                Add(new FeedbackWait(0.35f));

                // Flies back from the cell to the banner label's position and destroys the reward
                // label when that step ends.
                Add(new FeedbackFlyObject(newTextMeshPro.gameObject, finalPosition, initialPosition, 0.15f, true) );
                Add(new FeedbackSoundEffect(EAudioFile.SoundAddEnergy, false));
                // The banner text switches to the new energy at the pulse peak, at 1.75x scale,
                // 0.15 s each way.
                Add(new FeedbackPulseLabel( bannerTextLabel, newPlayerEnergy.ToString(), 0.15f, 1.75f));
            }
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override bool IsFinished()
        {
            return base.IsFinished();
        }
    }
}
