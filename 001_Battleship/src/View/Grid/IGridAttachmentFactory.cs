/*
 * Attachments come in two shapes. Single-cell markers and previews are placed at one Coord and
 * come back as IGridCellAttachment. Area previews come back as IGridCellGroupAttachment, built
 * from a set of cells, a location and, for most of them, a rotation.
 */
using Battleship.Data;

namespace Battleship.View.Grid
{
    /// <summary>
    /// Makes the markers and aim previews of one board view; each comes back registered and laid out.
    /// </summary>
    public interface IGridAttachmentFactory
    {
        /// <summary>
        /// The board view that the attachments made here belong to.
        /// </summary>
        IGridView gridView { get; }

        IGridCellAttachment CreateMinePreview(Coord cellId);

        IGridCellAttachment CreateMineAttachment(Coord cellId);

        IGridCellAttachment CreateSonarPreview(Coord cellId);

        IGridCellAttachment CreateSonarAttachment(Coord cellId);

        /// <summary>
        /// A group can later be moved, reshaped and rotated through SetLocation, SetCoordinates and
        /// SetRotation, and marked valid or invalid through SetValid.
        /// </summary>
        IGridCellGroupAttachment CreateBombPreview(Coord[] coordinates, Coord location, Coord.Rotation rotation);

        IGridCellGroupAttachment CreateArchersPreview(Coord[] coordinates, Coord location, Coord.Rotation rotation);

        IGridCellGroupAttachment CreateAirstrikePreview(Coord[] coordinates, Coord location, Coord.Rotation rotation);

        IGridCellGroupAttachment CreateTorpedoPreview(Coord[] coordinates, Coord location, Coord.Rotation rotation);

        IGridCellAttachment CreateSalvoPreview(Coord cellId);

        IGridCellAttachment CreateSurgicalStrikePreview(Coord cellId);

        IGridCellAttachment CreateShieldPreview(Coord cellId);

        IGridCellAttachment CreateCorvusPreview(Coord cellId);

        /// <summary>
        /// Unlike the other area previews, this one takes no rotation.
        /// </summary>
        IGridCellGroupAttachment CreateGuidedProjectilesPreview(Coord[] coordinates, Coord location);

        IGridCellAttachment CreateNearMissDetectorPreview(Coord cellId);

        IGridCellAttachment CreateDecoyPreview(Coord cellId);

        IGridCellAttachment CreateCellHighlight(Coord cellId);

        IGridCellGroupAttachment CreateCellGroupHighlight(Coord[] cells);

        /// <summary>
        /// Hit and miss markers, as opposed to the aim previews above.
        /// </summary>
        IGridCellAttachment CreateCellHitAttachment(Coord cellId);

        IGridCellAttachment CreateCellMissAttachment(Coord cellId);
    }
}
