/*
 * Finds the empty grid cells that can be reached from the grid's edge, and trims line segments
 * back to where they cross. FindBorderCoords scans every edge coordinate and starts a
 * breadth-first flood fill from each one not yet reached, collecting cells whose grid entry is
 * null. The three static collections hold the queue, the visited set and the result across these
 * calls, and they are cleared at the start of each scan. CheckLineIntersects cuts a segment and
 * each listed segment back to their shared crossing point, and IsInsideBorder tests a coordinate
 * against the list FindBorderCoords returned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship
{
    public static class UIUtils
    {
        /// <summary>
        /// FindBorderCoords returns this same list instance, so its next call clears and refills
        /// what an earlier caller is holding.
        /// </summary>
        private static List<Vector2> s_BorderCoords = new List<Vector2>();

        private static Queue<Vector2> s_Neighbours = new Queue<Vector2>();

        private static List<Vector2> s_Visited = new List<Vector2>();

        /// <summary>
        /// Collects up to four orthogonal neighbours (y-1, y+1, x-1, x+1) that stay inside the
        /// bounds and whose grid entry is null. x is checked against bounds.h and y against
        /// bounds.w, so x runs over rows and y over columns.
        /// </summary>
        private static List<Vector2> _GetNeighbours(Data.Grid gridData, Vector2 cellCoord)
        {
            List<Vector2> neighbourCoords = new List<Vector2>();

            if (cellCoord.y > 0)
            {
                Vector2 leftCoord = cellCoord + Vector2.down;

                if (gridData[(int) leftCoord.x, (int) leftCoord.y] == null)
                {
                    // Valid coord
                    neighbourCoords.Add(leftCoord);
                }
            }

            if (cellCoord.y < gridData.bounds.w - 1)
            {
                Vector2 rightCoord = cellCoord + Vector2.up;

                if (gridData[(int) rightCoord.x, (int) rightCoord.y] == null)
                {
                    neighbourCoords.Add(rightCoord);
                }
            }

            if (cellCoord.x > 0)
            {
                Vector2 upCoord = cellCoord + Vector2.left;

                if (gridData[(int) upCoord.x, (int) upCoord.y] == null)
                {
                    neighbourCoords.Add(upCoord);
                }
            }

            if (cellCoord.x < gridData.bounds.h - 1)
            {
                Vector2 downCoord = cellCoord + Vector2.right;

                if (gridData[(int) downCoord.x, (int) downCoord.y] == null)
                {
                    neighbourCoords.Add(downCoord);
                }
            }

            return neighbourCoords;
        }

        /// <summary>
        /// Breadth first traversing algorithm given cells and
        /// starting coord
        /// </summary>
        private static void VisitOuterBorders(Data.Grid gridData, Vector2 startCoord)
        {
            // A cell can be queued more than once by different neighbours before it is dequeued,
            // and the visited check below skips the repeats. A start cell that holds a non-null
            // entry is dropped at once.
            s_Neighbours.Enqueue(startCoord);

            while (s_Neighbours.Count > 0)
            {
                Vector2 neighbour = s_Neighbours.Dequeue();

                if (s_Visited.Contains(neighbour) || gridData[(int) neighbour.x, (int) neighbour.y] != null)
                {
                    // Cell has already been visited, or
                    // cell does not exist on grid
                    continue;
                }

                s_Visited.Add(neighbour);
                s_BorderCoords.Add(neighbour);

                List<Vector2> visitedNeighbour = _GetNeighbours(gridData, neighbour);

                foreach (Vector2 vn in visitedNeighbour)
                {
                    s_Neighbours.Enqueue(vn);
                }
            }
        }

        /// <summary>
        /// Returns true if the coordinate lies on the edge of the bounds
        /// </summary>
        private static bool _IsBorderCoord(Data.Bounds b, Vector2 c)
        {
            return c.x == 0 || c.y == 0 || c.x == b.h - 1 || c.y == b.w - 1;
        }

        public static List<Vector2> FindBorderCoords(Data.Grid gridData)
        {
            s_Visited.Clear();
            s_Neighbours.Clear();
            s_BorderCoords.Clear();

            int noOfCells = gridData.bounds.w * gridData.bounds.h;

            for (int i = 0; i < noOfCells; ++i)
            {
                // Row-major walk: with w = 4, i = 6 gives row 1, column 2. Only edge coordinates
                // start a fill, and a coordinate an earlier fill already reached does not start
                // another.
                int row = i / gridData.bounds.w;
                int col = i % gridData.bounds.w;
                Vector2 c = new Vector2(row, col);

                // If coord is a border coord and it's not visited
                if (_IsBorderCoord(gridData.bounds, c) && !s_Visited.Contains(c))
                {
                    VisitOuterBorders(gridData, c);
                }
            }

            return s_BorderCoords;
        }

        private static void _ShowIntersection(Transform parent, Vector2 pos)
        {
            GameObject debug = new GameObject();
            debug.transform.SetParent(parent);
            Image img = debug.AddComponent<Image>();
            img.color = Color.black;
            RectTransform rt = img.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(10, 10);
            rt.anchoredPosition = pos;
        }

        /// <summary>
        /// Tests the crossing point against both segments' bounding boxes, with the edges included.
        /// If the point lies in both, each segment moves its endpoint nearer the point onto it and
        /// keeps its longer side. E.g. for (0,0)-(10,0) with a crossing at (3,0): 3 &lt; 7, so p1
        /// becomes (3,0) and the segment is now (3,0)-(10,0). A crossing exactly midway moves p2.
        /// </summary>
        private static bool _UpdateSegmentIntersection(Vector2 intersection, ref Line segment1, ref Line segment2)
        {
            bool isBound = (intersection.x >= Mathf.Min(segment1.p1.x, segment1.p2.x) &&
                            intersection.x <= Mathf.Max(segment1.p1.x, segment1.p2.x)) &&
                           (intersection.y >= Mathf.Min(segment1.p1.y, segment1.p2.y) &&
                            intersection.y <= Mathf.Max(segment1.p1.y, segment1.p2.y)) &&
                           (intersection.x >= Mathf.Min(segment2.p1.x, segment2.p2.x) &&
                            intersection.x <= Mathf.Max(segment2.p1.x, segment2.p2.x)) &&
                           (intersection.y >= Mathf.Min(segment2.p1.y, segment2.p2.y) &&
                            intersection.y <= Mathf.Max(segment2.p1.y, segment2.p2.y));

            if (isBound)
            {
                if ((intersection - segment1.p1).magnitude < (intersection - segment1.p2).magnitude)
                {
                    segment1.p1 = intersection;
                }
                else
                {
                    segment1.p2 = intersection;
                }

                if ((intersection - segment2.p1).magnitude < (intersection - segment2.p2).magnitude)
                {
                    segment2.p1 = intersection;
                }
                else
                {
                    segment2.p2 = intersection;
                }
            }

            return isBound;
        }

        public static void CheckLineIntersects(ref List<Line> lines, ref Line line, Transform intersectionContainer = null)
        {
            int noOfLines = lines.Count;
            Vector2 intersection = Vector2.zero;

            for (int i = 0; i < noOfLines; ++i)
            {
                Line l = lines[i];

                // intersection is reused across iterations and is only read when LineIntersection
                // reports a hit.
                bool intersects = LineUtils.LineIntersection(l.p1, l.p2, line.p1, line.p2, ref intersection);

                if (intersects && _UpdateSegmentIntersection(intersection, ref l, ref line))
                {
                    // l is a copy of the struct held in the list, so the trimmed copy must be
                    // written back. line is passed by ref and carries every trim into later
                    // iterations.
                    lines[i] = l;

                    if (intersectionContainer != null)
                    {
                        // Places a 10x10 black UI marker at the crossing under the given
                        // container.
                        _ShowIntersection(intersectionContainer, intersection);
                    }
                }
            }
        }

        public static bool IsInsideBorder(Data.Bounds gridBounds, List<Vector2> borderCoords,
            Vector2 neighbourCoord)
        {
            // Is inside grid (no padding):
            if (neighbourCoord.x >= 0 && neighbourCoord.y >= 0 && neighbourCoord.x < gridBounds.h && neighbourCoord.y < gridBounds.w)
            {
                // A cell inside the grid counts as inside the border only when the outer flood
                // fill did not reach it. Contains is a linear scan of the list.
                return !borderCoords.Contains(neighbourCoord);
            }
            else
            {
                return false;
            }
        }
    }
}
