/*
 * Computes the rectangle covering a set of grid cells, with topLeft as the centre of cell (0,0), x
 * growing right and row y growing downward.
 */
using Battleship.Data;
using UnityEngine;

namespace Battleship
{
    public static class GridUtils
    {
        public static Vector2[] GetBoundingRect(Coord[] coords, Vector2 topLeft, float cellSize, float cellSpacing)
        {
            // Empty input returns null rather than a rectangle.
            if (coords.Length == 0)
            {
                return null;
            }

            var minCoord = coords[0];
            var maxCoord = coords[0];

            for (int i = 1; i < coords.Length; ++i)
            {
                minCoord.x = System.Math.Min(minCoord.x, coords[i].x);
                minCoord.y = System.Math.Min(minCoord.y, coords[i].y);
                maxCoord.x = System.Math.Max(maxCoord.x, coords[i].x);
                maxCoord.y = System.Math.Max(maxCoord.y, coords[i].y);
            }

            var cell = cellSize + cellSpacing;
            var half = cellSize / 2f;

            // Corners lie half a cell beyond the outer cell centres; example: topLeft (0,0), size
            // 10, spacing 2, coords (1,2) and (3,0) give (7,5) and (41,-29).
            var bottomLeft = topLeft + new Vector2(minCoord.x * cell - half, -minCoord.y * cell + half);
            var topRight = topLeft + new Vector2(maxCoord.x * cell + half, -maxCoord.y * cell - half);

            return new[] { bottomLeft, topRight };
        }
    }
}
