namespace Battleship.Missions
{
    /// <summary>
    /// Each name is the MissionObjective class that Mission creates by reflection; the order is
    /// that of the mission texts. MissionSystem draws random missions from the values 1 to 25, so
    /// HitAfterDestroyMission and CollectMedalsMission (which has no class) stay outside that range.
    /// None and Count are markers.
    /// </summary>
    public enum EMission
    {
        None,
        PlayGamesMission,
        PlayGamesCOMMission,
        PlayGamesMatchMakingMission,
        WinGamesMission,
        WinGamesCOMMission,
        WinGamesMatchMakingMission,
        WinGamesLessTurnsMission,
        WinGamesGreaterAccuracyMission,
        HitShipsMission,
        DestroyShipsMission,
        FireCellsMission,
        HitMoreInTurnMission,
        CollectTotalScoreMission,
        CollectScoreMatchMission,
        MissMission,
        PlayGamesCommanderMission,
        FirstShotCountMission,
        FirstBloodMission,
        PlayFirstGameMission,
        PlayGamesInArenaMission,
        WinGamesInRowMission,
        WinGameIntactShipMission,
        DestroyEntireShipMission,
        WinGameLessMissesMission,
        PlayTimeMission,
        HitAfterDestroyMission,
        CollectMedalsMission,
        Count
    }
}
