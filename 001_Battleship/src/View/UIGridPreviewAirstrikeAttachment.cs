/*
 * Previews an airstrike's cells on the grid as a movable selection whose arrows run along the
 * strike's axis. Init records the grid view, type and coordinates, resets the location to (0,0)
 * and the rotation to R0, then calls SetCoordinates to build the selection. Later location or
 * rotation changes only store the value and lay the existing selection out again through
 * UpdateLayout. Deactivate unregisters from the grid view, destroys the selection and then
 * destroys the game object.
 */
using Battleship.Data;
using Battleship.View.Grid;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.View
{
  public class UIGridPreviewAirstrikeAttachment : MonoBehaviour, IGridCellGroupAttachment
  {
    private UIGridPreviewMovableSelection m_Selection;
    protected UIGridView m_GridView;
    protected GridAttachmentType m_AttachmentType;
    protected Coord[] m_Coordinates;
    protected Coord m_Location;
    protected Coord.Rotation m_Rotation;

    public Coord[] coordinates { get { return m_Coordinates; } }
    public Coord location { get { return m_Location; } }
    public Coord.Rotation rotation { get { return m_Rotation; } }
    public bool isVisible { get { return gameObject.activeSelf; } }

    public IGridView gridView { get { return m_GridView; } }
    public GridAttachmentType attachmentType { get { return m_AttachmentType; } }

    public void Init(UIGridView gridView, GridAttachmentType type, Coord[] coordinates)
    {
      m_GridView = gridView;
      m_Coordinates = coordinates;
      m_Rotation = Coord.Rotation.R0;
      m_Location = new Coord(0, 0);
      m_AttachmentType = type;

      SetCoordinates(coordinates);
    }

    /// <summary>
    /// Needs a selection, which SetCoordinates creates (Init calls it). It must not be called after
    /// Deactivate.
    /// </summary>
    public void SetValid(bool valid)
    {
      m_Selection.SetValid(valid);
    }

    public void UpdateLayout()
    {
      if (m_Selection != null)
            m_Selection.UpdateLayout(m_GridView, m_Location, m_Rotation);
    }

    public void Deactivate()
    {
      m_GridView.UnregisterAttachment(this);
      _ClearOutline();
      Destroy(gameObject);
    }

    void _ClearOutline()
    {
      if (m_Selection != null)
      {
        m_Selection.Destroy();
        m_Selection = null;
      }
    }

    /// <summary>
    /// Returns -1 when there is no selection. Otherwise it returns the selection's own result for
    /// the point.
    /// </summary>
    public int Contains(Vector2 worldPosition)
    {
      if (m_Selection == null)
      {
        return -1;
      }

      return m_Selection.Contains(worldPosition);
    }

    public void SetCoordinates(Coord[] coordinates)
    {
      m_Coordinates = coordinates;

      // The old selection is destroyed before the new one is made, so only one outline exists at a
      // time.
      _ClearOutline();
      m_Selection = new UIGridPreviewMovableSelection(transform as RectTransform, coordinates, m_GridView);

      // The axis is read from the first two coordinates, so at least two are needed. For
      // (0,0),(1,0) the x difference is 1, which enables arrows 0 and 2; a vertical strike enables
      // arrows 1 and 3.
      if((coordinates[1] - coordinates[0]).x != 0)
            m_Selection.EnableArrows(new[] { true, false, true, false });
        else
            m_Selection.EnableArrows(new[] { false, true, false, true });

      UpdateLayout();
    }

    public void SetLocation(Coord location)
    {
      m_Location = location;

      UpdateLayout();
    }

    public void SetRotation(Coord.Rotation rotation)
    {
      m_Rotation = rotation;

      UpdateLayout();
    }

    /// <summary>
    /// Visibility is the game object's active state, which is also what isVisible reads.
    /// </summary>
    public void SetVisible(bool visible)
    {
      gameObject.SetActive(visible);
    }

    public void Activate()
    {
      UpdateLayout();
    }
  }
}
