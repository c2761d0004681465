using UnityEngine;

namespace Battleship.View.Grid
{
    /// <summary>
    /// A marker or preview that covers one cell.
    /// </summary>
    public interface IGridCellAttachment : IGridAttachment
    {
        bool Contains(Vector2 worldPosition);
    }
}
