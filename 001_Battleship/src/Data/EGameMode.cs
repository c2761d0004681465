namespace Battleship.Data
{
    /// <summary>
    /// Stats keeps one slot per mode, indexed by the value, so there are exactly two.
    /// </summary>
    public enum EGameMode
    {
        Classic,
        Commanders
    }
}
