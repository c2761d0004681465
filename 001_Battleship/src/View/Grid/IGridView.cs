using UnityEngine;
using Battleship.Data;

namespace Battleship.View.Grid
{
    /// <summary>
    /// A player's board as the game logic and the feedbacks see it: UIGridView, or the 3D TestGridView.
    /// </summary>
    public interface IGridView : IView
    {
        IGridAttachmentFactory attachmentFactory { get; }

        ICellView GetCellByPosition(Vector2 worldPosition);

        ICellView GetCellByCoordinate(Coord coord);

        void Destroy();
    }
}
