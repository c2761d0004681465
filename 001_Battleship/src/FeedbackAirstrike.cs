/*
 * Builds the timed sequence for an airstrike. In parallel branches it shows the energy spent and
 * flies a plane image across the attacked line. After a one-second wait it reveals each attacked
 * cell, shows a reaction and a banner, and removes hit points. The constructor reads the opponent
 * grid once to count hits and work out energy per cell. Positions on screen are computed only when
 * the plane branch starts. OnStart plays the firing sound and pushes the action message before the
 * children start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;
using Battleship.View;
using Battleship.Feedback;

namespace Battleship
{

    public class FeedbackAirstrike : FeedbackList
    {
        Game m_Game;
        Battleship.Data.Action.ActionAirStrike m_Action;

        private int m_PlayerEnergy;
        private int m_OpponentEnergy;
        private int m_Cost;

        public FeedbackAirstrike(Game game, Battleship.Data.Action.ActionAirStrike action, int playerEnergyBeforeAction, int opponentEnergyBeforeAction, int actionCost)
        {
            m_Game = game;
            m_Action = action;
            m_PlayerEnergy = playerEnergyBeforeAction;
            m_OpponentEnergy = opponentEnergyBeforeAction;
            m_Cost = actionCost;

            FeedbackList cellFeedbacks = new FeedbackList();
            int hitCount = 0;

            GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Action.playerId);
            Grid gridOpponent = opponent.grid;
            // Running energy: it starts at the opponent's energy before the action and rises by
            // one per new hit. Each cell's feedback gets the value reached so far. For example,
            // with a start of 5 and new hits at cells 0 and 2, the cells get 6, 6 and 7.
            var currentOpponentEnergy = m_OpponentEnergy;

            for (int j = 0; j < m_Action.m_AttackedCoords.Length; ++j)
            {
                var cell = gridOpponent[m_Action.m_AttackedCoords[j]];

                var cellState = cell.state;
                // A hit counts only if the cell was not already HIT before the strike, so cells
                // that were hit earlier add no energy and no hit points.
                if (cellState == Cell.State.HIT && m_Action.m_PreviousCellStates[j] != Cell.State.HIT)
                {
                    currentOpponentEnergy += 1;
                    hitCount += 1;
                }

                FeedbackQueue queue = new FeedbackQueue();
                // The wait grows with the index, so cell reveals are staggered 0.1 s apart in
                // coordinate order.
                queue.Add(new FeedbackWait(.1f * j));
                queue.Add(new FeedbackCellAttacked(game, m_Action.playerId, m_Action.m_AttackedCoords[j],
                    m_Action.m_PreviousCellStates[j], currentOpponentEnergy));

                // The reaction and banner are added once, at the cell at 80% of the line. For 5
                // coords that is index 4; for 3 it is floor(2.4) = 2. hitCount then covers only
                // cells up to that index.
                if (j == Mathf.FloorToInt(m_Action.m_AttackedCoords.Length * .8f))
                {
                    // The delay grows with the chosen index; at index 4 it is 0.15 + 0.6 = 0.75.
                    cellFeedbacks.Add(new FeedbackReaction(m_Game, hitCount > 0, 0.15f + 0.15f * j));
                    cellFeedbacks.Add(new FeedbackShotBanner(m_Game, hitCount > 0, 0.15f + 0.15f * j));
                }

                cellFeedbacks.Add(queue);
            }
            Add(new FeedbackSpendEnergy(game, action.playerId, m_PlayerEnergy, m_Cost));
            Add(new FeedbackPlaneShadow(m_Game, m_Action));
            // The one-second wait comes before the cell reveals and the hit-point loss. The loss
            // is added only when there was at least one new hit.
            FeedbackQueue feedbacks = new FeedbackQueue();
            feedbacks.Add(new FeedbackWait(1.0f));
            feedbacks.Add(cellFeedbacks);
            if (hitCount > 0)
            {
                feedbacks.Add(new FeedbackLoseHitPoints(m_Game, opponent, hitCount));
            }
            Add(feedbacks);
        }

        public override void OnStart()
        {
            Battleship.Audio.AudioSystem.Instance.PlayAudioFile(Audio.EAudioFile.SoundFiringAirstrike);
            m_Game.GetLocalPlayer().Logic.GetUIPlayerFeedback().PushMessage(m_Action);
            base.OnStart();
        }

        /// <summary>
        /// Spawns the plane prefab on the opponent grid's top layer when started. It then adds a
        /// FeedbackPlaneFlying child along the line of attacked cells.
        /// </summary>
        class FeedbackPlaneShadow : FeedbackList
        {
            Game m_Game;
            Battleship.Data.Action.ActionAirStrike m_Action;

            public FeedbackPlaneShadow(Game game, Battleship.Data.Action.ActionAirStrike action)
            {
                m_Game = game;
                m_Action = action;
            }

            public override void OnStart()
            {
                var objAirstrikePrefab = Resources.Load<GameObject>("Textures/GridAttachments/AnimPrefabs/Airstrike");
                var uiGridView = m_Game.GetOpponentForPlayer(m_Action.playerId).UIGridView as UIGridView;
                objAirstrikePrefab = MonoBehaviour.Instantiate(objAirstrikePrefab, uiGridView.m_TopLayer);
                Vector2 from, offset, target;

                Vector2 target1Pos = uiGridView.GetPositionForCoordinate(m_Action.m_AttackedCoords[m_Action.m_AttackedCoords.Length - 1]);
                Vector2 target0Pos = uiGridView.GetPositionForCoordinate(m_Action.m_AttackedCoords[0]);
                float offsetDistance;

                // The line counts as horizontal when the first and last cells differ in x. The
                // offset is a quarter of the line's length, along x, or along negative y for a
                // vertical line. For example, cells at x 0 and 400 give an offset of (100, 0).
                if ((target1Pos - target0Pos).x != 0)
                {
                    offsetDistance = Math.Abs(target1Pos.x - target0Pos.x) * 1f / 4f;
                    offset = new Vector2(offsetDistance, 0);
                }
                else
                {
                    offsetDistance = Math.Abs(target1Pos.y - target0Pos.y) * 1f / 4f;
                    offset = new Vector2(0, -offsetDistance);
                }
                // The start point sits one offset before the first cell. The flying step then
                // begins a further offset back, so the plane appears two offsets before the first
                // cell.
                from = uiGridView.GetPositionForCoordinate(m_Action.m_AttackedCoords[0]) - offset;
                target = uiGridView.GetPositionForCoordinate(m_Action.m_AttackedCoords[m_Action.m_AttackedCoords.Length - 1]);

                Add(new FeedbackPlaneFlying(objAirstrikePrefab, from, target, offset));

                base.OnStart();
            }

        }

        /// <summary>
        /// Moves the plane in three tweens: fade in while moving one offset, cross from start to
        /// target, then fade out while moving one offset past the target. The object is destroyed
        /// at the end.
        /// </summary>
        class FeedbackPlaneFlying : IFeedback
        {
            GameObject m_Object;
            Vector2 m_From;
            Vector2 m_Target;
            Vector2 m_Offset;

            bool m_Finished;

            /// <summary>
            /// Derived from m_AnimTotalSize = 2.5: the middle leg takes 1.25 s and each end leg
            /// 0.3125 s, so the flight lasts 1.875 s.
            /// </summary>
            private float m_MidAnimTime;
            private float m_FringesAnimTime;
            private float m_AnimTotalSize = 2.5f;

            private float m_PlaneMaxAlpha = 0.7f;

            public FeedbackPlaneFlying(GameObject obj, Vector2 from, Vector2 target, Vector2 offset)
            {
                m_Object = obj;
                m_From = from;
                m_Target = target;
                m_Offset = offset;
                m_Finished = false;

                m_MidAnimTime = m_AnimTotalSize / 2;
                m_FringesAnimTime = m_AnimTotalSize / 8;
            }

            public bool IsFinished()
            {
                return m_Finished;
            }

            public void OnEnd()
            {

            }

            public void OnStart()
            {
                var planeImage = m_Object.GetComponentInChildren<Image>();
                var planeColor = planeImage.color;
                // Alpha is set to zero before any movement so the plane is not shown at full
                // opacity before the fade-in tween begins.
                planeColor.a = 0;
                planeImage.color = planeColor;
                _SetPlaneRotation();

                // The scale is multiplied, not assigned, so it is three times whatever scale the
                // prefab was spawned with.
                m_Object.transform.localScale *= 3;
                _FirstAnim();
            }

            void _SetPlaneRotation()
            {
                // This uses the same x test as the offset: -90° about z for a horizontal line,
                // 180° for a vertical one.
                if ((m_Target - m_From).x != 0)
                {
                    m_Object.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
                }
                else
                {
                    m_Object.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
                }
            }

            void _FirstAnim()
            {
                var planeImage = m_Object.GetComponentInChildren<Image>();
                var planeColor = planeImage.color;
                m_Object.transform.localPosition = m_From - m_Offset;
                LeanTween.moveLocal(m_Object, m_From, m_FringesAnimTime)
                    .setOnComplete(_SecondAnim);
                // The tween drives a float from 0 to the 0.7 cap. The Color is a struct copy, so
                // the lambda must write it back to the image on every update.
                LeanTween.value(m_Object, 0f, m_PlaneMaxAlpha, m_FringesAnimTime)
                    .setOnUpdate(dt =>
                    {
                        planeColor.a = dt;
                        planeImage.color = planeColor;
                    });
            }

            void _SecondAnim()
            {
                LeanTween.moveLocal(m_Object, m_Target, m_MidAnimTime).setOnComplete(_ThirdAnim);
            }

            void _ThirdAnim()
            {
                var planeImage = m_Object.GetComponentInChildren<Image>();
                var planeColor = planeImage.color;
                // Leaves along the same direction and fades from 0.7 to 0; its completion ends the
                // step.
                LeanTween.moveLocal(m_Object, m_Target + m_Offset, m_FringesAnimTime).setOnComplete(_EndAnim);
                LeanTween.value(m_Object, m_PlaneMaxAlpha, 0f, m_FringesAnimTime)
                    .setOnUpdate(dt =>
                    {
                        planeColor.a = dt;
                        planeImage.color = planeColor;
                    });
            }

            public void OnUpdate()
            {

            }

            /// <summary>
            /// m_Finished becomes true only here, so IsFinished stays false until the last movement
            /// tween completes.
            /// </summary>
            void _EndAnim()
            {
                m_Finished = true;
                MonoBehaviour.Destroy(m_Object);
            }
        }
    }
}
