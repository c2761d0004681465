/*
 * Plays sonar feedback at the target coordinate on the opponent grid. OnStart pushes the action
 * message, plays the scanning sound, and spawns a sonar animation sized to the cell attachment and
 * tinted by player. It then appends the animator, sound and spend-energy steps and starts the
 * queue, so the constructor leaves the queue empty. OnEnd runs after those steps: it creates a
 * sonar attachment at the coordinate and deactivates the miss attachments there.
 */
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Feedback;
using Battleship.View;
using Battleship.View.Grid;
using FENLEREN;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship
{
    public class FeedbackSonarPlaced : FeedbackQueue
    {
        private Game m_Game;
        private ActionSonar m_Action;

        private int m_PlayerEnergy = 0;
        private int m_Cost = 0;
        
        public FeedbackSonarPlaced(Game game, ActionSonar action, int playerEnergyBeforeAction, int actionCost)
        {
            m_Game = game;
            m_Action = action;
            m_PlayerEnergy = playerEnergyBeforeAction;
            m_Cost = actionCost;
            
        }

        public override void OnStart()
        {
            m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action, true);

            Audio.AudioSystem.Instance.PlayAudioFile(Audio.EAudioFile.SoundSonarScanning, true);

            UIGridView opponentGridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;

            GameObject prefab = Resources.Load<GameObject>("Textures/GridAttachments/AnimPrefabs/Sonar");
            prefab = MonoBehaviour.Instantiate(prefab, opponentGridView.m_TopLayer);
            // At least one ATTACHED_CELL_MISS attachment must exist at the coordinate, or indexing
            // the first one throws. That attachment is used only for sizing.
            List<IGridCellAttachment> attachments = opponentGridView.GetCellAttachments(m_Action.m_TargetCoord, GridAttachmentType.ATTACHED_CELL_MISS);
            UIGridCellAttachment att = attachments[0] as UIGridCellAttachment;

            RectTransform attachmentRT = att.GetComponent<RectTransform>();

            prefab.transform.localPosition = opponentGridView.GetPositionForCoordinate(m_Action.m_TargetCoord);

            // Height divided by 71 multiplies the prefab's existing scale; for example, a
            // 142-unit-tall attachment doubles it.
            float scale = attachmentRT.rect.height / 71;
            prefab.transform.localScale *= scale;

            Image[] images = prefab.GetComponentsInChildren<Image>();
            Color color = _GetSonarColor();
            // Every child Image gets the same tint, so the whole animation matches the acting
            // player.
            for (int i = 0; i < images.Length; i++)
            {
                images[i].color = color;
            }

            Animator animator = prefab.GetComponent<Animator>();
            FeedbackAnimator feedbackAnimator = animator.GetComponent<FeedbackAnimator>();
            if (feedbackAnimator == null)
            {
                feedbackAnimator = animator.gameObject.AddComponent<FeedbackAnimator>();
                feedbackAnimator.SetAnimName("SonarAnimation");
                feedbackAnimator.SetReturnToPool(false, true);
            }

            Add(feedbackAnimator);

            Add(new FeedbackSoundEffect(Audio.EAudioFile.SoundPegPlacement, true));
            Add(new FeedbackSpendEnergy(m_Game, m_Action.playerId, m_PlayerEnergy, m_Cost));

            base.OnStart();
        }

        private Color _GetSonarColor()
        {
            // One colour is used when the local player owns the action, and another otherwise.
            if (m_Action.playerId == m_Game.GetLocalPlayer().playerId)
            {
                return new Color(25f / 255f, 143f / 255f, 237f / 255f);
            }

            return new Color(255f / 255f, 110f / 255f, 51f / 255f);
        }

        public override void OnEnd()
        {
            // The queue's steps end first; the grid's attachments are swapped afterwards.
            base.OnEnd();

            UIGridView opponentGridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;

            opponentGridView.attachmentFactory.CreateSonarAttachment(m_Action.m_TargetCoord);

            List<IGridCellAttachment> attachments = opponentGridView.GetCellAttachments(m_Action.m_TargetCoord, GridAttachmentType.ATTACHED_CELL_MISS);
            // Every miss attachment at the coordinate is deactivated, not just the first one.
            for (int i = 0; i < attachments.Count; i++)
            {
                attachments[i].Deactivate();
            }
        }
    }
}
