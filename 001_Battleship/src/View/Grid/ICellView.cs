using UnityEngine;
using Battleship.Data;

namespace Battleship.View.Grid
{
    /// <summary>
    /// One cell of a board view: UICellView, or the 3D CellView.
    /// </summary>
    public interface ICellView
    {
        Cell data { get; }

        bool Contains(Vector2 worldPosition);
    }
}
