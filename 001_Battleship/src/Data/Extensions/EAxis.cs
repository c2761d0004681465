namespace Battleship.Data.Extensions
{
    /// <summary>
    /// Index into an ability's area: [X] is its width, [Y] its height.
    /// </summary>
    public enum EAxis
    {
        X,
        Y
    }
}
