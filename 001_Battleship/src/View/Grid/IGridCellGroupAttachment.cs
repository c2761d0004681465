using UnityEngine;
using Battleship.Data;

namespace Battleship.View.Grid
{
    /// <summary>
    /// A marker or preview that covers a group of cells around a location.
    /// </summary>
    public interface IGridCellGroupAttachment : IGridAttachment
    {
        Coord[] coordinates { get; }

        Coord.Rotation rotation { get; }

        /// <summary>
        /// The index of the cell of the group under the position, or -1.
        /// </summary>
        int Contains(Vector2 worldPosition);

        void SetCoordinates(Coord[] coordinates);

        void SetRotation(Coord.Rotation rotation);

        void SetValid(bool valid);
    }
}
