/*
 * Shows one marker on one grid cell as a UI element. Init binds it to a UIGridView, a coordinate,
 * and either a colour or a sprite. UpdateLayout then sizes it to the view's cellSize and moves it
 * to the view's position for that coordinate. SetLocation, SetVisible and Activate all rerun that
 * layout, so the marker follows coordinate or cell-size changes. Deactivate unregisters it from
 * the view and destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship.View.Grid;
using TMPro;
using Battleship.Data;

namespace Battleship.View
{
    public class UIGridCellAttachment : MonoBehaviour, IGridCellAttachment
    {
        protected Coord m_Coord;
        protected UIGridView m_GridView;
        protected Image m_Image;
        /// <summary>
        /// Stays null after the colour Init when the object has no TextMeshProUGUI child;
        /// UpdateLayout skips text sizing in that case.
        /// </summary>
        protected TextMeshProUGUI m_Text;
        protected GridAttachmentType m_AttachmentType;

        public IGridView gridView
        {
            get
            {
                return m_GridView;
            }
        }

        public Coord location
        {
            get
            {
                return m_Coord;
            }
        }

        public bool isVisible
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        public string text
        {
            get
            {
                return m_Text.text;
            }
        }

        public virtual GridAttachmentType attachmentType
        {
            get
            {
                return m_AttachmentType;
            }
        }

        public virtual void Init(UIGridView view, GridAttachmentType attachmentType, Coord cell, Color colour)
        {
            m_GridView = view;
            m_AttachmentType = attachmentType;
            m_Coord = cell;
            m_Image = GetComponent<Image>();

            // Adding an Image when none exists lets this overload work on a bare RectTransform
            // object.
            if (m_Image == null)
            {
                m_Image = gameObject.AddComponent<Image>();
            }

            m_Image.color = colour;
            m_Text = GetComponentInChildren<TextMeshProUGUI>();

            if (m_Text != null)
            {
                // UpdateLayout at the end of Init overwrites these. At cellSize 78 its ratios give
                // the same 45 and 6.
                m_Text.fontSize = 45f;
                m_Text.rectTransform.offsetMin = new Vector2(0, 6);
                m_Text.gameObject.SetActive(false);
            }

            UpdateLayout();
        }

        public virtual void Init(UIGridView view, GridAttachmentType attachmentType, Coord cell, Sprite texture)
        {
            m_GridView = view;
            m_AttachmentType = attachmentType;
            m_Coord = cell;
            m_Image = GetComponent<Image>();
            // This overload expects an existing Image and a TextMeshProUGUI child. White leaves
            // the sprite's own colours unchanged, because an Image multiplies its sprite by its
            // colour.
            m_Image.sprite = texture;
            m_Image.color = Color.white;
            m_Text = GetComponentInChildren<TextMeshProUGUI>();

            m_Text.gameObject.SetActive(false);

            UpdateLayout();
        }

        public Cell GetCell()
        {
            return m_GridView.GetCellByCoordinate(location).data;
        }

        public virtual void SetLocation(Coord coord)
        {
            m_Coord = coord;
            UpdateLayout();
        }

        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
            UpdateLayout();
        }

        public virtual void SetImage(Sprite sprite)
        {
            m_Image.sprite = sprite;
        }

        public virtual void SetColour(Color colour)
        {
            m_Image.color = colour;
        }

        public virtual void SetText(string text)
        {
            // An empty string hides the label; any other string shows it.
            m_Text.gameObject.SetActive(text != string.Empty);
            m_Text.text = text;
            m_Text.fontSize = 0.5769231f * m_GridView.cellSize;
            m_Text.rectTransform.offsetMin = new Vector2(0f, 0.07692308f * m_GridView.cellSize);
        }

        public virtual void UpdateLayout()
        {
            float cellSize = m_GridView.cellSize;
            float cellSpacing = m_GridView.cellSpacing;
            Coord coord = m_Coord;

            RectTransform rectTransform = transform as RectTransform;
            // Both anchors meet at one point, so sizeDelta is the absolute size. Example: with
            // cellSize 60, the marker is 60 by 60 whatever size its parent has.
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.sizeDelta = new Vector2(cellSize, cellSize);

            Vector2 position = m_GridView.GetPositionForCoordinate(coord);
            rectTransform.localPosition = new Vector3(position.x, position.y);

            if (m_Text != null)
            {
                m_Text.fontSize = 0.5769231f * m_GridView.cellSize;
                m_Text.rectTransform.offsetMin = new Vector2(0f, 0.07692308f * m_GridView.cellSize);
            }
        }

        public virtual bool Contains(Vector2 worldPosition)
        {
            RectTransform rect = transform as RectTransform;

            // Converts the point into this rect's local space, where rect is measured around the
            // pivot; only x and y are tested.
            Vector3 localPos = rect.InverseTransformPoint(worldPosition);

            return rect.rect.Contains(localPos);
        }

        public virtual void Activate()
        {
            UpdateLayout();
        }

        public virtual void Deactivate()
        {
            // Unregistered first. Destroy only takes effect at the end of the frame, so the object
            // lingers until then.
            m_GridView.UnregisterAttachment(this);
            Destroy(gameObject);
        }
    }
}
