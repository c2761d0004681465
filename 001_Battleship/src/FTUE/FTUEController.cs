/*
 * Tracks which tutorial lessons have been seen as one bit per lesson id in a single integer saved
 * to PlayerPrefs. A lesson is shown only if its bit is clear and a lesson with that id is
 * registered. Lessons add and remove themselves from the available list as their objects are
 * enabled and disabled. TriggerLesson shows the first registered match and keeps it as the current
 * lesson. Dismissal comes back through Dismissed, which logs completion the first time, sets and
 * saves the bit, and clears the current lesson.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battleship.FTUE
{
	public class FTUEController : FENLEREN.Singleton<FTUEController>
	{
        /// <summary>
        /// Reads the seen lessons in Awake, before MenuManager opens MainMenu, whose Setup triggers
        /// a lesson.
        /// </summary>
        private void Awake()
		{
            FENLEREN.Debugging.M.Log("FTUE", "FTUE Controller started " + EFTUEIds.ChainShot.ToString());
            m_LessonsShown = PlayerPrefs.GetInt( FTUE_KEY, 0 );
		}

        /// <summary>
        /// Passing true sets every bit, which marks all lessons as seen.
        /// </summary>
        public void Reset( bool disable )
        {
            m_LessonsShown = ( disable == true ) ? ~0 : 0;
            PlayerPrefs.SetInt( FTUE_KEY, m_LessonsShown );
        }

        public void SetAvailable( FTUELesson lesson )
        {
            m_AvailableLessons.Add( lesson );
        }

        public void SetUnavailable( FTUELesson lesson )
        {
            m_AvailableLessons.Remove( lesson );
        }

        public void TriggerLesson( EFTUEIds id )
        {
            FENLEREN.Debugging.M.Log( "FTUE", "Lesson triggered: " + id.ToString() );
            if ( IsShown( id ) == false )
            {
                // Only the first registered lesson with a matching id is shown. If none is
                // registered right now, nothing happens and the bit stays clear, so a later
                // trigger can still show it.
                for ( int i = 0; i < m_AvailableLessons.Count; ++i )
                {
                    if ( m_AvailableLessons[ i ].Id == id )
                    {
                        m_AvailableLessons[ i ].Show();
                        m_CurrentLesson = m_AvailableLessons[ i ];
                        break;
                    }
                }
            }
        }

        public bool IsShown( EFTUEIds id )
        {
            // Shifts the mask right by the id value and tests the low bit. For example, id 3 with
            // mask 0b1000 gives 1, so the lesson counts as shown. Ids must stay below 32, because
            // C# masks an int shift count to its low five bits.
            return ( ( m_LessonsShown >> (int)id ) & 1 ) == 1;
        }

        public void Dismissed( EFTUEIds lesson )
        {
            // The analytics event fires only on the first dismissal, because the check runs before
            // _SetShown sets the bit.
            if ( IsShown( lesson ) == false )
            {
                FENLEREN.Analytics.AnalyticsSystem.Instance.LogEvent( new FENLEREN.Analytics.AnalyticsEvent( "CompletedFTUE" ).AddParameter( "Step", lesson.ToString() ) );
            }

            _SetShown( lesson );
            m_CurrentLesson = null;
        }

        public FTUELesson GetCurrentLesson()
        {
            return m_CurrentLesson;
        }

        public void DismissCurrent()
        {
            if ( m_CurrentLesson != null )
            {
                m_CurrentLesson.Dismiss();
            }
        }

        private void _SetShown( EFTUEIds id )
        {
            // ORs in the lesson's bit and writes the whole mask back, so the seen state persists
            // across sessions.
            m_LessonsShown |= ( 1 << (int)id );
            PlayerPrefs.SetInt( FTUE_KEY, m_LessonsShown );
        }

        private const string                    FTUE_KEY = "ftue_lessons_shown";

        private FTUELesson                      m_CurrentLesson = null;
        private List<FTUELesson>                m_AvailableLessons = new List<FTUELesson>();
        private int                             m_LessonsShown = 0;
    }
}
