/*
 * Previews a bomb's cells on the grid as a movable selection with its rotator turned off, and can
 * accent a single cell. Init records the grid view, type and coordinates, resets the location to
 * (0,0) and the rotation to R0, then calls SetCoordinates to build the selection. Setters store
 * their value and re-lay the selection out through UpdateLayout. Deactivate unregisters from the
 * grid view, destroys the selection and then destroys the game object.
 */
using Battleship.Data;
using Battleship.View.Grid;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.View
{
  public class UIGridPreviewBombAttachment : MonoBehaviour, IGridCellGroupAttachment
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

    public void UpdateLayout()
    {
      if (m_Selection != null)
            m_Selection.UpdateLayout(m_GridView, m_Location, m_Rotation);
    }

    /// <summary>
    /// Needs the selection created by SetCoordinates. It must not be called after Deactivate.
    /// </summary>
    public void SetValid(bool valid)
    {
      m_Selection.SetValid(valid);
    }

    /// <summary>
    /// Passes the coordinate to the selection, so it carries the same precondition as SetValid.
    /// </summary>
    public void SetAccentedHighlight(Coord coord)
    {
      m_Selection.SetAccentedHighlight(coord);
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
    /// Returns -1 when there is no selection. Otherwise it returns the selection's result for the
    /// point.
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

      _ClearOutline();
      m_Selection = new UIGridPreviewMovableSelection(transform as RectTransform, coordinates, m_GridView);
      // The rotator is hidden, but SetRotation still stores a rotation and passes it to the
      // layout.
      m_Selection.EnableRotator(false);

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
