using Battleship.Data;

namespace Battleship.View.Grid
{
    /// <summary>
    /// A marker or preview laid over a board view and registered with it.
    /// </summary>
    public interface IGridAttachment
    {
        IGridView gridView { get; }

        GridAttachmentType attachmentType { get; }

        bool isVisible { get; }

        Coord location { get; }

        void Activate();

        void Deactivate();

        void UpdateLayout();

        void SetLocation(Coord location);

        void SetVisible(bool visible);
    }
}
