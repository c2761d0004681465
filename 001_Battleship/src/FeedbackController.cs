/*
 * Plays queued feedback items one after another. Each item gets OnStart, then OnUpdate on every
 * Update until it reports finished, then OnEnd before the next item starts. The backing list is
 * reused across runs, with m_QueueLength marking how many entries are live, and the queue resets
 * itself after the last item ends. A forced reset is only flagged, and it is applied at the end of
 * the next Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Battleship
{
	public class FeedbackController
	{
		public static FeedbackController Instance
		{
			get
			{
				if ( s_Instance == null )
				{
					s_Instance = new FeedbackController();
				}

				return s_Instance;
			}
		}

		public bool IsFinished()
		{
			// Returns true whenever nothing is running, including the idle state with index -1.
			return m_CurrentIndex >= 0 && m_CurrentIndex < m_QueueLength ? false : true;
		}

		public void Reset()
		{
			m_CurrentIndex = -1;
			m_QueueLength = 0;
		}

		public void Start()
		{
			if ( m_QueueLength > 0 )
			{
				m_CurrentIndex = 0;
				m_Queue[ m_CurrentIndex ].OnStart();
			}
		}

		public void Append( Feedback.IFeedback feedback )
		{
			// Slots past m_QueueLength hold items from earlier runs and are overwritten instead of
			// removed, so the list only ever grows.
			if ( m_QueueLength >= m_Queue.Count )
			{
				m_Queue.Add( feedback );
			}
			else
			{
				m_Queue[ m_QueueLength ] = feedback;
			}

			m_QueueLength++;
		}

		public void Update()
		{
			// Items appended while idle start on the next Update without an explicit Start call.
			if ( m_CurrentIndex < 0 && m_QueueLength > 0 )
			{
				m_CurrentIndex = 0;
				m_Queue[ m_CurrentIndex ].OnStart();
			}

			if ( m_CurrentIndex >= 0 && m_CurrentIndex < m_QueueLength )
			{
				bool finished = m_Queue[ m_CurrentIndex ].IsFinished();
				if ( finished )
				{
					m_Queue[ m_CurrentIndex ].OnEnd();
					m_CurrentIndex++;
					if ( m_CurrentIndex < m_QueueLength )
					{
						m_Queue[ m_CurrentIndex ].OnStart();
					}
					else
					{
						Reset();
					}
				}
				else
				{
					m_Queue[ m_CurrentIndex ].OnUpdate();
				}
			}

			if ( m_ForceReset )
			{
				_ForceReset();
			}
		}

		public void ForceResetFlag()
		{
			m_ForceReset = true;
		}
		
		private void _ForceReset()
		{
			m_ForceReset = false;
			// Iterates the whole backing list, not just the live m_QueueLength entries.
			foreach ( Feedback.IFeedback f in m_Queue )
			{
				f.OnEnd();
			}
			Reset();
		}

		// Variables

		private static FeedbackController	s_Instance = null;
		private	List<Feedback.IFeedback>	m_Queue = new List<Feedback.IFeedback>();

		private int							m_CurrentIndex = -1;
		private int							m_QueueLength;

		private bool						m_ForceReset = false;
	}
}
