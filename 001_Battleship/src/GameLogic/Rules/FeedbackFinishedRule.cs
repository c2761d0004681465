/*
 * Allows a state transition only once the shared feedback controller reports that its queued
 * feedback has finished.
 */
using Battleship.Data;

namespace Battleship.GameLogic.Rules
{
	class FeedbackFinishedRule : IStateTransitionRule
	{
		public bool Check(Game game, GamePlayer player, params object[] args)
		{
			return FeedbackController.Instance.IsFinished();
			
		}
		public EStateTransitionErrorCode GetErrorCode()
		{
			return EStateTransitionErrorCode.FeedbackFinishedRule;
		}
	}
}
