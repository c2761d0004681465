/*
 * Provides a small table framework. Table<T> keeps its entries in a list and parents each one
 * under the header or body transform at unit scale. TableEntry collects its child text labels and
 * its background image in Awake and declares Init, which fills the labels, and SetEntryStyle.
 * OverallTable and PlayerStatsTable each instantiate their entry prefab, fill it, add it and then
 * style it using its position in m_Entries. Header entries also count toward that position, which
 * decides the alternating background colours.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public class OverallTable : Table<OverallTableEntry>
    {
        [SerializeField]
        private OverallTableEntry m_TableEntryPrefab = null;

        public void AddEntry(bool isHeader, params string[] data)
        {
            // Created without a parent; _AddEntry reparents it under the header or the body.
            var e = Instantiate(m_TableEntryPrefab);
            e.Init(data);

            _AddEntry(e, isHeader);
        }

        public override void _AddEntry(OverallTableEntry entry, bool isHeader = false)
        {
            base._AddEntry(entry, isHeader);

            // The index counts every entry added so far, headers included. After one header, two
            // body rows get indices 1 and 2, so they take the odd colour and then the even colour.
            entry.SetEntryStyle(m_Entries.Count - 1, isHeader);
        }
    }

    public class OverallTableEntry : TableEntry
    {
        [SerializeField]
        private Material m_HeaderMat = null;
        [SerializeField]
        private Material m_BodyMat = null;

        public override void Init(params string[] data)
        {
            // Values go to labels by position, in the order GetComponentsInChildren found them.
            for (int i = 0; i < data.Length; ++i)
            {
                // the board will destroy all entries when initializing, regardless of whether they are active
                // this might cause a missing reference exception, so manually check for that.
                if (m_EntryLabels[i] != null)
                {
                    m_EntryLabels[i].text = data[i];
                }
            }
        }

        public override void SetEntryStyle(int index, bool isHeaderEntry)
        {
            if (!isHeaderEntry)
            {
                // Header rows keep the prefab's background colour.
                m_BgImage.color = (index % 2 == 0 ? m_EvenBgColor : m_OddBgColor);
            }

            for (int i = 0; i < m_EntryLabels.Length; ++i)
            {
                // the board will destroy all entries when initializing, regardless of whether they are active
                // this might cause a missing reference exception, so manually check for that.
                if (m_EntryLabels[i] != null)
                {
                    // Bold is cleared first, then re-added below for body rows in every column
                    // except the second, so header rows end up not bold.
                    m_EntryLabels[i].fontStyle &= ~TMPro.FontStyles.Bold;

                    m_EntryLabels[i].color = isHeaderEntry ? m_HeaderTextColor : m_BodyTextColor;

                    if (!isHeaderEntry)
                    {
                        m_EntryLabels[i].fontMaterial = m_BodyMat;
                        if (i != 1)
                        {
                            m_EntryLabels[i].fontStyle |= TMPro.FontStyles.Bold;
                            m_EntryLabels[i].fontSizeMax *= 1.2f;
                        }
                    }
                    else
                    {
                        m_EntryLabels[i].fontMaterial = m_HeaderMat;
                    }
                }
            }
        }
    }

    public class PlayerStatsTable : Table<PlayerStatsTableEntry>
    {
        [SerializeField]
        private PlayerStatsTableEntry m_TableEntryPrefab = null;
        [SerializeField]
        private Transform m_HorizontalSeparatorPrefab = null;
        
        public void AddEntry(bool isHeader, Sprite icon, params string[] data)
        {
            var e = Instantiate(m_TableEntryPrefab);
            e.Init(data);
            // The icon must be set before _AddEntry, because SetEntryStyle reads whether the icon
            // is active to choose the height and background.
            e.SetIcon(icon);

            _AddEntry(e, isHeader);
        }

        public void AddSeparator()
        {
            // Separators go straight into the body and are not added to m_Entries, so they don't
            // shift later rows' even or odd index.
            Instantiate(m_HorizontalSeparatorPrefab, m_TableBody);
        }

        public override void _AddEntry(PlayerStatsTableEntry entry, bool isHeader = false)
        {
            base._AddEntry(entry, isHeader);

            entry.SetEntryStyle(m_Entries.Count - 1, isHeader);
        }
    }

    public class PlayerStatsTableEntry : TableEntry
    {
        [SerializeField]
        private Material m_HeaderMat = null;
        [SerializeField]
        private Material m_BodyMat = null;
        [SerializeField]
        private Image m_EntryIcon = null;

        private LayoutElement m_LayoutElement;

        protected override void Awake()
        {
            // The base Awake must run first, because it fills m_EntryLabels and m_BgImage, which
            // Init and SetEntryStyle use.
            base.Awake();
            m_LayoutElement = GetComponent<LayoutElement>();
        }

        public override void Init(params string[] data)
        {
            for (int i = 0; i < data.Length; ++i)
            {
                // the board will destroy all entries when initializing, regardless of whether they are active
                // this might cause a missing reference exception, so manually check for that.
                if (m_EntryLabels[i] != null)
                {
                    m_EntryLabels[i].text = data[i];
                }
            }
        }

        public void SetIcon(Sprite icon)
        {
            if (icon != null)
            {
                m_EntryIcon.gameObject.SetActive(true);
                m_EntryIcon.sprite = icon;
            }
            else
            {
                m_EntryIcon.gameObject.SetActive(false);
            }
        }

        public override void SetEntryStyle(int index, bool isHeaderEntry)
        {
            // Only body rows that show an icon alternate their background; iconless rows keep the
            // prefab colour.
            if (!isHeaderEntry && m_EntryIcon.gameObject.activeSelf)
            {
                m_BgImage.color = (index % 2 == 0 ? m_EvenBgColor : m_OddBgColor);
            }

            // Rows with an icon are 115 tall; rows without one are 62.
            m_LayoutElement.preferredHeight = m_EntryIcon.gameObject.activeSelf ? 115 : 62;

            for (int i = 0; i < m_EntryLabels.Length; ++i)
            {
                // the board will destroy all entries when initializing, regardless of whether they are active
                // this might cause a missing reference exception, so manually check for that.
                if (m_EntryLabels[i] != null)
                {
                    if (!isHeaderEntry)
                    {
                        // In body rows, only the last column uses the body colour and material;
                        // the other columns are styled like the header.
                        m_EntryLabels[i].color = (i == m_EntryLabels.Length - 1 ? m_BodyTextColor : m_HeaderTextColor);
                        m_EntryLabels[i].fontStyle &= ~TMPro.FontStyles.Bold;

                        m_EntryLabels[i].fontMaterial = (i == m_EntryLabels.Length - 1 ? m_BodyMat : m_HeaderMat);
                    }
                    else
                    {
                        m_EntryLabels[i].color = m_HeaderTextColor;
                        m_EntryLabels[i].fontStyle |= TMPro.FontStyles.Bold;

                        m_EntryLabels[i].fontMaterial = m_HeaderMat;
                    }

                    // The second column is bold and has its maximum font size enlarged by 1.2× in
                    // both header and body rows.
                    if (i == 1)
                    {
                        m_EntryLabels[i].fontStyle |= TMPro.FontStyles.Bold;
                        m_EntryLabels[i].fontSizeMax *= 1.2f;
                    }
                }
            }
        }
    }

    public abstract class Table<T> : MonoBehaviour where T : TableEntry
    {
        [SerializeField]
        protected Transform m_TableHeader;
        [SerializeField]
        protected Transform m_TableBody;
        protected List<T> m_Entries;

        /// <summary>
        /// The list exists only after Awake, so entries can be added only once the table has been
        /// awakened.
        /// </summary>
        private void Awake()
        {
            m_Entries = new List<T>();
        }

        public virtual void _AddEntry(T entry, bool isHeader = false)
        {
            // SetParent keeps world transforms by default, so the scale is reset to one afterwards
            // to undo any scale carried over from the new parent.
            entry.transform.SetParent(isHeader ? m_TableHeader : m_TableBody);
            entry.transform.localScale = Vector3.one;
            m_Entries.Add(entry);
        }
    }

    public abstract class TableEntry : MonoBehaviour
    {
        [SerializeField]
        protected Color m_HeaderTextColor;
        [SerializeField]
        protected Color m_BodyTextColor;
        [SerializeField]
        protected Color m_OddBgColor;
        [SerializeField]
        protected Color m_EvenBgColor;

        protected TMPro.TextMeshProUGUI[] m_EntryLabels;
        protected Image m_BgImage;

        public abstract void Init(params string[] data);
        public abstract void SetEntryStyle(int index, bool isHeaderEntry);

        protected virtual void Awake()
        {
            // Without includeInactive, labels on inactive children are not collected and don't
            // take up a data position.
            m_EntryLabels = GetComponentsInChildren<TMPro.TextMeshProUGUI>();
            m_BgImage = GetComponent<Image>();
        }
    }
}
