/*
 * Counts a turn timer down from a maximum, 30 seconds unless changed, and reports expiry through
 * UpdateTimer. The constructor picks the update routine once: matchmaking games and matches whose
 * opponent info flags a fake multiplayer match count down, while every other game uses a routine
 * that never expires. Crossing six seconds plays a countdown sound and shows a menu warning, and
 * each reset stops and hides them.
 */
using UnityEngine;

using Battleship.UI.MenuSystem;
using FENLEREN;
using FENLEREN.Debugging;
using Battleship.Audio;

namespace Battleship.Data.Logic
{
    public class MatchTimer
    {
        /// <summary>
        /// Seconds remaining at which the countdown warning fires.
        /// </summary>
        const float WARN_TIME = 6f;

        /// <summary>
        /// Whole seconds left, truncated toward zero, so 5.9 reads as 5.
        /// </summary>
        public int currTime
        {
            get
            {
                return (int)m_Timer;
            }
        }
        public float maxTime
        {
            get
            {
                return m_MaxTime;
            }
        }

        // Private
        float m_MaxTime = 30f;
        float m_Timer;
        Game m_Game;

        EVariation m_GameVariation;
        
        /// <summary>
        /// Chosen in the constructor; takes the frame delta and returns true when time has run out.
        /// </summary>
        System.Func<float, bool> m_UpdateMethod;
        
        public MatchTimer(Game game)
        {
            m_Game = game;
            m_GameVariation = game.GameModifiers.Variation;
            
            switch (m_GameVariation)
            {
                case EVariation.Matchmaking:
                    m_UpdateMethod = _UpdateTimerMP;
                    break;
                default:
                    // check if this is a fake MP game
                    if (m_Game.OpponentInfo != null && m_Game.OpponentInfo.IsFakeMPMatch)
                    {
                        m_UpdateMethod = _UpdateTimerMP;
                    }
                    else
                    {
                        m_UpdateMethod = _UpdateTimerSP;
                    }
                    break;

            }
            ResetTimer();
        }

        /// <summary>
        /// Only changes the maximum; the running timer picks it up at the next ResetTimer().
        /// </summary>
        public void SetTimerValue(float t)
        {
            m_MaxTime = t;
        }

        public void ResetTimer()
        {
            ResetTimer(m_MaxTime);
        }

        public void ResetTimer(float timer)
        {
            m_Timer = timer;
            // Stops the countdown sound only while the warning is showing, then hides the warning
            // in every case.
            if (MenuManager.Instance.timeWarning)
            {
                AudioSystem.Instance.StopAudioFile(EAudioFile.SoundCountdown5);
            }
            MenuManager.Instance.ToggleTimeWarning(false);
        }

        /// <summary>
        /// Calling without an argument passes the sentinel -1, which the multiplayer routine
        /// replaces with Time.deltaTime.
        /// </summary>
        public bool UpdateTimer(float dt=-1f)
        {
            return m_UpdateMethod.Invoke(dt);
        }

        bool _UpdateTimerMP(float dt)
        {
            if (!m_Game.m_Ended)
            {
                if (dt == -1f)
                {
                    dt = Time.deltaTime;
                }

                _CheckPlayerWarning(dt);

                m_Timer -= dt;

                // Returns true on every update once the timer is at or below zero, until it is
                // reset or the game ends.
                return  (m_Timer <= 0f);
            }

            M.Log("MatchTimer", "_UpdateTimerMP game ended");

            return false;
        }

        void _CheckPlayerWarning(float dt)
        {
            // Fires once, on the update that crosses WARN_TIME: at 6.02 with dt 0.033 the timer
            // moves to about 5.99, so the warning is issued; later updates start at or below 6 and
            // skip it.
            if (m_Timer > WARN_TIME && (m_Timer - dt) <= WARN_TIME)
            {
                _IssuePlayerWarning();
            }
        }

        void _IssuePlayerWarning()
        {
            M.Log("MatchTimer", "_IssuePlayerWarning");
            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundCountdown5);
            MenuManager.Instance.ToggleTimeWarning(true);
        }

        bool _UpdateTimerSP(float dt)
        {
            return false;
        }

        public void SyncGSTime(global::GameSparks.Api.Messages.GSMessage message)
        {
            M.Log("MatchTimer", message.JSONString);
        }

        /// <summary>
        /// Formats whole seconds as mm:ss: 75.9 seconds truncates to 75, giving "01:15".
        /// </summary>
        public string FormattedTime()
        {
            int minutes = (int)m_Timer / 60;
            int seconds = ((int)m_Timer % 60);

            string min = minutes.ToString().PadLeft(2, '0');
            string sec = seconds.ToString().PadLeft(2, '0');

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.AppendFormat("{0}:{1}", min, sec);

            return sb.ToString();
        }
    }
}
