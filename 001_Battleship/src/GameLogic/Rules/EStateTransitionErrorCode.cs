namespace Battleship.GameLogic.Rules
{
	/// <summary>
	/// Why a state cannot be entered: None when it can, else the rule that refused.
	/// </summary>
	public enum EStateTransitionErrorCode
	{
		None = 0,
		AIRadarRules,
		AISurgicalStrikeRules,
		FeedbackFinishedRule,
		HasEnergyForAbilityTransitionRule,
		HasEnergyTransitionRule,
		HasHitCellTransitionRule,
		HasIntactShipRule,
		HasMissedCellTransitionRule,
		HasNotReachedAbilityLimitTransitionRule,
		HasNotReachedActionLimitStateTransitionRule,
		HasNotReachedMoveShipLimitStateTransitionRule,
		HasNotReachedShotLimitOrPreviousWasHitTransitionRule,
		HasNotReachedShotLimitTransitionRule,
		HasUnattackedAndEmptyCellTransitionRule,
		HasValidBombAreaRule,
		HasValidBombardmentAreaRule,
		OpponentHasNotUsedJammerRule,
		Disabled,
		GameHasNotEndedRule,
		HasNoSingleShotsLeftRule
	}
}
