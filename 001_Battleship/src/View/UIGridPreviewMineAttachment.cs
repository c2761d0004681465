/*
 * Previews a mine as a semi-transparent mine icon on one grid cell, together with a one-cell
 * selection whose rotator and highlight are turned off. Init records the grid view, location and
 * type, creates the icon under this object's rect, then calls SetCoordinates with the single local
 * cell (0,0). UpdateLayout converts the location's world position into the icon parent's space,
 * and lays the selection out at that location with rotation R0. Deactivate unregisters from the
 * grid view, destroys the selection and then destroys the game object.
 */
using Battleship.Data;
using Battleship.View.Grid;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.View
{
  public class UIGridPreviewMineAttachment : MonoBehaviour, IGridCellAttachment
  {
    private UIGridPreviewMovableSelection m_Selection;
    protected UIGridView m_GridView;
    protected Coord m_Location;
    protected GridAttachmentType m_AttachmentType;
    UnityEngine.UI.Image m_Icon;

    public Coord location { get { return m_Location; } }

    public IGridView gridView { get { return m_GridView; } }
    public GridAttachmentType attachmentType { get { return m_AttachmentType; } }
    public bool isVisible { get { return true; } }

    public void Init(UIGridView gridView, GridAttachmentType type, Coord location)
    {
      m_GridView = gridView;
      m_Location = location;
      m_AttachmentType = type;

      m_Icon = UIGridPreviewMovableSelection.CreateEmptyImage(transform as RectTransform, UnityEngine.UI.Image.Type.Simple, "MineIcon");
      // Loads the sprite from Resources by path, and gives it white with an alpha of 100 so that
      // it reads as a preview.
      m_Icon.sprite = Resources.Load<Sprite>("Textures/GridAttachments/PegMinePlaced");
      m_Icon.color = (Color)new Color32(255, 255, 255, 100);

      SetCoordinates(new Coord[] { new Coord(0, 0) });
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
    /// Reports a hit as a bool: true when the selection returns an index of 0 or more, and false
    /// when there is no selection.
    /// </summary>
    public bool Contains(Vector2 worldPosition)
    {
      if (m_Selection == null)
      {
        return false;
      }
      return m_Selection.Contains(worldPosition) >= 0;
    }

    public void SetLocation(Coord location)
    {
      m_Location = location;

      UpdateLayout();
    }

    public void SetCoordinates(Coord[] coordinates)
    {
      _ClearOutline();
      m_Selection = new UIGridPreviewMovableSelection(transform as RectTransform, coordinates, m_GridView);
      m_Selection.EnableRotator(false);
      m_Selection.EnableHighlight(false);

      UpdateLayout();
    }

    /// <summary>
    /// Does nothing, and isVisible always returns true.
    /// </summary>
    public void SetVisible(bool visible)
    {
    }

    public void SetValid(bool valid)
    {
      m_Selection.SetValid(valid);
    }

    public void Activate()
    {
      UpdateLayout();
    }

    public void UpdateLayout()
    {
      // Sizes the icon to one grid cell.
      m_Icon.rectTransform.sizeDelta = new Vector2(m_GridView.cellSize, m_GridView.cellSize);

      Vector2 worldPosition = m_GridView.GetWorldPositionForCoordinate(m_Location);
      // Converts the cell's world position into the icon parent's local space before placing the
      // icon.
      Vector2 localPosition = m_Icon.rectTransform.parent.InverseTransformPoint(worldPosition);

      Vector2 halfCellSize = m_Icon.rectTransform.sizeDelta / 2f;
      halfCellSize.y = -halfCellSize.y;

      m_Icon.transform.localPosition = localPosition;

      // Laid out at R0 regardless of any rotation, since a mine covers a single cell.
      if (m_Selection != null)
        m_Selection.UpdateLayout(m_GridView, m_Location, Coord.Rotation.R0);
    }
  }
}
