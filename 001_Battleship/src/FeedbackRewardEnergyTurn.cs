/*
 * Animates an energy reward label that rises from the turn banner's energy bonus image and flies
 * to the local player's banner energy label, which then pulses with the new energy value.
 * StartFlying builds and starts a private FeedbackQueue; OnUpdate drives that queue, and
 * IsFinished reports its state. OnStart does not create the queue, so StartFlying must be called
 * before the animation plays. Releasing the left mouse button skips the step: IsFinished then
 * returns true at once, without waiting for the queue.
 */
using Battleship.Data;
using Battleship.View;
using FENLEREN;
using UnityEngine;
using Battleship.Feedback;

namespace Battleship
{
    public class FeedbackRewardEnergyTurn : IFeedback
    {
        /// <summary>
        /// Set only by a left mouse release in OnUpdate. Once set, IsFinished returns true whatever
        /// state the queue is in.
        /// </summary>
        private bool m_Finished = false;
        private bool m_Started = false;

        private FeedbackQueue m_Queue = null;
        private FeedbackTurnBanner m_TurnBanner = null;

        /// <summary>
        /// Text that the final pulse writes into the banner label, so this is the energy total to
        /// display after the reward.
        /// </summary>
        private int m_PlayerEnergy = 0;

        public FeedbackRewardEnergyTurn(int playerEnergy)
        {
            m_PlayerEnergy = playerEnergy;
        }

        /// <summary>
        /// Only clears the skip flag. The animation steps are created in StartFlying, not here.
        /// </summary>
        public void OnStart()
        {
            m_Finished = false;
        }

        public void OnUpdate()
        {
            if (m_Queue != null)
            {
                m_Queue.OnUpdate();
            }

            // Checked on every update, even before StartFlying has run. A release that early still
            // ends the step.
            if (Input.GetMouseButtonUp(0))
            {
                m_Finished = true;
            }
        }

        /// <summary>
        /// Half of timeLeftShowing is waited before the label appears; for example, 1.0 gives a 0.5
        /// second wait.
        /// </summary>
        public void StartFlying(FeedbackTurnBanner banner, float timeLeftShowing, float timeLeftExit)
        {
            Transform energyRows = null;

            m_Queue = new FeedbackQueue();
            m_TurnBanner = banner;

            // The label is parented to the bonus image's parent, so the image's local position and
            // the label's positions share one space.
            energyRows = m_TurnBanner.startTurnBanner.transform.parent;

            RectTransform energyBonusImage = m_TurnBanner.startTurnBanner.energyBonusImage.transform as RectTransform;
            Vector2 energyBonusStartPosition = m_TurnBanner.startTurnBanner.energyBonusImage.transform.localPosition;
            // The label starts a quarter of the image's size below and left of the image centre.
            Vector2 energyBonusTargetOffset = new Vector2(energyBonusImage.sizeDelta.x * 0.25f, energyBonusImage.sizeDelta.y * 0.25f);

            Transform labelPrefab = Resources.Load<Transform>("Grid/EnergyRewardLabel");
            GameObject rewardLabel = MonoBehaviour.Instantiate(labelPrefab.gameObject, energyRows, false);
            TMPro.TextMeshProUGUI rewardLabelText = rewardLabel.GetComponent<TMPro.TextMeshProUGUI>();
            rewardLabelText.text = "+2";

            // Offset
            Vector2 fromPosition = energyBonusStartPosition - energyBonusTargetOffset;
            // Rises one image height from the start. For example, an image at (100, 50) with size
            // (40, 40) gives from (90, 40) and a rise to (90, 0).
            Vector2 toOffset = fromPosition - new Vector2(0, energyBonusImage.sizeDelta.y * 1);

            Data.Game game = FENLEREN.Singleton<GameController>.Instance.GetGame();

            // Get end position for animation (bit of a fudge for now)
            UIGameView gameViewUI = game.UIGameView;
            TMPro.TextMeshProUGUI endTargetLabel = null;

            endTargetLabel = gameViewUI.PlayerView.currentPlayerBanner.energyLabel;
            gameViewUI.PlayerView.UpdateHiddenBannerEnergy();

            // Converts the end label's position to world space and then into the reward label's
            // parent space, so the fly step can tween in that one space.
            Vector2 endPosition = endTargetLabel.transform.parent.TransformPoint(endTargetLabel.transform.localPosition);
            Vector2 toPosition = rewardLabel.transform.parent.InverseTransformPoint(endPosition);

            // Curve from current position to current position + 1 up
            rewardLabelText.alpha = 0;

            // Queue order is wait, appear, fly, sound, pulse. Each step starts after the previous
            // one reports finished.
            m_Queue.Add(new FeedbackWait(timeLeftShowing / 2.0f));
            m_Queue.Add(new FeedbackRewardAppear(rewardLabelText, fromPosition, toOffset, Vector2.one * 2, Vector2.one * 2, 0, 1, 1, false, false));
            m_Queue.Add(new FeedbackFlyObject(rewardLabelText.gameObject, toOffset, toPosition, 0.15f, true));
            m_Queue.Add(new FeedbackSoundEffect(Audio.EAudioFile.SoundAddEnergy, false));
            m_Queue.Add(new FeedbackPulseLabel(endTargetLabel, m_PlayerEnergy.ToString(), 0.15f, 1.75f));
            m_Queue.OnStart();

            m_Started = true;
        }

        public bool IsFinished()
        {
            // A skip abandons the queue partway, so the energy label's scale is set back to one
            // before the step reports done.
            if (m_Finished)
            {
                Data.Game game = FENLEREN.Singleton<GameController>.Instance.GetGame();
                UIGameView gameViewUI = game.UIGameView;
                TMPro.TextMeshProUGUI endTargetLabel = null;

                endTargetLabel = gameViewUI.PlayerView.currentPlayerBanner.energyLabel;
                endTargetLabel.rectTransform.localScale = Vector3.one;

                return true;
            }

            // If StartFlying has not run, there is no queue, and the step keeps waiting.
            if(m_Queue == null)
            {
                return false;
            }

            return m_Queue.IsFinished();
        }

        public void OnEnd()
        {
            // Ends the queue only if StartFlying created one.
            if(m_Queue != null)
            {
                m_Queue.OnEnd();
            }
        }
    }
}
