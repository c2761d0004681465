namespace Battleship.Crates
{
    /// <summary>
    /// The kind of a crate, the key of CrateSystem's crate settings. The kinds were set on the
    /// crate assets, which are not in this copy, and no code names one.
    /// </summary>
    public enum ECRATE
    {
    }
}
