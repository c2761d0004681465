/*
 * Shows a target marker over a cell of the attacked player's grid. The constructor builds an
 * inactive, zero-scale sliced image the size of one cell on the grid's top layer. OnStart then
 * begins a small state machine: state 0 scales the marker up over 0.15 s, and state 1 waits
 * WAIT_TIME seconds, counted in OnUpdate. State 2 fades the marker from alpha 1 to 0 over 0.15 s
 * and then finishes. OnEnd cancels any running tween and destroys the marker.
 */
using System;
using Battleship.Audio;
using Battleship.Data;
using Battleship.Data.Logic;
using Battleship.Feedback;
using Battleship.UI;
using Battleship.View;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship
{
    public class FeedbackPlaceTarget : IFeedback
    {
        /// <summary>
        /// Seconds spent in state 1, between the end of the scale-up and the start of the fade.
        /// </summary>
        private static float WAIT_TIME = 0.5f;


        private Image m_Target;
        private bool m_Finished;
        private LTDescr m_Tween;
        private float m_Time;
        private int m_State;


        public FeedbackPlaceTarget(Game game, string attackingPlayerId, Coord cellId)
        {
            // The marker is placed on the opponent's grid, since that grid holds the attacked
            // cell.
            GamePlayer opponent = game.GetOpponentForPlayer(attackingPlayerId);
            UIGridView view = opponent.UIGridView as UIGridView;

            Vector2 size = new Vector2(view.cellSize, view.cellSize);
            Vector2 pos = view.GetPositionForCoordinate(cellId);

            m_Target = UIGridPreviewMovableSelection.CreateEmptyImage(view.m_TopLayer, Image.Type.Sliced, "TargetPreview");
            m_Target.sprite = Resources.Load<Sprite>("Textures/GridAttachments/GridCellSelected");

            m_Target.rectTransform.sizeDelta = size;
            m_Target.rectTransform.localScale = Vector3.zero;
            m_Target.rectTransform.anchoredPosition = pos;
            // Kept hidden until _ScaleUp activates it.
            m_Target.gameObject.SetActive(false);
        }

        public bool IsFinished()
        {
            return m_Finished;
        }

        public void OnEnd()
        {
            if (m_Tween != null)
            {
                LeanTween.cancel(m_Tween.id);
            }
            m_Tween = null;

            if (m_Target != null)
            {
                GameObject.Destroy(m_Target.gameObject);
            }
            m_Target = null;
        }

        public void OnStart()
        {
            m_State = 0;
            _ScaleUp();
        }


        #region Target Anim

        private void _ScaleUp()
        {
            m_Target.gameObject.SetActive(true);

            m_Tween = LeanTween.value(0.0f, 1.0f, 0.15f)
                .setOnUpdate(_ScaleUpUpdate)
                .setOnComplete(_ScaleUpComplete);
        }
        private void _ScaleUpUpdate(float t)
        {
            // Scales all three axes together, from 0 to 1.
            m_Target.rectTransform.localScale = Vector3.one * t;
        }
        private void _ScaleUpComplete()
        {
            m_Tween = null;
            // Moves to state 1, and OnUpdate starts counting the wait on its next call.
            ++m_State;
        }

        private void _Fade()
        {
            m_Tween = LeanTween.value(0.0f, 1.0f, 0.15f)
                .setOnUpdate(_FadeUpdate)
                .setOnComplete(_FadeComplete);
        }
        private void _FadeUpdate(float t)
        {
            // The colour is rebuilt from white each step, so any tint is replaced. For example, t
            // = 0.25 gives alpha 0.75.
            Color c = Color.white;
            c.a = 1.0f - t;
            m_Target.color = c;
        }
        private void _FadeComplete()
        {
            m_Tween = null;
            m_Finished = true;
        }


        #endregion

        public void OnUpdate()
        {
            if (m_State == 1)
            {
                // The check runs before deltaTime is added. With 0.2 s frames, the checks see 0,
                // 0.2, 0.4 and 0.6, so the fade starts on the fourth update.
                if (m_Time >= WAIT_TIME)
                {
                    // Moving to state 2 stops this block, so the fade starts once.
                    ++m_State;
                    _Fade();
                }
                m_Time += Time.deltaTime;
            }
        }
    }
}
