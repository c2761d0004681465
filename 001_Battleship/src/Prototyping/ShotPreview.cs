/*
 * Shows a shot pattern as a group of preview cells, each placed at a base coordinate plus one
 * pattern offset. Init creates one cell per offset, and SetLocation moves the whole group to a new
 * base. Init must run before SetLocation, which uses the cells and pattern it stores.
 */
using Battleship.Data;
using Battleship.View;
using UnityEngine;

namespace Battleship.Prototyping
{
    public class ShotPreview : MonoBehaviour
    {
        public GameObject m_CellPrefab;

        private Coord[] m_Pattern;
        private Coord m_Coords = new Coord(0, 0);
        private PreviewCell[] m_Cells;

        public void Init(TestGridView view, EPreviewTypes previewType, Coord[] pattern, Coord coords)
        {
            m_Pattern = pattern;
            m_Coords = coords;

            transform.position = view.transform.position;

            // One cell per offset: the pattern (0,0),(1,0) at base (3,4) covers cells (3,4) and
            // (4,4).
            m_Cells = new PreviewCell[pattern.Length];
            for (int i = 0; i < m_Cells.Length; ++i)
            {
                GameObject go = Instantiate(m_CellPrefab, transform);

                //Can use this to ignore board offset
                go.transform.localPosition = Vector3.zero;

                m_Cells[i] = go.GetComponent<PreviewCell>();
                m_Cells[i].Init(view, (m_Coords + pattern[i]), previewType);
            }
        }

        public void SetLocation(Coord coord)
        {
            m_Coords = coord;

            for (int i = 0; i < m_Cells.Length; ++i)
            {
                // Offsets that fall off the grid hide their cell, which returns once the group
                // moves back.
                m_Cells[i].SetLocation(m_Coords + m_Pattern[i]);
            }
        }
    }
}
