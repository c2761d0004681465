/*
 * Works out where every line of a board drawing goes inside a UI RectTransform placeholder: outer
 * border, cell separators, corner crosshairs, lines splitting each cell into sub-squares, ruler
 * ticks and ruler label anchors. Calculate must run first. It empties the result arrays and copies
 * the Params into adjustedParams, shrinking them for small cells. It then derives cell size,
 * spacing and start corners in rounded world units and turns them into placeholder-local values
 * with scaleCompensation and InverseTransformPoint. Last, it calls the other Calculate methods,
 * which read those fields. Results stay in public fields, and line lists hold point pairs, each
 * pair one segment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Descriptor;

namespace Battleship.View
{
    public class UIGridViewLayout
    {
        /// <summary>
        /// Drawing settings in world units; Calculate works on a copy, so the small-grid adjustment
        /// never changes a caller's instance.
        /// </summary>
        [Serializable]
        public class Params
        {
            public bool SmallGridView = false;

            /// <summary>
            /// When true, Calculate switches to thinner, simpler settings once a cell would get
            /// less than 35 world units.
            /// </summary>
            public bool AutoAdjustSizes = true;

            public bool GridOutlineBorder = true;
            public float GridOutlineBorderOffset = 5;
            public float GridOutlineBorderThickness = 5;

            public bool CellOutline = true;
            public float CellOutlineThickness = 2f;

            public bool CellSeperator = true;
            public float CellSeperatorThickness = 2f;

            public bool CellPattern = true;
            public float CellPatternThickness = 1f;
            /// <summary>
            /// Sub-squares per cell side; 3 gives two pattern lines each way, 1 gives none.
            /// </summary>
            public int CellPatternNumDivisions = 3;

            public bool CellCroshairs = true;
            public float CellCrosshairsSize = 5;
            public float CellCrosshairsThickness = 4f;

            public bool GridRulers = true;
            public float GridRulersSpace = 25;
            public float GridRulersOffset = 5;
            public float GridRulersSize = 8;
            public float GridRulersThickness = 2;
            public float GridSmallRulersSize = 4;
            public float GridSmallRulersThickness = 1;
            /// <summary>
            /// Small ticks between two large ruler ticks; 5 splits each cell into six equal steps.
            /// </summary>
            public int GridRulersNumSmall = 5;


            public Params()
            {

            }

            /// <summary>
            /// Copies every setting, field by field.
            /// </summary>
            public Params(Params other)
            {
                this.AutoAdjustSizes = other.AutoAdjustSizes;
                this.SmallGridView = other.SmallGridView;

                this.GridOutlineBorder = other.GridOutlineBorder;
                this.GridOutlineBorderOffset = other.GridOutlineBorderOffset;
                this.GridOutlineBorderThickness = other.GridOutlineBorderThickness;

                this.CellOutline = other.CellOutline;
                this.CellOutlineThickness = other.CellOutlineThickness;

                this.CellSeperator = other.CellSeperator;
                this.CellSeperatorThickness = other.CellSeperatorThickness;

                this.CellPattern = other.CellPattern;
                this.CellPatternThickness = other.CellPatternThickness;
                this.CellPatternNumDivisions = other.CellPatternNumDivisions;

                this.CellCroshairs = other.CellCroshairs;
                this.CellCrosshairsSize = other.CellCrosshairsSize;
                this.CellCrosshairsThickness = other.CellCrosshairsThickness;

                this.GridRulers = other.GridRulers;
                this.GridRulersSpace = other.GridRulersSpace;
                this.GridRulersOffset = other.GridRulersOffset;
                this.GridRulersSize = other.GridRulersSize;
                this.GridRulersThickness = other.GridRulersThickness;
                this.GridSmallRulersSize = other.GridSmallRulersSize;
                this.GridSmallRulersThickness = other.GridSmallRulersThickness;
                this.GridRulersNumSmall = other.GridRulersNumSmall;
            }
        }


        /// <summary>
        /// Whether the last Calculate chose the small-grid settings.
        /// </summary>
        public bool smallGridView;

        /// <summary>
        /// Outlines from LineUtils around the occupied cells; CalculateGridOutline offsets index 0
        /// farther than the rest.
        /// </summary>
        public LineUtils.Outline[] gridBorderOutline = new LineUtils.Outline[] { };
        /// <summary>
        /// Offset point arrays, one per entry of gridBorderOutline, in the same order.
        /// </summary>
        public List<Vector2[]> gridOutlines = new List<Vector2[]>();
        public Vector2 borderStartPos;
        public float gridBorderOutlineThickness;

        /// <summary>
        /// Separator lines as consecutive point pairs, each pair one segment.
        /// </summary>
        public Vector2[] cellOutline = new Vector2[] { };
        public Vector2 cellOutlineStartPos;
        public float cellOutlineThickness;

        public Vector2[] cellPattern = new Vector2[] { };

        /// <summary>
        /// Crosshair strokes as point pairs, at segment ends and at corners along the separators.
        /// </summary>
        public Vector2[] cellCrosshairs = new Vector2[] { };

        /// <summary>
        /// Large ruler ticks as point pairs; gridSmallRulers holds the ticks between them.
        /// </summary>
        public Vector2[] gridRulers = new Vector2[] { };
        public Vector2[] gridSmallRulers = new Vector2[] { };
        /// <summary>
        /// Label anchors: H has one entry per column, V one per row.
        /// </summary>
        public Vector2[] gridRulersLabelsH = new Vector2[] { };
        public Vector2[] gridRulersLabelsV = new Vector2[] { };
        public Vector2 gridRulersStart;

        /// <summary>
        /// Local units; cellSize includes the pattern lines inside a cell, and cellSize plus
        /// cellSpacing is the pitch from one cell to the next.
        /// </summary>
        public float cellSize;
        public float cellSpacing;
        public Vector2 cellStartPos;
        /// <summary>
        /// Local units per world unit, taken as rect width over world width; 800 over 400 gives 2.
        /// It scales every thickness and size on both axes.
        /// </summary>
        public float scaleCompensation;
        public float cellPatternThickness;
        public float cellPatternSize;
        public float cellCrosshairThickness;
        public float gridRulersThickness;
        public float gridRulersSpacing;
        public float gridRulersOffset;
        public float gridRulersSize;
        public float gridSmallRulersThickness;
        public float gridSmallRulersSize;
        public float gridRulersLabelSize;

        /// <summary>
        /// Working copy of the settings for the current layout; the other Calculate methods read
        /// it, so they give meaningful results only after Calculate.
        /// </summary>
        private Params adjustedParams = new Params();


        /// <summary>
        /// Rounds to the nearest whole world unit; Math.Round sends halves to the even neighbour,
        /// so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static float Adjust(float value)
        {
            return (float)System.Math.Round(value);
        }

        /// <summary>
        /// Empties every result array so a board with fewer cells keeps no lines from a previous
        /// layout; scalar fields keep old values until reassigned.
        /// </summary>
        private void _Clear()
        {
            gridBorderOutline = new LineUtils.Outline[] { };
            gridOutlines = new List<Vector2[]>();
            cellOutline = new Vector2[] { };
            cellPattern = new Vector2[] { };
            cellCrosshairs = new Vector2[] { };
            gridRulers = new Vector2[] { };
            gridSmallRulers = new Vector2[] { };
            gridRulersLabelsH = new Vector2[] { };
            gridRulersLabelsV = new Vector2[] { };
        }


        /// <summary>
        /// Example with a 500 by 500 world-unit placeholder, a rect 1000 wide, a 10 by 10 board and
        /// default Params: border takes 20 and rulers 50, leaving 430; 43 per cell is not under 35,
        /// so sizes stay; total cell (430 - 11*2)/10 = 40.8, sub-square (40.8 - 2)/3 floored to 12,
        /// total cell rebuilt as 12*3 + 2 = 38, table 38*10 + 2*11 = 402, offset round(215 - 201) =
        /// 14; with scaleCompensation 2, cellSize is 76 and cellSpacing 4.
        /// </summary>
        public void Calculate(RectTransform placeholder, ArenaDesc grid, Params inputParams = null)
        {
            this._Clear();

            RectTransform phRT = placeholder.transform as RectTransform;

            Vector3[] cornersW = new Vector3[4];
            phRT.GetWorldCorners(cornersW);

            Vector3[] cornersL = new Vector3[4];
            phRT.GetLocalCorners(cornersL);

            // A null argument means default settings.
            if (inputParams == null)
            {
                inputParams = new Params();
            }

            adjustedParams = new Params(inputParams);

            // Placeholder size in world units, from the bottom-left and top-right corners.
            float phWidth = cornersW[2].x - cornersW[0].x;
            float phHeight = cornersW[2].y - cornersW[0].y;

            float ratioX = placeholder.rect.width/phWidth;
            float ratioY = placeholder.rect.height /phHeight;
            scaleCompensation = ratioX;

            // Adjust PlaceHolder dimensions
            float phWidthAdjusted = Adjust(phWidth);
            float phHeightAdjusted = Adjust(phHeight);
            // Corner 1 of GetWorldCorners is the top-left, the origin that later positions step
            // right and down from.
            Vector2 phTopLeft = new Vector2(Adjust(cornersW[1].x), Adjust(cornersW[1].y));

            // Adjust grid space because of outline borders and rulers
            float borderSize = 2 * (adjustedParams.GridOutlineBorderOffset + adjustedParams.GridOutlineBorderThickness);
            // Border and ruler space are reserved on both sides of each axis before cells are
            // sized.
            float rulerSpace = 0;
            if (adjustedParams.GridRulers)
            {
                rulerSpace = 2 * adjustedParams.GridRulersSpace;
            }
            float gridSpaceWidth = phWidthAdjusted - borderSize - rulerSpace;
            float gridSpaceHeight = phHeightAdjusted - borderSize - rulerSpace;

            int numCellsWidth = grid.bounds.w;
            int numCellsHeight = grid.bounds.h;

            float sizeCellsWidth = gridSpaceWidth / numCellsWidth;
            float sizeCellsHeight = gridSpaceHeight / numCellsHeight;

            // The axis with the smaller per-cell space limits the square cell size; on a tie the
            // height is used.
            float biggestGridSpace = gridSpaceHeight;
            int numCellsMax = numCellsHeight;
            if (sizeCellsWidth < sizeCellsHeight)
            {
                numCellsMax = numCellsWidth;
                biggestGridSpace = gridSpaceWidth;
            }


            // check layout size
            float spacePerCell = biggestGridSpace / numCellsMax;

            // make small grid
            if (adjustedParams.AutoAdjustSizes && spacePerCell < 35)
            {
                // Small-grid settings: one-unit separators, no cell subdivision, thinner border,
                // shorter crosshairs and no rulers.
                adjustedParams.CellSeperatorThickness = 1;
                adjustedParams.CellPatternThickness = 1;
                adjustedParams.CellPatternNumDivisions = 1;
                adjustedParams.GridOutlineBorderThickness = 3;
                adjustedParams.CellCrosshairsThickness = adjustedParams.CellSeperatorThickness + 2;
                adjustedParams.GridOutlineBorderOffset = 3;
                adjustedParams.CellCrosshairsSize = 3;
                adjustedParams.SmallGridView = true;
                adjustedParams.GridRulers = false;
            }

            // Adjust cell size
            cellOutlineThickness = adjustedParams.CellSeperatorThickness;
            // Limiting axis space minus one separator per cell plus one, shared among its cells.
            float cellTotalSize = (biggestGridSpace - (numCellsMax + 1) * adjustedParams.CellSeperatorThickness) / numCellsMax;

            // Each cell holds NumDivisions sub-squares with pattern lines between them; the floor
            // keeps a sub-square a whole number of world units.
            float cellSize = (cellTotalSize - (adjustedParams.CellPatternNumDivisions - 1) * adjustedParams.CellPatternThickness) / adjustedParams.CellPatternNumDivisions;
            cellSize = (float)Math.Floor(cellSize);


            this.cellPatternThickness = adjustedParams.CellPatternThickness * scaleCompensation;
            this.cellPatternSize = cellSize * scaleCompensation;


            // Rebuilt from the floored sub-square so cells and the table are whole-unit sized;
            // leftover space goes into the centring offset.
            cellTotalSize = cellSize * adjustedParams.CellPatternNumDivisions + (adjustedParams.CellPatternNumDivisions - 1) * adjustedParams.CellPatternThickness;


            // A separator on each side of every cell, per axis, so a non-square board gets
            // different width and height.
            float totalTableWidth = cellTotalSize * numCellsWidth + adjustedParams.CellSeperatorThickness * (numCellsWidth + 1);
            float totalTableHeight = cellTotalSize * numCellsHeight + adjustedParams.CellSeperatorThickness * (numCellsHeight + 1);

            float startX = 0f;
            float startY = 0f;
            // Centres the table in the grid space; still world units, measured from the
            // placeholder's top-left.
            startX = Adjust(gridSpaceWidth / 2f - totalTableWidth / 2f);
            startY = Adjust(gridSpaceHeight / 2f - totalTableHeight / 2f);

            // Start position of table starting from center
            float halfPointX = cornersL[0].x + (cornersL[2].x - cornersL[0].x) / 2f;
            float halfPointY = cornersL[0].y + (cornersL[2].y - cornersL[0].y) / 2f;


            // Scale up to UI
            this.cellSize = cellTotalSize * scaleCompensation;
            // World sizes become local sizes here; the other methods do their position math with
            // these local values.
            this.cellSpacing = adjustedParams.CellSeperatorThickness * scaleCompensation;

            // Y is negated because positions move down from the top-left while world y grows
            // upward.
            this.gridRulersStart = phTopLeft + new Vector2(startX, -startY);

            if (adjustedParams.GridRulers)
            {
                // Skips past the ruler band on the left and top.
                this.gridRulersStart = this.gridRulersStart + new Vector2(adjustedParams.GridRulersSpace, -adjustedParams.GridRulersSpace);
            }

            Vector2 gridOutlineStartPosAdjusted = this.gridRulersStart;

            this.gridRulersStart = this.gridRulersStart - new Vector2(2, -2);

            // The border starts at the table corner; cell outlines start further in by border
            // thickness plus border offset.
            borderStartPos = gridOutlineStartPosAdjusted;
            gridOutlineStartPosAdjusted.x += adjustedParams.GridOutlineBorderThickness + adjustedParams.GridOutlineBorderOffset;
            gridOutlineStartPosAdjusted.y -= adjustedParams.GridOutlineBorderThickness + adjustedParams.GridOutlineBorderOffset;

            // The first separator's centre line sits half a separator in from that corner, and the
            // first cell's centre one separator plus half a cell in.
            cellOutlineStartPos = gridOutlineStartPosAdjusted + new Vector2(adjustedParams.CellSeperatorThickness / 2, -adjustedParams.CellSeperatorThickness / 2);
            cellStartPos = gridOutlineStartPosAdjusted + new Vector2(adjustedParams.CellSeperatorThickness + cellTotalSize / 2, -adjustedParams.CellSeperatorThickness - cellTotalSize / 2);

            // Start points were found in world space and are made local to the placeholder, the
            // space of all result arrays.
            borderStartPos = placeholder.InverseTransformPoint(borderStartPos);
            cellOutlineStartPos = placeholder.InverseTransformPoint(cellOutlineStartPos);
            cellStartPos = placeholder.InverseTransformPoint(cellStartPos);
            gridRulersStart = placeholder.InverseTransformPoint(gridRulersStart);
            // Ruler ticks are placed relative to the first separator's centre line, the same
            // origin as the cell outlines.
            gridRulersStart = cellOutlineStartPos;

            // Replaces the world-unit value stored earlier with the local one.
            this.cellOutlineThickness = adjustedParams.CellSeperatorThickness * scaleCompensation;
            this.gridRulersSize = adjustedParams.GridRulersSize * scaleCompensation;
            this.gridRulersThickness = adjustedParams.GridRulersThickness * scaleCompensation;
            this.gridSmallRulersSize = adjustedParams.GridSmallRulersSize * scaleCompensation;
            this.gridSmallRulersThickness = adjustedParams.GridSmallRulersThickness * scaleCompensation;

            // These calls rely on cellSize, cellSpacing, the start points and scaleCompensation
            // set above; the pattern also needs cellOutlineThickness.
            if (adjustedParams.GridRulers)
            {
                CalculateGridRulers(grid);
            }

            CalculateGridOutline(grid);

            CalculateCellOutline(grid, true);

            CalculateCellPattern(grid);

            this.smallGridView = adjustedParams.SmallGridView;
        }


        /// <summary>
        /// Builds ticks on all four sides: a large tick at every cell boundary, small ticks
        /// between, and one label anchor per row and column; each boundary adds a left and right
        /// tick for rows, top and bottom for columns.
        /// </summary>
        public void CalculateGridRulers(ArenaDesc grid)
        {
            List<Vector2> rulers = new List<Vector2>();
            List<Vector2> smallRulers = new List<Vector2>();

            gridRulersLabelsH = new Vector2[grid.bounds.w];
            gridRulersLabelsV = new Vector2[grid.bounds.h];

            this.gridRulersOffset = adjustedParams.GridRulersOffset * scaleCompensation;
            // Label room is the ruler band less the small tick and gap: with defaults (25 - 4 - 5)
            // times scaleCompensation.
            this.gridRulersLabelSize = (adjustedParams.GridRulersSpace - adjustedParams.GridSmallRulersSize - adjustedParams.GridRulersOffset) * scaleCompensation;

            // Ticks sit outside the separators by border offset, border thickness, outline
            // thickness and ruler gap, on the left and top.
            float offsetStartX = -(adjustedParams.GridOutlineBorderOffset + adjustedParams.GridOutlineBorderThickness + adjustedParams.CellOutlineThickness + adjustedParams.GridRulersOffset) * scaleCompensation;
            float offsetStartY = (adjustedParams.GridOutlineBorderOffset + adjustedParams.GridOutlineBorderThickness + adjustedParams.CellOutlineThickness + adjustedParams.GridRulersOffset) * scaleCompensation;
            // offsetEndY is the x of the right-hand ticks, one pitch per column past the left
            // start; offsetEndX is the y of the bottom ticks, one pitch per row below the top.
            float offsetEndX = -offsetStartY - (this.cellSize + this.cellSpacing) * grid.bounds.h;
            float offsetEndY = -offsetStartX + (this.cellSize + this.cellSpacing) * grid.bounds.w;

            // h + 1 boundaries for h rows; the last has no small ticks or label after it.
            for (int i = 0; i < grid.bounds.h+1; i++)
            {
                // With pitch 80, boundary 3 lies 240 below the start.
                float posY = -(i * (this.cellSize + this.cellSpacing));

                rulers.Add(this.gridRulersStart + new Vector2(offsetStartX - gridRulersSize, posY));
                rulers.Add(this.gridRulersStart + new Vector2(offsetStartX, posY));
                rulers.Add(this.gridRulersStart + new Vector2(offsetEndY + gridRulersSize, posY));
                rulers.Add(this.gridRulersStart + new Vector2(offsetEndY, posY));

                if (i < grid.bounds.h)
                {
                    // Small ticks divide the cell, not the pitch: cellSize 76 with 5 ticks gives
                    // steps of about 12.67.
                    float sizePerSmall = this.cellSize / (adjustedParams.GridRulersNumSmall + 1);

                    for (int j = 0; j < adjustedParams.GridRulersNumSmall; j++)
                    {
                        float posYTemp = posY - (sizePerSmall * (j + 1));

                        smallRulers.Add(this.gridRulersStart + new Vector2(offsetStartX - gridSmallRulersSize, posYTemp));
                        smallRulers.Add(this.gridRulersStart + new Vector2(offsetStartX, posYTemp));
                        smallRulers.Add(this.gridRulersStart + new Vector2(offsetEndY + gridSmallRulersSize, posYTemp));
                        smallRulers.Add(this.gridRulersStart + new Vector2(offsetEndY, posYTemp));
                    }

                    // Row label anchor: midway down the row, left of the ticks, moved left by half
                    // the label size.
                    this.gridRulersLabelsV[i] = this.gridRulersStart + new Vector2(offsetStartX - gridSmallRulersSize * 1.5f, posY - this.cellSize / 2) + new Vector2(-this.gridRulersLabelSize / 2, 0);
                }
                
            }

            for (int i = 0; i < grid.bounds.w + 1; i++)
            {
                float posX = i * (this.cellSize + this.cellSpacing);

                rulers.Add(this.gridRulersStart + new Vector2(posX, offsetStartY + gridRulersSize));
                rulers.Add(this.gridRulersStart + new Vector2(posX, offsetStartY));
                rulers.Add(this.gridRulersStart + new Vector2(posX, offsetEndX - gridRulersSize));
                rulers.Add(this.gridRulersStart + new Vector2(posX, offsetEndX));

                if (i < grid.bounds.w)
                {
                    float sizePerSmall = this.cellSize / (adjustedParams.GridRulersNumSmall + 1);

                    for (int j = 0; j < adjustedParams.GridRulersNumSmall; j++)
                    {
                        float posXTemp = posX + (sizePerSmall * (j + 1));

                        smallRulers.Add(this.gridRulersStart + new Vector2(posXTemp, offsetStartY + gridSmallRulersSize));
                        smallRulers.Add(this.gridRulersStart + new Vector2(posXTemp, offsetStartY));
                        smallRulers.Add(this.gridRulersStart + new Vector2(posXTemp, offsetEndX - gridSmallRulersSize));
                        smallRulers.Add(this.gridRulersStart + new Vector2(posXTemp, offsetEndX));
                    }

                    // Column label anchor: middle of the column above the top ticks; subtracting a
                    // negative y raises it by half the label size.
                    this.gridRulersLabelsH[i] = this.gridRulersStart + new Vector2(posX + this.cellSize / 2,offsetStartY + gridSmallRulersSize * 1.5f)- new Vector2( 0,-this.gridRulersLabelSize/2);
                }
            }

            gridRulers = rulers.ToArray();
            gridSmallRulers = smallRulers.ToArray();
        }


        /// <summary>
        /// Outlines the board shape from its cells' coordinates, in grid.cells order, and turns
        /// each outline into offset points.
        /// </summary>
        public void CalculateGridOutline(ArenaDesc grid)
        {
			Coord[] occupiedCoordinates = new Coord[grid.cells.Length];

			for (int i=0;i<grid.cells.Length;i++)
			{
				occupiedCoordinates[i] = grid.cells[i].id;
			}

            // Cleared here as well, so calling this method alone also replaces earlier outlines.
            gridOutlines.Clear();
            this.gridBorderOutline = LineUtils.CreateNormalisedOutline(occupiedCoordinates);
            // With no outline, gridOutlines stays empty and gridBorderOutlineThickness keeps its
            // previous value.
            if (this.gridBorderOutline.Length > 0)
            {
                // Offset for the first outline: border offset, half border thickness and one
                // separator; defaults with scale 2 give (5 + 2.5 + 2) * 2 = 19 local units.
                float otherOffset = (adjustedParams.GridOutlineBorderOffset + 0.5f * adjustedParams.GridOutlineBorderThickness + adjustedParams.CellSeperatorThickness) * scaleCompensation;

                Vector2[] gridOutline = this.gridBorderOutline[0].Offset(cellStartPos, cellSize, cellSpacing, otherOffset);
                gridOutlines.Add(gridOutline);
                // Set before the loop, which uses half of it as the offset of every further
                // outline.
                this.gridBorderOutlineThickness = adjustedParams.GridOutlineBorderThickness * scaleCompensation;

                
                for (int i = 1; i < this.gridBorderOutline.Length; i++)
                {
                    gridOutline = gridBorderOutline[i].Offset(cellStartPos, cellSize, cellSpacing, 0.5f * gridBorderOutlineThickness);
                    gridOutlines.Add(gridOutline);
                }
            }
        }


        /// <summary>
        /// Traces each horizontal and vertical grid line, emitting a segment only where a cell
        /// touches the line, plus optional crosshair strokes at segment ends and at each corner
        /// inside a segment.
        /// </summary>
        public void CalculateCellOutline(ArenaDesc grid, bool doCrosshairs)
        {
            List<Vector2> cellOutlines = new List<Vector2>();
            List<Vector2> cellCrosshairs = new List<Vector2>();

            // Scaled crosshair arm length; defaults with scale 2 give 10.
            float crosshirSize = adjustedParams.CellCrosshairsSize * scaleCompensation;

            float halfPatternSize = 0;

            // Horizontal (Top and bottom) and verticale cell line outlines
            for (int i = -1; i < grid.bounds.h; i++)
            {
                // Row i's line is the one below row i, so starting at -1 covers the top edge; scan
                // state resets per line, so segments never join across lines.
                bool takingHorizontal = false;
                Vector2 start = new Vector2();
                // j runs to w, one past the last column, so the corner after the last column can
                // close a segment reaching it.
                for (int j = 0; j < grid.bounds.w + 1; j++)
                {
                    // The line exists if the cell above or below is occupied, which covers outer
                    // edges and inner separators alike.
                    bool gridLine = grid[i,j] != null || grid[i+1,j] != null;

                    if (gridLine)
                    {
                        // outline segment starts
                        if (!takingHorizontal)
                        {
                            takingHorizontal = true;

                            // Corner of column j on this line: with pitch 80, j = 2 on the line
                            // below row 0 is at (160, -80) from cellOutlineStartPos.
                            Vector2 curPoint = cellOutlineStartPos + new Vector2(j * (this.cellSize + this.cellSpacing), -(i + 1) * (this.cellSize + this.cellSpacing));
                            start = curPoint;
                            cellOutlines.Add(curPoint);

                            // At a segment's first corner the crosshair runs inward only, by half
                            // a separator plus the arm length.
                            if (doCrosshairs)
                            {
                                Vector2 crosshairStart = cellOutlineStartPos + new Vector2(j * (this.cellSize + this.cellSpacing), -(i + 1) * (this.cellSize + this.cellSpacing));
                                Vector2 crosshairEnd = crosshairStart + new Vector2(cellOutlineThickness / 2f + crosshirSize, 0);
                                cellCrosshairs.Add(crosshairStart);
                                cellCrosshairs.Add(crosshairEnd);
                            }
                        }
                        else if (doCrosshairs)
                        {
                            Vector2 crosshairStart = cellOutlineStartPos + new Vector2(j * (this.cellSize + this.cellSpacing), -(i + 1) * (this.cellSize + this.cellSpacing));

                            // At inner corners the crosshair spans one arm on each side plus the
                            // separator width.
                            Vector2 crosshairStart1 = cellOutlineStartPos + new Vector2(j * (this.cellSize + this.cellSpacing), -(i + 1) * (this.cellSize + this.cellSpacing)) - new Vector2(crosshirSize, 0) - new Vector2(cellOutlineThickness / 2f, 0);
                            Vector2 crosshairEnd1 = crosshairStart1 + new Vector2(2 * crosshirSize + cellOutlineThickness, 0);
                            cellCrosshairs.Add(crosshairStart1);
                            cellCrosshairs.Add(crosshairEnd1);
                        }
                    }
                    // outline segment stops
                    else if (takingHorizontal)
                    {
                        // The segment ends at the corner after the last touched cell, the second
                        // point of the pair.
                        Vector2 curPoint = cellOutlineStartPos + new Vector2(j * (this.cellSize + this.cellSpacing), -(i + 1) * (this.cellSize + this.cellSpacing));
                        cellOutlines.Add(curPoint);

                        takingHorizontal = false;

                        if (doCrosshairs)
                        {
                            // The closing crosshair runs from one arm before the corner to the
                            // corner.
                            Vector2 crosshairStart = cellOutlineStartPos + new Vector2(j * (this.cellSize + this.cellSpacing), -(i + 1) * (this.cellSize + this.cellSpacing)) - new Vector2(crosshirSize, 0) - new Vector2(cellOutlineThickness / 2f, 0);
                            Vector2 crosshairEnd = curPoint;
                            cellCrosshairs.Add(crosshairStart);
                            cellCrosshairs.Add(crosshairEnd);
                        }
                    }
                }
            }


            // Same scan for vertical lines: i is the column left of the line, j walks down the
            // rows.
            for (int i = -1; i < grid.bounds.w; i++)
            {
                bool takingUp = false;
                Vector2 start = new Vector2();
                for (int j = 0; j < grid.bounds.h + 1; j++)
                {
                    bool gridLine = grid[j, i] != null || grid[j, i + 1] != null;

                    if (gridLine)
                    {
                        // outline segment starts
                        if (!takingUp)
                        {
                            takingUp = true;

                            Vector2 curPoint = cellOutlineStartPos + new Vector2((i + 1) * (this.cellSize + this.cellSpacing), -j * (this.cellSize + this.cellSpacing));
                            start = curPoint;
                            cellOutlines.Add(curPoint);

                            if (doCrosshairs)
                            {
                                Vector2 crosshairStart = cellOutlineStartPos + new Vector2((i + 1) * (this.cellSize + this.cellSpacing), -j * (this.cellSize + this.cellSpacing));
                                // Vertical crosshairs point down from the top of a segment.
                                Vector2 crosshairEnd = crosshairStart - new Vector2(0, cellOutlineThickness / 2f + crosshirSize);

                                cellCrosshairs.Add(crosshairStart);
                                cellCrosshairs.Add(crosshairEnd);
                            }
                        }
                        else if (doCrosshairs)
                        {

                            // Inner vertical crosshair: from half a separator plus one arm above
                            // the corner, down by the separator plus two arms.
                            Vector2 crosshairStart = cellOutlineStartPos + new Vector2((i + 1) * (this.cellSize + this.cellSpacing), -j * (this.cellSize + this.cellSpacing)) + new Vector2(0, cellOutlineThickness / 2f);
                            Vector2 crosshairEnd = crosshairStart + new Vector2(0, crosshirSize);
                            Vector2 crosshairEnd1 = crosshairEnd - new Vector2(0, cellOutlineThickness + 2 * crosshirSize);
                            cellCrosshairs.Add(crosshairEnd);
                            cellCrosshairs.Add(crosshairEnd1);
                        }
                    }
                    // outline segment stops
                     else if (takingUp)
                    {
                        // The vertical segment's end point is raised by half a separator.
                        Vector2 curPoint = cellOutlineStartPos + new Vector2((i + 1) * (this.cellSize + this.cellSpacing), -j * (this.cellSize + this.cellSpacing)) + new Vector2(0, cellOutlineThickness / 2f);
                        cellOutlines.Add(curPoint);

                        takingUp = false;

                        if (doCrosshairs)
                        {
                            Vector2 cresshairsStart = curPoint + new Vector2(0, crosshirSize);
                            Vector2 crosshairEnd = curPoint;
                            cellCrosshairs.Add(cresshairsStart);
                            cellCrosshairs.Add(crosshairEnd);
                        }
                    }
                }
            }

            // Reassigned in local units from adjustedParams.
            cellOutlineThickness = adjustedParams.CellSeperatorThickness * scaleCompensation;
            this.cellOutline = cellOutlines.ToArray();

            // When doCrosshairs is false, cellCrosshairs keeps what it held; after Calculate's
            // _Clear that is empty.
            if (doCrosshairs)
            {
                cellCrosshairThickness = adjustedParams.CellCrosshairsThickness * scaleCompensation;

                this.cellCrosshairs = cellCrosshairs.ToArray();
            }
        }


        /// <summary>
        /// Adds lines splitting cells into CellPatternNumDivisions sub-squares per side, one line
        /// across each unbroken run of occupied cells in a row or column rather than per cell; with
        /// one division nothing is added.
        /// </summary>
        public void CalculateCellPattern(ArenaDesc grid)
        {
            List<Vector2> cellPatterns = new List<Vector2>();

            // Moves from the separator's centre line to the inner top-left corner of the first
            // cell.
            Vector2 adjustedStartPos = cellOutlineStartPos + new Vector2(cellOutlineThickness / 2f, -cellOutlineThickness / 2f);

            // Horizontal (Top and bottom) and verticale cell line outlines
            for (int i = -1; i < grid.bounds.h; i++)
            {
                bool takingHorizontal = false;
                Vector2 start = new Vector2();
                for (int j = 0; j < grid.bounds.w + 1; j++)
                {
                    // Only the row's own cells count here, unlike separators, which also look at
                    // the neighbouring row.
                    bool gridLine = grid[i, j] != null;

                    if (gridLine)
                    {
                        // outline segment starts
                        if (!takingHorizontal)
                        {
                            takingHorizontal = true;

                            // Run start: bottom-left corner of the run's first cell, y = -i *
                            // pitch - cellSize.
                            Vector2 curPoint = adjustedStartPos + new Vector2(j * (this.cellSize + this.cellSpacing), -i * (this.cellSize + this.cellSpacing) - this.cellSize);
                            start = curPoint;

                        }
                    }
                    // outline segment stops
                    else if (takingHorizontal)
                    {
                        // Run end: bottom-right corner of the last occupied cell, column j - 1.
                        Vector2 curPoint = adjustedStartPos + new Vector2((j - 1) * (this.cellSize + this.cellSpacing) + this.cellSize, -i * (this.cellSize + this.cellSpacing) - this.cellSize);

                        for (int x = 1; x < adjustedParams.CellPatternNumDivisions; x++)
                        {
                            // Lines step up from the row's bottom by sub-square plus line width
                            // and reach half a line past each end; with 24 and 2 they sit 25 and
                            // 51 above the bottom of a 76-unit cell, in the gaps between
                            // sub-squares.
                            Vector2 patternStart = start + new Vector2(-cellPatternThickness / 2f, (cellPatternSize + cellPatternThickness) * x - cellPatternThickness / 2);
                            Vector2 patternEnd = curPoint + new Vector2(cellPatternThickness / 2f, (cellPatternSize + cellPatternThickness) * x - cellPatternThickness / 2);

                            cellPatterns.Add(patternStart);
                            cellPatterns.Add(patternEnd);
                        }

                        takingHorizontal = false;
                    }
                }
            }


            for (int i = -1; i < grid.bounds.w; i++)
            {
                bool takingUp = false;
                Vector2 start = new Vector2();
                for (int j = 0; j < grid.bounds.h + 1; j++)
                {
                    bool gridLine = grid[j, i] != null;

                    if (gridLine)
                    {
                        // outline segment starts
                        if (!takingUp)
                        {
                            takingUp = true;

                            // Column run start: top-left corner of the first occupied cell in
                            // column i.
                            Vector2 curPoint = adjustedStartPos + new Vector2(i * (this.cellSize + this.cellSpacing), -j * (this.cellSize + this.cellSpacing));
                            start = curPoint;
                        }
                    }
                        // outline segment stops
                    else if (takingUp)
                    {
                        // Column run end: bottom of the last occupied cell, row j - 1, on the same
                        // left edge.
                        Vector2 curPoint = adjustedStartPos + new Vector2(i * (this.cellSize + this.cellSpacing), -(j - 1) * (this.cellSize + this.cellSpacing) - this.cellSize);
                        takingUp = false;

                        for (int x = 1; x < adjustedParams.CellPatternNumDivisions; x++)
                        {
                            // Same steps across the column from its left edge, reaching half a
                            // line above the top and below the bottom.
                            Vector2 patternStart = start + new Vector2((cellPatternSize + cellPatternThickness) * x - cellPatternThickness / 2, cellPatternThickness / 2);
                            Vector2 patternEnd = curPoint + new Vector2((cellPatternSize + cellPatternThickness) * x - cellPatternThickness / 2, -cellPatternThickness / 2);

                            cellPatterns.Add(patternStart);
                            cellPatterns.Add(patternEnd);
                        }
                    }
                }
            }

            // Same value Calculate already stored; cellPattern holds point pairs.
            this.cellPatternThickness = scaleCompensation * adjustedParams.CellPatternThickness;
            this.cellPattern = cellPatterns.ToArray();
        }
    }
}
