/*
 * Shows a hit or miss banner next to a player banner. The constructor instantiates the banner at
 * zero scale straight away. OnStart scales it up along the prefab's curve after an optional delay,
 * holds it, scales it down, and destroys it. IsFinished always returns true, so the owning
 * sequence moves on while the tweens run on their own. The parent banner comes from playerOverride
 * when that is non-empty, and otherwise from whose turn it is.
 */
using Battleship.Data;
using Battleship.Feedback;
using Battleship.UI;
using Battleship.UI.MenuSystem;
using UnityEngine;

namespace Battleship
{
    /// <summary>
    /// This is supposed to be a (hit) or (miss) banner that appears after action has been executed.
    /// </summary>
    public class FeedbackShotBanner : IFeedback
    {
        private Game m_Game;
        private bool m_Hit;
        /// <summary>
        /// Seconds before the scale-up begins. FeedbackSalvo passes 0.15 times the last shot index.
        /// </summary>
        private float m_Delay;

        private ShotBanner m_ShotFeedback;

        private AnimationCurve m_AnimationCurve;


        public FeedbackShotBanner(Game game, bool hit, float delay = 0f, string playerOverride = null)
        {
            m_Game = game;
            m_Hit = hit;
            m_Delay = delay;

            bool localPlayerTurn = m_Game.currentPlayerTurn == m_Game.GetLocalPlayer().playerId;

            // Find the parent for the banner depending on whose turn it is and which one was hit.
            Transform parent = null;
            // An override matching the local player's id picks the local banner. Any other
            // non-empty id picks the opponent banner.
            if (!string.IsNullOrEmpty(playerOverride))
            {
                parent = playerOverride == m_Game.GetLocalPlayer().playerId ? m_Game.UIGameView.PlayerView.currentPlayerBanner.transform : m_Game.UIGameView.OpponentView.currentOpponentBanner.transform;
            }
            else
            {
                parent = localPlayerTurn ? m_Game.UIGameView.PlayerView.currentPlayerBanner.transform : m_Game.UIGameView.OpponentView.currentOpponentBanner.transform;
            }

            // Create the ShotBanner object
            m_ShotFeedback = MonoBehaviour.Instantiate(MenuManager.Instance.ShotFeedbackBannerPrefab);
            m_AnimationCurve = m_ShotFeedback.animationCurve;
            m_ShotFeedback.Init(m_Hit);
            m_ShotFeedback.transform.SetParent(parent);
            if (!string.IsNullOrEmpty(playerOverride))
            {
                // The banner sits 300 units below the local banner or 150 units above the opponent
                // banner.
                m_ShotFeedback.transform.localPosition = playerOverride == m_Game.GetLocalPlayer().playerId ? Vector3.down * 300 : Vector3.up * 150;
            }
            else
            {
                m_ShotFeedback.transform.localPosition = localPlayerTurn ? Vector3.down * 300 : Vector3.up * 150;
            }
            // Kept hidden at zero scale until _Show grows it.
            m_ShotFeedback.transform.localScale = Vector3.zero;
        }

        public bool IsFinished()
        {
            // Finishes immediately, so any waiting is done by the tweens, not the queue.
            return true;
        }

        public void OnEnd()
        {
        }

        public void OnStart()
        {
            _Show();
        }

        private void _Show()
        {
            // Total lifetime is the delay, 0.25 s up, a 0.75 s hold, and 0.25 s down. With a 1.15
            // s delay, the banner is destroyed about 2.4 s after OnStart.
            LeanTween.value(m_ShotFeedback.gameObject, 0f, 1f, 0.25f)
                    .setDelay(m_Delay)
                    .setOnUpdate((float val) =>
                    {
                        m_ShotFeedback.transform.localScale = Vector3.one * m_AnimationCurve.Evaluate(val);
                    })
                    .setOnComplete(_Hide);
        }

        private void _Hide()
        {
            LeanTween.value(m_ShotFeedback.gameObject, 1f, 0f, 0.25f)
                    .setOnUpdate((float val) =>
                    {
                        // The same curve is evaluated from 1 back to 0, so the shrink mirrors the
                        // grow.
                        m_ShotFeedback.transform.localScale = Vector3.one * m_AnimationCurve.Evaluate(val);
                    })
                    .setDelay(0.75f) // Seconds to wait before starting the animation
                    .setOnComplete(() =>
                    {
                        Object.Destroy(m_ShotFeedback.gameObject);
                    });
        }

        public void OnUpdate()
        {
        }
    }
}
