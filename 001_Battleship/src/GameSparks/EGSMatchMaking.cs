namespace Battleship.GameSparks
{
    /// <summary>
    /// Outcome that GSMatchmaking gives its callback: 0 when an opponent is found, 1 when
    /// matchmaking was cancelled or failed.
    /// </summary>
    public enum EGSMatchMaking
    {
        Success = 0,
        Failure = 1
    }
}
