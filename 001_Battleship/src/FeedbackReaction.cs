/*
 * Swaps both commander avatars to reaction sprites for a hit or a miss. After the delay, each
 * avatar shows its reaction for the duration and then gets back the sprite it had when the
 * feedback was built. The sprite names are each side's fleet id with "_CLA" removed, plus a hit or
 * miss suffix chosen by whose turn it is. The feedback reports finished in OnStart itself, so a
 * queue moves on while the delayed calls keep running.
 */
using System;
using Battleship.Data;
using Battleship.Data.Logic;
using Battleship.Feedback;
using Battleship.UI;
using Battleship.View;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship
{
    public class FeedbackReaction : IFeedback
    {
        private Image m_PlayerAvatar;
        private Image m_OpponentAvatar;
        private Sprite m_PlayerReaction;
        private Sprite m_OpponentReaction;
        private Sprite m_DefaultPlayerSprite;
        private Sprite m_DefaultOppSprite;
        private float m_Delay;
        private float m_Duration;
        private bool m_Finished;

        public FeedbackReaction(Game game, bool hit, float delay, float duration= 1f)
        {
            m_Delay = delay;
            m_Duration = duration;

            bool opponentTurn = game.currentPlayerTurn == game.GetLocalPlayer().playerId;

            m_PlayerAvatar = game.UIGameView.PlayerView.currentPlayerBanner.CommanderAvatar;
            m_OpponentAvatar = game.UIGameView.OpponentView.currentOpponentBanner.CommanderAvatar;

            // Removing "_CLA" turns, for example, "X_CLA" into "X" before the suffix is added.
            string playerReactionBase = game.GetLocalPlayer().fleetDescId.Replace("_CLA", string.Empty);
            string opponentReactionBase = game.GetOpponentForPlayer(game.GetLocalPlayer().playerId).fleetDescId.Replace("_CLA", string.Empty);

            // When opponentTurn is true the local avatar gets a _PL_ suffix and the opponent an
            // _OPP_ one; otherwise they are swapped. For example, a hit with opponentTurn true
            // gives the local avatar "X_PL_HIT".
            if (opponentTurn)
            {
                playerReactionBase += hit ? "_PL_HIT" : "_PL_MISS";
                opponentReactionBase += hit ? "_OPP_HIT" : "_OPP_MISS";
            }
            else
            {
                playerReactionBase += hit ? "_OPP_HIT" : "_OPP_MISS";
                opponentReactionBase += hit ? "_PL_HIT" : "_PL_MISS";
            }

            m_PlayerReaction = Battleship.UI.ResourceManager.LoadCommanderReactionTexture(playerReactionBase);
            m_OpponentReaction = Battleship.UI.ResourceManager.LoadCommanderReactionTexture(opponentReactionBase);


            // The defaults are captured at construction, so the restore puts back the sprites
            // present then, not those present at OnStart.
            m_DefaultPlayerSprite = m_PlayerAvatar.sprite;
            m_DefaultOppSprite = m_OpponentAvatar.sprite;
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
            LeanTween.delayedCall(m_Delay, (() =>
            {
                // Unity's null check skips the swap if either avatar Image was destroyed during
                // the delay.
                if (m_PlayerAvatar != null && m_OpponentAvatar != null)
                {
                    m_PlayerAvatar.sprite = m_PlayerReaction;
                    m_OpponentAvatar.sprite = m_OpponentReaction;

                    LeanTween.delayedCall(m_Duration, (() =>
                    {
                        m_PlayerAvatar.sprite = m_DefaultPlayerSprite;
                        m_OpponentAvatar.sprite = m_DefaultOppSprite;
                    }));
                }
            }));
            // Set right away, before either delayed call has run.
            m_Finished = true;
        }

        public void OnUpdate()
        {
        }
    }
}
