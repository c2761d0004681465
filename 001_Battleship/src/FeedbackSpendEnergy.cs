using Battleship.Data;
using Battleship.GameLogic.Player;
using Battleship.View;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Feedback;
using Battleship.FTUE;

namespace Battleship
{
    /// <summary>
    /// This feedback class immediately updates the UI banner energy with the given one. The energy spent gets spawned at the banner position with an animated float away and fade out.
    /// </summary>
    public class FeedbackSpendEnergy : FeedbackList
    {
        /// <summary>
        /// Takes the energy before spending and the cost. For example, 10 before and 3 spent shows
        /// "-3" and sets the label to 7.
        /// </summary>
        public FeedbackSpendEnergy(Game game, string playerId, int playerEnergyBeforeSpending, int energySpent)
        {
            UIGameView gameViewUI = game.UIGameView;
            TMPro.TextMeshProUGUI startTargetLabel = null;

            // Sort out local player or opponent and set required energy label
            if (game.GetLocalPlayer() == game.GetPlayerById(playerId))
            {
                startTargetLabel = gameViewUI.PlayerView.currentPlayerBanner.energyLabel;
                // Only the local player's hidden banner energy is refreshed.
                gameViewUI.PlayerView.UpdateHiddenBannerEnergy();
            }
            else
            {
                startTargetLabel = gameViewUI.OpponentView.currentOpponentBanner.energyLabel;
            }

            // Animating the energy counting down
            if (startTargetLabel != null)
            {
                // Get a label prefab for the energy counting down
                Transform labelPrefab = Resources.Load<Transform>("Grid/EnergyRewardLabel");
                // The floating label is a child of the energy label, so it moves with that banner.
                GameObject rewardLabel = MonoBehaviour.Instantiate(labelPrefab.gameObject, startTargetLabel.rectTransform, false);
                TMPro.TextMeshProUGUI rewardLabelText = rewardLabel.GetComponent<TMPro.TextMeshProUGUI>();
                // Set color and alpha of the label text
                rewardLabelText.color = new Color32(255, 131, 131, 255);
                rewardLabelText.text = "-" + energySpent.ToString();

                // Position to float
                Vector2 fromPosition = startTargetLabel.transform.parent.TransformPoint(startTargetLabel.transform.localPosition);
                // Converted back into the label's own space. This puts the float start at the
                // energy label's position.
                Vector2 toPosition = rewardLabel.transform.parent.InverseTransformPoint(fromPosition);
                // The label floats up one label height. For example, a label 40 high floats from y
                // 0 to y -40, since the offset is subtracted.
                Vector2 toOffset = toPosition - new Vector2(0, startTargetLabel.rectTransform.sizeDelta.y * 1);
                rewardLabelText.alpha = 0;

                // Animation
                FeedbackRewardAppear rewardAppear = new FeedbackRewardAppear(rewardLabelText, toPosition, toOffset, Vector2.one * 2, Vector2.one * 2, 1, 0f, 0.75f, true, true);
                FeedbackPulseLabel feedbackPulseLabel = new FeedbackPulseLabel(startTargetLabel, (playerEnergyBeforeSpending - energySpent).ToString(), 0.15f, 0.5f);
                // The cost label starts flying at the moment the pulse swaps the text, so the two
                // stay in step.
                feedbackPulseLabel.OnSwitchText += rewardAppear.StartFlying;
                Add(feedbackPulseLabel);
                Add(rewardAppear);
            }
        }
    }
}
