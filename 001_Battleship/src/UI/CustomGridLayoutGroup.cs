/*
 * Extends Unity's GridLayoutGroup so that cell size is derived from a parent RectTransform. In
 * Columns mode the cell width is fitted to a fixed column count, in Rows mode the cell height is
 * fitted to a fixed row count, and the other side follows from a ratio. The calculation runs in
 * Start and whenever RecalculateLayout is called with auto layout enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI {
    public class CustomGridLayoutGroup : GridLayoutGroup {
        public enum Orientation {
            Rows,
            Columns
        }

        [SerializeField]
        private bool m_EnableAutoLayout;

        [SerializeField]
        private Orientation m_Orientation;

        [SerializeField]
        private int m_NumRows;

        [SerializeField]
        private int m_NumCols;

        [SerializeField]
        private float m_CellWidthToHeightRatio;

        [SerializeField]
        private RectTransform m_ParentRectTransform;

        protected override void Start() {
            base.Start();
            RecalculateLayout();
        }

        public void RecalculateLayout() {
            if(m_EnableAutoLayout) {
                _SetupEntrySize();
            }
        }

        private void _SetupEntrySize() {
            float containerWidth = m_ParentRectTransform.rect.width;
            float containerHeight = m_ParentRectTransform.rect.height;

            float entryWidth = 0;
            float entryHeight = 0;

            // We need to deactivate Unitys auto calculation in order to avoid wrong calculation in relation with the uneven padding array
            constraint = Constraint.Flexible;
            if(m_Orientation == Orientation.Columns) {
                // Example: parent width 1000, spacing.x 10, 4 columns and padding 20 and 20 give
                // (1000 - 30 - 40) / 4 = 232.5, and a ratio of 1.5 gives a height of 348.75.
                // m_NumCols must be above zero.
                entryWidth = (containerWidth - spacing.x * (m_NumCols - 1) - (padding.left + padding.right)) / m_NumCols;
                entryHeight = entryWidth * m_CellWidthToHeightRatio;

                constraint = Constraint.FixedColumnCount;
                constraintCount = m_NumCols;
            } else if(m_Orientation == Orientation.Rows) {
                entryHeight = (containerHeight - spacing.y * (m_NumRows - 1) - (padding.top + padding.bottom)) / m_NumRows;
                // Here the ratio multiplies height into width, the reverse of the Columns case.
                entryWidth = entryHeight * m_CellWidthToHeightRatio;

                constraint = Constraint.FixedRowCount;
                constraintCount = m_NumRows;
            }
            cellSize = new Vector2(entryWidth, entryHeight);
        }
    }
}
