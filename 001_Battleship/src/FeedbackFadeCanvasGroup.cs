/*
 * Fades a CanvasGroup's alpha from one value to another as a feedback step. OnStart runs a 0-to-1
 * tween, and each update maps that fraction onto the alpha range. Completion marks the step
 * finished, and OnEnd cancels any tween still running.
 */
using UnityEngine;
using Battleship.Feedback;
using Battleship.View;

namespace Battleship {
	public class FeedbackFadeCanvasGroup : IFeedback
	{
		public delegate void Callback();
		public event Callback OnSwitchText;

	    CanvasGroup m_Group;
	    LTDescr m_Tween;
		float m_Time;
		float m_From;
		float m_To;
		bool m_Finished;

		public FeedbackFadeCanvasGroup(CanvasGroup group, float from, float to, float time)
		{
		    m_Group = group;
			m_Time = time;
			m_From = from;
			m_To = to;
		}

		public void OnStart()
		{
			m_Finished = false;
			m_Tween = LeanTween.value(0,1,m_Time).setOnUpdate(this._AnimUpdate).setOnComplete(this._AnimComplete);
		}

		void _AnimUpdate(float t)
		{
			// Linear interpolation: from 1 to 0 at t = 0.25 gives an alpha of 0.75.
			m_Group.alpha = m_From + (m_To-m_From) * t;
		}
		
		void _AnimComplete()
		{
			// The tween reference is cleared on completion, so OnEnd does not cancel a tween id
			// that has already finished.
			m_Tween = null;
			m_Finished = true;
		}

		public void OnEnd()
		{
			if( m_Tween != null )
				LeanTween.cancel(m_Tween.id);
			m_Tween = null;
		}

		public void OnUpdate()
		{
		}

		public bool IsFinished()
		{
			return m_Finished;
		}

	}
}
