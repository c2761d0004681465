/*
 * Wraps one first-time lesson as a feedback step: starting it triggers the lesson by id, and the
 * step counts as finished once the controller reports that lesson shown.
 */
using Battleship.FTUE;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.Feedback;
using UnityEngine;
using FENLEREN;

namespace Battleship
{
	public class FeedbackFTUELesson : IFeedback
	{
	    private EFTUEIds m_Id;
		private bool m_Started;

		public FeedbackFTUELesson( EFTUEIds id )
		{
		    m_Id = id;
		}

		public void OnStart()
		{
			FENLEREN.Singleton<FTUEController>.Instance.TriggerLesson(m_Id);
		}

		public void OnUpdate() {}
		public void OnEnd() {}

		public bool IsFinished()
		{
			return FENLEREN.Singleton<FTUEController>.Instance.IsShown(m_Id);
		}
	}
}
