/*
 * Marks a set of grid cells with pulsing translucent blue squares, one Image for each coordinate.
 * It is a plain class, not a component, so it owns the images it creates under the grid view's
 * layer just above the cells, and it hides them one by one. Init builds the images through
 * SetCoordinates and then starts a looping tween that drives their alpha. Deactivate stops the
 * tween, unregisters from the grid view and destroys the images. The highlights never take part in
 * hit tests, and SetValid does nothing.
 */
using Battleship.Data;
using Battleship.View.Grid;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.View
{
  public class UIGridPreviewHighlights : IGridCellGroupAttachment
  {
    /// <summary>
    /// Holds the tween handle so that Deactivate can cancel it.
    /// </summary>
    LTDescr m_Glow;

    protected UIGridView m_GridView;
    protected GridAttachmentType m_AttachmentType;
    protected Coord[] m_Coordinates;
    protected Coord m_Location;
    protected Coord m_Direction;
    protected Coord.Rotation m_Rotation;

    protected bool m_Visible = true;

    List<UnityEngine.UI.Image> m_Highlights = new List<UnityEngine.UI.Image>();

    public Coord[] coordinates { get { return m_Coordinates; } }
    public Coord location { get { return m_Location; } }
    public Coord.Rotation rotation { get { return m_Rotation; } }
    public bool isVisible { get { return m_Visible; } }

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

      // Runs t from 0 to 1 over 0.5 seconds, then back again, without end. Each step calls
      // _UpdateAnim.
      m_Glow = LeanTween.value(0, 1, 0.5f).setLoopPingPong().setOnUpdate(_UpdateAnim);
    }

    /// <summary>
    /// Keeps the RGB values fixed and lerps alpha from 100/255 at t=0 down to 30/255 at t=1. For
    /// example, t=0.5 gives 65/255.
    /// </summary>
    public void _UpdateAnim(float t)
    {
      Color c = (Color)new Color32(35, 158, 255, 89);
      float top = (100f / 255f);
      float bottom = (30f / 255f);
      float a = Mathf.Lerp(top, bottom, t);

      c.a = a;

      for (int i = 0; i < m_Highlights.Count; ++i)
      {
        UnityEngine.UI.Image img = m_Highlights[i];
        img.color = c;
      }
    }

    /// <summary>
    /// Each image i is sized to one cell and placed at coordinate i. The stored location and
    /// rotation are not used here, so SetLocation and SetRotation only trigger a re-layout.
    /// </summary>
    public void UpdateLayout()
    {
      float cellSize = m_GridView.cellSize;

      for (int i = 0; i < m_Highlights.Count; ++i)
      {
        UnityEngine.UI.Image img = m_Highlights[i];
        img.rectTransform.sizeDelta = new Vector2(cellSize, cellSize);
        img.transform.localPosition = m_GridView.GetPositionForCoordinate(m_Coordinates[i]);
      }
    }

    public void Deactivate()
    {
      // The tween is cancelled before the images are destroyed, so no further update can touch
      // them.
      if (m_Glow != null)
      {
        LeanTween.cancel(m_Glow.id);
        m_Glow = null;
      }

      m_GridView.UnregisterAttachment(this);
      _ClearHighlights();
    }

    public void SetValid(bool valid)
    {
    }

    void _ClearHighlights()
    {
      for (int i = 0; i < m_Highlights.Count; ++i)
      {
        UnityEngine.UI.Image obj = m_Highlights[i];
        UnityEngine.Object.Destroy((obj.gameObject));
      }

      m_Highlights.Clear();
    }

    /// <summary>
    /// Always returns -1, so the highlights never report a hit.
    /// </summary>
    public int Contains(Vector2 worldPosition)
    {
      return -1;
    }

    public void SetCoordinates(Coord[] coordinates)
    {
      m_Coordinates = coordinates;
      _ClearHighlights();

      // Images are added in the same order as m_Coordinates, and UpdateLayout relies on that index
      // match.
      for (int i = 0; i < m_Coordinates.Length; ++i)
      {
        UnityEngine.UI.Image img = UIGridPreviewMovableSelection.CreateEmptyImage(m_GridView.m_SlightlyAboveCellLayer, UnityEngine.UI.Image.Type.Simple, "Highlight");
        // Sets the starting colour; the tween then overwrites the alpha on every update.
        img.color = (Color)new Color32(35, 158, 255, 89);

        m_Highlights.Add(img);
      }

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
    /// The flag is stored, and each image is also shown or hidden directly, because the class has
    /// no game object of its own.
    /// </summary>
    public void SetVisible(bool visible)
    {
      m_Visible = visible;

      for (int i = 0; i < m_Highlights.Count; ++i)
      {
        UnityEngine.UI.Image img = m_Highlights[i];
        img.gameObject.SetActive(visible);
      }
    }

    public void Activate()
    {
      UpdateLayout();
    }
  }
}
