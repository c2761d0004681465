/*
 * Plays a reveal animation on every ship icon of one player's grid view. In OnStart each icon is
 * reset to a base scale, and ships that are not destroyed lose their outline. Each icon then runs
 * a chain of three LeanTween scale tweens: up to 1.5x, down to 0.8x, then back to the base scale.
 * The tween callbacks share one counter, and the feedback reports finished once every icon's chain
 * has ended. OnEnd only drops the references.
 */
using Battleship.Data;
using Battleship.Data.Logic;
using Battleship.View;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.Feedback
{
    public class FeedbackRevealShips : IFeedback
    {
        private Game m_Game;
        private GamePlayer m_Player;

        private UIGridView m_PlayerGridView;
        private UIPlayerShipView[] m_PlayerShipView;
        private Image[] m_ShipObjects;


        private bool m_IsFinished;
        private int done;

        /// <summary>
        /// Zero means "not captured yet". The first OnStart copies the first icon's scale, and
        /// later runs reuse that base even if an icon was left mid-tween.
        /// </summary>
        private Vector3 m_TargetScale = Vector3.zero;

        private float m_AnimTime = 0.15f;

        public FeedbackRevealShips(Game game, string playerId)
        {
            m_IsFinished = false;
            m_Game = game;
            m_Player = m_Game.GetPlayerById(playerId);

            m_PlayerGridView = m_Player.UIGridView as UIGridView;
        }

        public void OnStart()
        {
            // Reset so that a second run counts completions from zero again.
            done = 0;
            m_PlayerShipView = m_PlayerGridView.playerShipView;
           
            if(m_TargetScale == Vector3.zero)
            {
                // Reads index 0, so the grid view must hold at least one ship view.
                m_TargetScale = m_PlayerShipView[0].shipIcon.transform.localScale;
            }

            for (int i = 0; i < m_PlayerShipView.Length; i++)
            {
                m_PlayerShipView[i].shipIcon.transform.localScale = m_TargetScale;
                // Destroyed ships keep their outline, so only ships still afloat have it hidden.
                if(!Battleship.Data.Logic.GridLogic.IsShipDestroyed(m_PlayerShipView[i].ship))
                {
                    m_PlayerShipView[i].ShowOutline(false);
                }
                _FirstAnim(m_PlayerShipView[i].shipIcon);
            }
        }

        public void OnUpdate()
        {
        }

        private void _FirstAnim(GameObject shipObj)
        {
            // One icon's chain lasts 0.15 + 0.15 + 0.075 = 0.375 s with the default m_AnimTime.
            LeanTween.scale(shipObj, m_TargetScale *1.5f, m_AnimTime)
                .setOnComplete(() => { _SecondAnim(shipObj); });
        }
        private void _SecondAnim(GameObject shipObj)
        {
            LeanTween.scale(shipObj, m_TargetScale *0.8f, m_AnimTime)
                .setOnComplete(() => { _ThirdAnim(shipObj); });
        }
        private void _ThirdAnim(GameObject shipObj)
        {
            LeanTween.scale(shipObj, m_TargetScale, m_AnimTime/2f)
                .setOnComplete(_EndAnim);
        }

        private void _EndAnim()
        {
            // Pre-increment: with five icons, the fifth completion makes done equal 5 and sets the
            // finished flag.
            if (++done == m_PlayerShipView.Length)
            {
                m_IsFinished = true;
            }
        }

        public bool IsFinished()
        {
            return m_IsFinished;
        }

        public void OnEnd()
        {
            m_Game = null;
            m_Player = null;
            m_PlayerGridView = null;
            m_PlayerShipView = null;
            m_ShipObjects = null;
        }
    }
}
