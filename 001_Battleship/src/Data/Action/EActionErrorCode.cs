/*
 * Lists the codes an action's check can end with: NoError, then one code per rule in alphabetical
 * order. No member has an explicit value, so inserting a rule renumbers every member after it.
 */
namespace Battleship.Data.Action
{
    /// <summary>
    /// The result of GameAction.CanDo and Game.ExecuteAction: NoError, or the code of the first
    /// rule that failed (named after that rule).
    /// </summary>
    public enum EActionErrorCode
    {
        /// <summary>
        /// Being first, NoError has the value 0, which is also what an unset EActionErrorCode
        /// holds.
        /// </summary>
        NoError,
        AbilityUsageLimitNotReachedRule,
        ActionMustBeUsedRule,
        AllShipCompartmentsAreHit,
        AllShipsMustBeDestroyedRule,
        CellMustBeHitRule,
        CellMustBeMissedOrExplodedMineRule,
        CellMustBeMissedRule,
        CellMustBeUnattackedOrMineRule,
        CellMustHaveClearRadiusRule,
        CellMustHaveClearSquareRule,
        CellMustHaveIntactShipCompartmentRule,
        CoordLimitMatchedRule,
        GameHasNotEndedRule,
        LimitedShotsPerTurnOrPreviousWasHitRule,
        LimitedTimesPerTurnRule,
        MustBePlayersTurnRule,
        MustHaveOneUnattackedCellInSquare,
        NumCellsMustBeAttackableRule,
        OpponentsCellMustBeUnattackedRule,
        OwnCellMustBeEmptyRule,
        OwnCellMustBeUnattackedRule,
        PlayerFleetMustHaveAbilityRule,
        PlayerMustHaveEnergyRule,
        ShipMustBeAttachableAtLocationRule,
        ShipMustBeDetachableRule,
        ShipMustBeOwnedRule
    }
}
