/*
 * Builds and positions the preview of a multi-cell selection on the grid UI. It creates one
 * highlight image per shape coordinate on the grid view's cell layer, and under the given parent a
 * sliced outline (valid and invalid variants), a rotation icon and four arrows. UpdateLayout must
 * run after construction to place everything for a location and rotation. It also records the
 * outline size and arrow rest positions, which the looping tween callback reads to pulse the
 * outline and push the arrows outward. SetValid swaps the outline variant and recolours the
 * highlights, Contains hit-tests a point against the highlights, and Destroy cancels the tween and
 * removes every created object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Data;
using UnityEngine.UI.Extensions;

namespace Battleship.View
{
    public class UIGridPreviewMovableSelection
    {
        /// <summary>
        /// Order is up, right, down, left; index i pairs with arrow i, with the
        /// top/right/bottom/left order of EnableArrows(bool[]) and with the -90*i rotation given to
        /// each arrow.
        /// </summary>
        private static Vector2[] DIRECTIONS = new Vector2[]
       {
            new Vector2(0f, 1f),
            new Vector2(1f, 0f),
            new Vector2(0f, -1f),
            new Vector2(-1f, 0f)
        };

        private RectTransform m_Parent;
        private Image m_OutlineValid;
        private Image m_OutlineInvalid;
        private Image m_RotateIndicator;
        private Image[] m_Arrows = new Image[4];
        /// <summary>
        /// Kept so Destroy can cancel the endless ping-pong tween by its id.
        /// </summary>
        private LTDescr m_BounceOutline;

        /// <summary>
        /// Outline size including border compensation; written by UpdateLayout and read every tween
        /// update, so it is zero until UpdateLayout first runs.
        /// </summary>
        private Vector2 m_Size;
        private Vector2 m_Position;
        /// <summary>
        /// Added on each side of the outline, so the outline is 16 units wider and taller than the
        /// cell bounds.
        /// </summary>
        private float m_TextureBorderCompensation = 8f;
        /// <summary>
        /// Rotator size, arrow size and arrow offset are all fractions of one cell; m_ExpandSize is
        /// the pulse amplitude in units.
        /// </summary>
        private float m_RotatorSize = 0.55f;
        private float m_ExpandSize = 4f;
        private float m_ArrowOffset = 0.4f;
        private float m_ArrowSize = 0.25f;
        /// <summary>
        /// Rest positions of the arrows, set by UpdateLayout; the tween adds its offset to these
        /// instead of accumulating on the current position.
        /// </summary>
        private Vector2[] m_ArrowPositions = new Vector2[4];

        protected List<Image> m_HighlightedCells = new List<Image>();
        /// <summary>
        /// Unrotated offsets from the location; index i matches m_HighlightedCells[i] and
        /// m_AccentedHighlights entries.
        /// </summary>
        private Coord[] m_Coordinates;
        private bool m_Valid = true;

        /// <summary>
        /// Indices of accented shape cells, which get a lighter colour; entries are only ever
        /// added.
        /// </summary>
        private List<int> m_AccentedHighlights = new List<int>();

        public UIGridPreviewMovableSelection(RectTransform parent, Coord[] coordinates, UIGridView gridView)
        {
            m_Coordinates = coordinates;

            m_Parent = parent;            
            m_OutlineValid = CreateEmptyImage(parent, Image.Type.Sliced, "PreviewOutlineValid");
            m_OutlineValid.sprite = Resources.Load<Sprite>("Textures/GridAttachments/GridCellSelected");

            m_OutlineInvalid = CreateEmptyImage(parent, Image.Type.Sliced, "PreviewOutlineInValid");
            m_OutlineInvalid.sprite = Resources.Load<Sprite>("Textures/GridAttachments/GridCellInvalid");
            // Hidden at start because m_Valid starts true.
            m_OutlineInvalid.gameObject.SetActive(false);

            // Drives t from 0 to 1 over half a second and back forever, calling _OnAnimUpdate on
            // each update.
            m_BounceOutline = LeanTween.value(m_OutlineValid.gameObject, 0f, 1f, 0.5f);
            m_BounceOutline.setOnUpdate(_OnAnimUpdate);
            m_BounceOutline.setLoopPingPong();

            m_RotateIndicator = CreateEmptyImage(parent, Image.Type.Simple, "RotateIndicator");
            m_RotateIndicator.sprite = Resources.Load<Sprite>("Textures/GridAttachments/IconRotation");

            for(int i = 0; i < m_Arrows.Length; i++)
            {
                Image arrow = CreateEmptyImage(parent, Image.Type.Simple, "Arrow");
                arrow.sprite = Resources.Load<Sprite>("Textures/GridAttachments/IconArrow");
                m_Arrows[i] = arrow;
            }

            // The list is still empty in a new instance, so nothing is destroyed here.
            _ClearHighlightedCells();
            for (int i = 0; i < coordinates.Length; i++)
            {
                // Highlights go on the grid view's layer, not under parent, one per coordinate;
                // UpdateLayout and Contains rely on this one-to-one count.
                m_HighlightedCells.Add(CreateEmptyImage(gridView.m_SlightlyAboveCellLayer, Image.Type.Simple));
            }
        }

        public static Image CreateEmptyImage(RectTransform parent, Image.Type type = Image.Type.Simple, string name = "NewImage")
        {
            // The RectTransform is added at creation so the object is laid out as a UI element.
            GameObject obj = new GameObject(name, new System.Type[] { typeof(RectTransform) });
            // SetParent keeps the world position by default, so scale and local position are reset
            // right after.
            obj.transform.SetParent(parent);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            Image newImg = obj.AddComponent<Image>();
            newImg.type = type;
            return newImg;
        }

        private void _OnAnimUpdate(float t)
        {
            // Maps t in [0,1] to [-4,4]: t=0 gives -4, t=0.5 gives 0, t=1 gives +4, so the outline
            // grows and shrinks by up to 4 units around m_Size.
            float scale = -m_ExpandSize + t * (2f * m_ExpandSize);
            Vector2 sizeDif = new Vector2(m_Size.x + scale, m_Size.y + scale);

            m_OutlineValid.rectTransform.sizeDelta = sizeDif;
            m_OutlineInvalid.rectTransform.sizeDelta = sizeDif;
            for (int i = 0; i < m_Arrows.Length; i++)
            {
                // Each arrow slides along its own direction by the same amount, so arrows move
                // outward as the outline grows.
                m_Arrows[i].rectTransform.localPosition = m_ArrowPositions[i] + DIRECTIONS[i] * scale;
            }
        }

        public void EnableArrows(bool enableAll)
        {
            for (int i = 0; i < m_Arrows.Length; i++)
            {
                m_Arrows[i].gameObject.SetActive(enableAll);
            }
        }

        /// <summary>
        /// Needs at least four entries, read as top, right, bottom, left.
        /// </summary>
        public void EnableArrows(bool[] topRightBottomLeft)
        {
            for (int i = 0; i < m_Arrows.Length; i++)
            {
                m_Arrows[i].gameObject.SetActive(topRightBottomLeft[i]);
            }
        }

        public void EnableRotator(bool enable)
        {
            m_RotateIndicator.gameObject.SetActive(enable);
        }

        public void EnableHighlight(bool enable)
        {
            for (int i = 0; i < m_HighlightedCells.Count; i++)
            {              
                m_HighlightedCells[i].gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Accents every index whose coordinate equals coord, skipping indices already present; the
        /// colour only shows on the next _UpdateHighlightedCellColours call (from SetValid or
        /// UpdateLayout).
        /// </summary>
        public void SetAccentedHighlight(Coord coord)
        {
            for (int i = 0; i < m_Coordinates.Length; i++)
            {
                if (m_Coordinates[i] == coord && !m_AccentedHighlights.Contains(i))
                {
                    m_AccentedHighlights.Add(i);
                }
            }
        }

        /// <summary>
        /// Acts only on a change, so the first SetValid(true) does nothing because m_Valid starts
        /// true.
        /// </summary>
        public void SetValid(bool valid)
        {
            if (m_Valid != valid)
            {
                m_Valid = valid;
                _UpdateHighlightedCellColours();

                m_OutlineValid.gameObject.SetActive(m_Valid);
                m_OutlineInvalid.gameObject.SetActive(!m_Valid);
            }
        }

        private void _UpdateHighlightedCellColours()
        {
            for (int i = 0; i < m_HighlightedCells.Count; i++)
            {
                // Translucent blue when valid, translucent red when invalid.
                m_HighlightedCells[i].color = m_Valid ? new Color32(32, 158, 255, 90) : new Color32(254, 34, 34, 102);

                if (m_AccentedHighlights.Contains(i))
                {
                    var img = m_HighlightedCells[i];
                    // Lightens the accented cell by adding 0.1 to red, green and blue; alpha is
                    // left as set above.
                    img.color = img.color + new Color(0.1f, 0.1f, 0.1f, 0f);
                }
            }
        }

        /// <summary>
        /// Places each highlight one cell in size at location plus its offset rotated by rotation.
        /// The grid position goes to world space and then into the highlight parent's space. The
        /// same rotated cells then give a bounding box for the outline, rotator and arrows.
        /// </summary>
        public void UpdateLayout(UIGridView gridView, Coord location, Coord.Rotation rotation)
        {
            float size = gridView.cellSize;
            
            for(int i = 0; i < m_HighlightedCells.Count; i++)
            {
                Coord coord = location + m_Coordinates[i] * rotation;

                // Set the world position using the canvas as reference
                Vector2 worldPos = gridView.GetWorldPositionForCoordinate(coord);

                // Set the local position using the panel a reference
                Vector2 localPos = m_HighlightedCells[i].rectTransform.parent.InverseTransformPoint(worldPos);

                // Update layout. Center of the cell
                m_HighlightedCells[i].transform.localPosition = localPos;
                m_HighlightedCells[i].rectTransform.sizeDelta = new Vector2(size, size);
            }

            // Recolouring here makes accents set since the last SetValid change visible.
            _UpdateHighlightedCellColours();

            // Set the world position using the canvas as reference
            Vector2 worldCellPos = gridView.GetWorldCellStartPos();

            // Set the local position using the panel a reference
            Vector2 localCellPos = m_Parent.InverseTransformPoint(worldCellPos);

            // Outlines
            Coord[] coordinates = new Coord[m_Coordinates.Length];
            for (int i = 0; i < coordinates.Length; i++)
            {
                coordinates[i] = location + m_Coordinates[i] * rotation;
            }

            // An empty shape leaves the outline, rotator and arrows at their previous layout.
            if (coordinates.Length > 0)
            {
                Vector2[] boundingRect = GridUtils.GetBoundingRect(coordinates, localCellPos, gridView.cellSize, gridView.cellSpacing);
                Vector2 boundingSize = (boundingRect[1] - boundingRect[0]);
                // The center is taken from the two corners before the height is negated below.
                Vector2 boundingPosition = boundingRect[0] + (boundingSize / 2f); // center
                // The vertical extent of the corner difference is negated before it is used as a
                // size.
                boundingSize.y = -boundingSize.y;

                // Compensate texture border (invisible)
                m_Size = boundingSize + new Vector2(2f * m_TextureBorderCompensation, 2f * m_TextureBorderCompensation);
                m_Position = boundingPosition;

                m_OutlineValid.rectTransform.sizeDelta = m_Size;
                m_OutlineValid.rectTransform.anchoredPosition = boundingPosition;

                m_OutlineInvalid.rectTransform.sizeDelta = m_Size;
                m_OutlineInvalid.rectTransform.anchoredPosition = boundingPosition;

                // Rotation indicator
                m_RotateIndicator.rectTransform.anchoredPosition = m_Position;
                // Height is 0.55 cells and width follows the sprite's aspect ratio: with 50-unit
                // cells and a 64 by 32 sprite the icon is 55 by 27.5.
                float aspectRatio = (float)m_RotateIndicator.sprite.rect.width / (float)m_RotateIndicator.sprite.rect.height;
                m_RotateIndicator.rectTransform.sizeDelta = new Vector2(gridView.cellSize * m_RotatorSize * aspectRatio, gridView.cellSize * m_RotatorSize);
                m_RotateIndicator.color = new Color32(255, 255, 255, 100);

                // Arrows                
                for (int i = 0; i < m_Arrows.Length; i++)
                {
                    Image arrow = m_Arrows[i];
                    arrow.rectTransform.anchoredPosition = m_Position;

                    aspectRatio = (float)arrow.sprite.rect.width / (float)arrow.sprite.rect.height;
                    arrow.rectTransform.sizeDelta = new Vector2(gridView.cellSize * m_ArrowSize * aspectRatio, gridView.cellSize * m_ArrowSize);
                    arrow.color = new Color32(255, 255, 255, 100);

                    // Half the outline size projected on this arrow's direction, so the up arrow
                    // gets (0, h/2) and the right arrow (w/2, 0).
                    Vector2 direction = m_Size / 2f;
                    direction = new Vector2(DIRECTIONS[i].x * direction.x, DIRECTIONS[i].y * direction.y);

                    // Adds 0.4 cells past the edge: with a 116 by 66 outline and 50-unit cells,
                    // the right arrow rests at the center plus (78, 0).
                    m_ArrowPositions[i] = m_Position + direction + DIRECTIONS[i] * (m_ArrowOffset * size);
                    arrow.rectTransform.localPosition = m_ArrowPositions[i];
                    // Each arrow turns a further quarter-turn clockwise, matching the DIRECTIONS
                    // order.
                    arrow.rectTransform.localEulerAngles = new Vector3(0f, 0f, -90 * i);
                }
            }
        }

        private void _ClearHighlightedCells()
        {
            for(int i = 0; i < m_HighlightedCells.Count; i++)
            {
                GameObject.Destroy(m_HighlightedCells[i].gameObject);
            }

            m_HighlightedCells.Clear();
        }

        /// <summary>
        /// Converts the point into each highlight's local space and returns the first index whose
        /// rect contains it, or -1 if none do.
        /// </summary>
        public int Contains(Vector2 position)
        {
            for(int i = 0; i < m_HighlightedCells.Count; i++)
            {
                Vector2 localPosition = m_HighlightedCells[i].transform.InverseTransformPoint(position);
                if (m_HighlightedCells[i].rectTransform.rect.Contains(localPosition))
                {
                    return i;
                }                
            }

            return -1;
        }

        /// <summary>
        /// Leaves every reference null, so the instance cannot be laid out or queried again after
        /// this call.
        /// </summary>
        public void Destroy()
        {
            // Outline
            LeanTween.cancel(m_BounceOutline.id);
            m_BounceOutline = null;

            GameObject.Destroy(m_OutlineInvalid.gameObject);
            GameObject.Destroy(m_OutlineValid.gameObject);
            m_OutlineInvalid = null;
            m_OutlineValid = null;

            // Rotator
            GameObject.Destroy(m_RotateIndicator.gameObject);
            m_RotateIndicator = null;

            // Arrows
            for (int i = 0; i < m_Arrows.Length; i++)
            {
                // Skips arrows that were never set.
                if(m_Arrows[i] != null)
                {
                    GameObject.Destroy(m_Arrows[i].gameObject);
                }
                m_Arrows[i] = null;
            }

            // Clear
            _ClearHighlightedCells();
        }
    }
}
