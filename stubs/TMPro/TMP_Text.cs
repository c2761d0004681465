// Stands in for TMPro.TMP_Text: keeps a TextMesh Pro label's text and settings; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private float m_fontSize = 36f;
        [SerializeField] private float m_fontSizeMax = 72f;
        [SerializeField] private bool m_enableAutoSizing;
        [SerializeField] private TextAlignmentOptions m_textAlignment;
        [SerializeField] private FontStyles m_fontStyle;
        [SerializeField] private bool m_isRichText = true;
        [SerializeField] private Material m_fontMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        /// <summary>
        /// The alpha of the label's colour.
        /// </summary>
        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public float fontSizeMax
        {
            get { return m_fontSizeMax; }
            set { m_fontSizeMax = value; }
        }

        /// <summary>
        /// Turning this on never changes fontSize here, unlike TextMesh Pro, which fits the size up
        /// to fontSizeMax when it lays out the text.
        /// </summary>
        public bool enableAutoSizing
        {
            get { return m_enableAutoSizing; }
            set { m_enableAutoSizing = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }

        public FontStyles fontStyle
        {
            get { return m_fontStyle; }
            set { m_fontStyle = value; }
        }

        public bool richText
        {
            get { return m_isRichText; }
            set { m_isRichText = value; }
        }

        /// <summary>
        /// The label's font material; a label that was given none has a blank one of its own.
        /// </summary>
        public Material fontMaterial
        {
            // TextMesh Pro instead makes a copy of the label's shared font material.
            get
            {
                if (m_fontMaterial == null)
                {
                    m_fontMaterial = new Material();
                    m_fontMaterial.name = "Font Material";
                }
                return m_fontMaterial;
            }
            set { m_fontMaterial = value; }
        }
    }
}
