/*
 * Turns a set of grid cells into outline geometry for drawing ship and board borders. One path
 * records each cell side with no filled neighbour as a two-point segment. It then chains the
 * segments end to start, pulls every side inward and re-intersects neighbouring sides into
 * corners, and either feeds a LineRenderer or returns the vertices. A second path builds Edge
 * records, groups them into closed loops with _FindChain and _Continuation, and stores corner
 * points with diagonal normals in Outline objects in cell units; Outline.Offset, Calculate and
 * Update later scale those to positions. CreateCellOutline instead returns pairs of points, one
 * pair per run of grid line that touches a filled cell. Cell coordinates grow downward in y, so
 * the outputs flip y into a y-up space.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI.Extensions;

using Battleship.Data;
using Battleship.Data.Descriptor;

using Bounds = Battleship.Data.Bounds;
using Grid = Battleship.Data.Grid;


namespace Battleship
{
	public static class LineUtils
	{
		/// <summary>
		/// Values match the indices of EDGES and the d argument of AddEdge; NUM is the count of
		/// real directions.
		/// </summary>
		public enum Direction
		{
			Right = 0,
			Down = 1,
			Left = 2,
			Up = 3,
			NUM = 4,
		}

		/// <summary>
		/// Neighbour offset for each Direction index, with y growing downward: index 0 steps right,
		/// 1 down, 2 left, 3 up. A side belongs to an outline when the cell at this offset is
		/// absent.
		/// </summary>
		public static Coord[] EDGES = new Coord[] 
		{
			new Coord( 1,  0),
			new Coord( 0,  1),
			new Coord(-1,  0),
			new Coord( 0, -1),
		};


		/// <summary>
		/// Picks the cell with the smallest y, breaking ties by the smallest x. The list must be
		/// non-empty, since coords[0] is read first. Example: (2,0),(1,0),(0,1) gives (1,0).
		/// </summary>
		private static Coord UpperLeftCell( List<Coord> coords )
		{
			Coord curr = coords[0];
			for ( int i = 1; i < coords.Count; ++i )
			{
				if ( coords[i].y < curr.y )
				{
					curr = coords[i];
				}
				else if ( coords[i].y == curr.y )
				{
					if ( coords[i].x < curr.x )
					{
						curr = coords[i];
					}
				}
			}
			return curr;
		}

		/// <summary>
		/// Linear search for id. On a match it copies the match into coord and returns true;
		/// otherwise coord is left alone. Callers run it once per cell side, so building an outline
		/// is quadratic in the cell count.
		/// </summary>
		private static bool GetCell( List<Coord> coords, Coord id, ref Coord coord )
		{
			for ( int i = 0; i < coords.Count; ++i )
			{
				if ( coords[i] == id )
				{
					coord = coords[i];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Direction of travel along each side type during a clockwise walk with y down: a Right
		/// side runs down, Down runs left, Left runs up, Up runs right. Adding it to a side's cell
		/// gives the cell whose side of the same type comes next.
		/// </summary>
		private static Coord[] EDGE_DIRECTIONS = new Coord[]
		{
			new Coord(0, 1),
			new Coord(-1, 0),
			new Coord(0, -1),
			new Coord(1, 0),
		};

        /// <summary>
        /// A cell side: the cell plus the Direction index of that side.
        /// </summary>
        public struct Edge
        {
            public Coord coord;
            public int direction;

            public Edge(Coord coord, int direction)
            {
                this.coord = coord;
                this.direction = direction;
            }


            /// <summary>
            /// Packs the direction into the low four bits, which hold direction values 0–15.
            /// </summary>
            public override int GetHashCode()
            {
                return this.coord.GetHashCode() << 4 | direction;
            }


            /// <summary>
            /// Equality compares the combined hash values rather than the individual fields.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }

                Edge other = (Edge)obj;

                return GetHashCode() == other.GetHashCode();
            }

            public static bool operator ==(Edge a, Edge b)
            {
                return a.Equals(b);
            }

            public static bool operator !=(Edge a, Edge b)
            {
                return !a.Equals(b);
            }

            public override string ToString()
            {
                return string.Format("[{0},{1} {2}]", coord.x, coord.y, ((Direction)direction).ToString());
            }
        }


		/// <summary>
		/// Appends one side of cell c as two points in cellSize units, start then end, so the walk
		/// runs clockwise with y down. Up runs left to right along y, Right runs down along x+1,
		/// Down runs right to left along y+1, and Left runs up along x. Segment k owns points 2k
		/// and 2k+1 and edgeTypes[k], so d must be 0–3 to keep that pairing. Example: c=(2,1), size
		/// 1, d=0 adds (3,1) then (3,2).
		/// </summary>
		public static void AddEdge(
			Coord c, 
			float cellSize,
			int d,
			List<Vector2> points, 
			List<Direction> edgeTypes)
		{
			edgeTypes.Add((Direction)d);
			if( d == 3 )
			{
				points.Add(new Vector2(c.x*cellSize, c.y*cellSize));
				points.Add(new Vector2((c.x+1)*cellSize, c.y*cellSize));
			}
			if( d == 0 )
			{
				points.Add(new Vector2((c.x+1)*cellSize, c.y*cellSize));
				points.Add(new Vector2((c.x+1)*cellSize, (c.y+1)*cellSize));
			}
			if( d == 1 )
			{
				points.Add(new Vector2((c.x+1)*cellSize, (c.y+1)*cellSize));
				points.Add(new Vector2(c.x*cellSize, (c.y+1)*cellSize));
			}
			if( d == 2 )
			{
				points.Add(new Vector2(c.x*cellSize, (c.y+1)*cellSize));
				points.Add(new Vector2(c.x*cellSize, c.y*cellSize));
			}
		}

		/// <summary>
		/// Points match when both axes differ by less than 0.1, which absorbs float error from
		/// multiplying by cellSize.
		/// </summary>
		public static bool IsSamePoint( Vector2 a, Vector2 b )
		{
			return Mathf.Abs(a.x - b.x) < 0.1f && Mathf.Abs(a.y - b.y) < 0.1f;
		}

		/// <summary>
		/// Reorders segments in place so each one starts where the previous one ends, swapping the
		/// type entry together with both points. For each slot from the second on, the first later
		/// segment whose start matches the previous end is swapped in; with no match the slot keeps
		/// what it has. The final slot is never searched and gets whatever remains. A single cell's
		/// sides, added Right, Down, Left, Up, are already chained, so nothing moves.
		/// </summary>
		public static void SortEdges(
			List<Vector2> edges, 
			List<Direction> edgeTypes)
		{
			for( int i = 2; i < edges.Count - 2; i += 2 )
			{
				for( int j = i; j < edges.Count; j += 2 )
				{
					if( IsSamePoint( edges[i - 1], edges[j] ) )
					{
						Vector2 p = edges[i];
						edges[i] = edges[j];
						edges[j] = p;

						p = edges[i+1];
						edges[i+1] = edges[j+1];
						edges[j+1] = p;

						var t = edgeTypes[i / 2];
						edgeTypes[i / 2] = edgeTypes[j / 2];
						edgeTypes[j / 2] = t;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Builds a polyline from chained segments. It starts with the first segment's end, then
		/// repeatedly appends the end of a segment whose start matches the last point and removes
		/// that segment. It consumes the input list. If several segments match, the last one wins;
		/// if none match, the segment at index 0 is taken.
		/// </summary>
		public static List<Vector2> CombineEdges(List<Vector2> edges)
		{
			var result = new List<Vector2>();
			result.Add(edges[1]);
			edges.RemoveAt(0);
			edges.RemoveAt(0);
			while( edges.Count > 0 )
			{
				int idx = 0;
				for( int i = 0; i < edges.Count; i += 2 )
				{
					if( IsSamePoint( result[result.Count-1], edges[i] ) )
						idx = i;
				}
				result.Add(edges[idx + 1]);
				edges.RemoveAt(idx);
				edges.RemoveAt(idx);
			}
			return result;
		}

		/// <summary>
		/// Moves every point of a segment toward the inside of its cell according to the segment's
		/// type, in the y-down space: Right sides shift left, Left sides right, Up sides down and
		/// Down sides up. Callers pass the same value in both components. Shifted sides no longer
		/// meet at corners; CombineEdgesReintersect restores the corners.
		/// </summary>
		public static void OffsetEdges(
			List<Vector2> edges,
			List<Direction> edgeTypes,
			Vector2 offset )
		{
			for( int i = 0; i < edges.Count; i ++ )
			{
				switch( edgeTypes[i / 2] )
				{
					case Direction.Down:
						edges[i] = edges[i] + new Vector2( 0, -offset.y);
						break;
					case Direction.Left:
						edges[i] = edges[i] + new Vector2( offset.x, 0);
						break;
					case Direction.Up:
						edges[i] = edges[i] + new Vector2( 0,  offset.x);
						break;
					case Direction.Right:
						edges[i] = edges[i] + new Vector2( -offset.x, 0);
						break;
				}
			}
		}

		/// <summary>
		/// Intersects the infinite lines through p1–p2 and p3–p4, not the segments. det/dot is the
		/// parameter along p1–p2. dot is zero only for parallel lines, which returns false and
		/// leaves intersection unchanged. Example: p1=(0,0), p2=(1,0), p3=(2,-1), p4=(2,1) give det
		/// 4, dot 2 and the point (2,0).
		/// </summary>
		public static bool LineIntersection( Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, ref Vector2 intersection )
		{
			float A1 = p2.x - p1.x,
				A2 = p3.x - p4.x,
				B2 = p3.y - p4.y,
				C1 = p1.x - p3.x,
				C2 = p1.y - p3.y,
				det = B2*C1 - A2*C2,
				dot = (p2.y-p1.y)*(A2)-(A1)*(B2);
			if( dot == 0 )
				return false;

			float t = det * A1;
			intersection.x = p1.x + t / dot;
			t = det * (p2.y-p1.y);
			intersection.y = p1.y + t / dot;
			return true;
		}

		/// <summary>
		/// Turns offset segments back into a closed list of corners, normally one point per
		/// segment: the corner where segment k meets segment k+1. Neighbours of the same type
		/// contribute only the end point; turning neighbours contribute the intersection of their
		/// lines. Example: a unit cell inset by 0.1 has its Right side at x=0.9 and its Down side
		/// at y=0.9, giving the corner (0.9,0.9). Parallel neighbours of different types add
		/// nothing.
		/// </summary>
		public static List<Vector2> CombineEdgesReintersect(
			List<Vector2> edges, 
			List<Direction> edgeTypes)
		{
			var result = new List<Vector2>();
			Direction d1 = edgeTypes[0];
			Direction d2;
			Vector2 p = new Vector2();
			int n = edges.Count;
			for( int i = 0; i < edges.Count; i += 2 )
			{
				d1 = edgeTypes[i / 2];
				// (i+2)%n wraps from the last segment to the first, which closes the loop.
				d2 = edgeTypes[((i + 2) % n) / 2];
				if( d1 == d2 )
				{
					result.Add(edges[1+i]);
					continue;
				}

				if( LineIntersection( edges[i], edges[i+1], edges[(i+2)%n], edges[(i+3)%n], ref p ) )
				{
					result.Add( p );
					continue;
				}
			}
			return result;
		}

		/// <summary>
		/// Outlines a ship's compartments. gridCoord takes cells from GetGridCoord instead of the
		/// compartment ids, and is passed on to choose the y flip.
		/// </summary>
		public static void CreateShipOutline( 
			GameObject gameObject, 
			Ship ship, 
			int gridSize,
			float lineWidth, 
			Material material, 
			Color colour,
			float cellSize = 1.0f, 
			float cellSpacing = 0.05f,
			bool gridCoord = false)
		{
			var cells = new List<Coord>();
			for( int i = 0; i < ship.compartmentList.Length; ++i )
			{
				if( gridCoord )
					cells.Add( ship.compartmentList[i].GetGridCoord() );
				else
					cells.Add( ship.compartmentList[i].id );
			}
			CreateCellGroupOutline(gameObject, cells, gridSize, lineWidth, material, colour, cellSize, cellSpacing, gridCoord);
		}

		/// <summary>
		/// Same as above for a ShipDesc, always using compartment ids and the default y flip.
		/// </summary>
		public static void CreateShipOutline( 
			GameObject gameObject, 
			ShipDesc ship, 
			int gridSize,
			float lineWidth, 
			Material material, 
			Color colour,
			float cellSize = 1.0f, 
			float cellSpacing = 0.05f)
		{
			var cells = new List<Coord>();
			for( int i = 0; i < ship.compartments.Length; ++i )
			{
				cells.Add( ship.compartments[i].id );
			}
			CreateCellGroupOutline(gameObject, cells, gridSize, lineWidth, material, colour, cellSize, cellSpacing);
		}

		/// <summary>
		/// Returns the outline vertices for a ShipDesc without touching any GameObject.
		/// </summary>
		public static Vector2[] CreateShipOutline(
			ShipDesc ship,
			int gridSize,
			float lineWidth,
			Material material,
			Color colour,
			float cellSize = 1.0f,
			float cellSpacing = 0.05f)
		{
			var cells = new List<Coord>();
			for (int i = 0; i < ship.compartments.Length; ++i)
			{
				cells.Add(ship.compartments[i].id);
			}
			var edges = CreateCellGroupOutline(cells, gridSize, lineWidth, material, colour, cellSize, cellSpacing);
			return edges;
		}

		/// <summary>
		/// Computes outline vertices for a group of cells. Every cell side with no neighbour in the
		/// list becomes a segment. The segments are chained, pulled inward by half lineWidth so a
		/// line of that width lies inside the cells, and re-intersected into corners.
		/// </summary>
		public static Vector2[] CreateCellGroupOutline( 
			List<Coord> cells, 
			int gridSize,
			float lineWidth, 
			Material material, 
			Color colour,
			float cellSize = 1.0f, 
			float cellSpacing = 0.05f,
			bool gridCoord = false)
		{
			var points = new List<Vector2>();
			var edgeTypes = new List<Direction>();

			// UpperLeftCell reads cells[0], so cells needs at least one entry.
			Coord start = UpperLeftCell(cells);
			Coord next = start;
			for( int i = 0; i < cells.Count; ++i)
			{
				start = cells[i];
				for( int j = 0; j < 4; ++j )
				{
					// A side is kept only when the cell across it is absent from the list, so
					// sides shared by two cells drop out.
					if(!GetCell(cells, start + EDGES[j], ref next) )
						AddEdge(start, cellSize,  j, points, edgeTypes );
				}
			}

			SortEdges(points, edgeTypes);
			OffsetEdges(points, edgeTypes, new Vector2( lineWidth / 2.0f, lineWidth / 2.0f) );
			points = CombineEdgesReintersect(points, edgeTypes);

			var vertices = new Vector2[points.Count];
			for( int i = 0; i < points.Count; ++i )
			{
				// Flips y for a y-up space. It either negates y, or measures y up from the bottom
				// of a board of gridSize cells spaced by cellSize+cellSpacing. Example: gridSize
				// 10, size 1, spacing 0.05 maps y=2 to 8.5.
				vertices[i] = new Vector2(points[i].x, (gridCoord? (cellSize + cellSpacing) * gridSize - points[i].y : -points[i].y) );
			}
			return vertices;
		}

		/// <summary>
		/// Same pipeline as the array version, except the inset also includes half of cellSpacing.
		/// The result is written into the object's LineRenderer, which is added if missing.
		/// </summary>
		public static void CreateCellGroupOutline(
			GameObject gameObject, 
			List<Coord> cells, 
			int gridSize,
			float lineWidth, 
			Material material, 
			Color colour,
			float cellSize = 1.0f, 
			float cellSpacing = 0.05f,
			bool gridCoord = false)
		{
			var lineRenderer = gameObject.GetComponent<LineRenderer>();
			if( lineRenderer == null )
				lineRenderer = gameObject.AddComponent<LineRenderer>();
			var points = new List<Vector2>();
			var edgeTypes = new List<Direction>();

			Coord start = UpperLeftCell(cells);
			Coord next = start;
			for( int i = 0; i < cells.Count; ++i)
			{
				start = cells[i];
				for( int j = 0; j < 4; ++j )
				{
					if(!GetCell(cells, start + EDGES[j], ref next) )
						AddEdge(start, cellSize,  j, points, edgeTypes );
				}
			}

			SortEdges(points, edgeTypes);
			// With the line centred on the inset path and widthMultiplier set to lineWidth, the
			// line's outer edge sits cellSpacing/2 inside each cell side.
			OffsetEdges(points, edgeTypes, new Vector2( cellSpacing/2.0f + lineWidth / 2.0f, cellSpacing/2.0f + lineWidth / 2.0f) );
			points = CombineEdgesReintersect(points, edgeTypes);

			var vertices = new Vector3[points.Count];
			for( int i = 0; i < points.Count; ++i )
			{
				// Here the gridCoord flip measures from cellSize*gridSize, without spacing.
				vertices[i] = new Vector3(points[i].x, (gridCoord? cellSize * gridSize - points[i].y : -points[i].y) );
			}

			lineRenderer.positionCount = vertices.Length;
			lineRenderer.SetPositions(vertices);
			lineRenderer.receiveShadows = false;
			// The corner list does not repeat its first point, so loop is what joins the last
			// corner back to the first.
			lineRenderer.loop = true;
			lineRenderer.widthMultiplier = lineWidth;
			// Positions are read relative to the GameObject's own transform.
			lineRenderer.useWorldSpace = false;
			lineRenderer.alignment = LineAlignment.Local;

			lineRenderer.material = material;
			lineRenderer.startColor = colour;
            lineRenderer.endColor = colour;
        }

		/// <summary>
		/// Collects every side of cell whose neighbour the grid indexer returns as null.
		/// </summary>
		private static void _GetEdges(Grid grid, Coord cell, List<Edge> edges)
		{
			for( int i = 0; i < 4; ++i )
			{
				var next = cell + EDGES[i];
				if( grid[next] == null )
				{
					var edge = new Edge(cell, i);
					edges.Add(edge);
				}
			}
		}

		/// <summary>
		/// Same for an Outline.Grid. Its indexer is false for unset or out-of-range cells, so sides
		/// on the bounding box always count.
		/// </summary>
		private static void _GetEdges(Outline.Grid grid, Coord cell, List<Edge> edges)
		{
			for( int i = 0; i < 4; ++i )
			{
				var next = cell + EDGES[i];
				if( grid[next] == false )
				{
					var edge = new Edge(cell, i);
					edges.Add(edge);
				}
			}
		}

		/// <summary>
		/// Returns 1 when side b directly follows side a on a clockwise walk with y down, else 0.
		/// There are three cases. Same type: b sits on the next cell along a's travel. Same cell:
		/// b's type is one after a's, as in Right to Down or Up to Right. Turn round an empty cell:
		/// b's type is one before a's and both cells step to the same diagonal coordinate. Example:
		/// Up side of (0,1) then Left side of (1,0), both reaching (1,1).
		/// </summary>
		private static int _Continuation(Edge a, Edge b )
		{
			Coord c = a.coord - b.coord;
			// Sides more than one cell apart on either axis can never join.
			if( Math.Abs(c.x) > 1 || Math.Abs(c.y) > 1 )
				return 0;
			
			if( a.direction == b.direction )
			{
				if( a.coord + EDGE_DIRECTIONS[a.direction] == b.coord )
				{
					return 1;
				}
				return 0;
			}
			if (a.coord == b.coord )
			{
				if ((a.direction + 1) % 4 == b.direction )
				{
					return 1;
				}
				return 0;
			}
			// Wraps a.direction-1 so that Right (0) pairs with Up (3).
			int dir = a.direction - 1;
			if (dir < 0) dir += 4;
			if (dir == b.direction)
			{
				Coord dirA = a.coord + EDGE_DIRECTIONS[a.direction];
				Coord dirB = b.coord - EDGE_DIRECTIONS[b.direction];

				if (dirA == dirB)
				{
					return 1;
				}
			}
			
			return 0;
		}

		/// <summary>
		/// Grows a closed loop of sides starting at edges[start], reordering the list in place so
		/// the loop runs from start up to the returned index, exclusive. Each pass swaps a
		/// continuation of the current last side into the next slot. When none is left, it looks
		/// for a side that leads back into the first, swaps it into place and stops. Returns -1
		/// after logging when the loop can't be closed. Example: one cell's sides Right, Down,
		/// Left, Up return 4.
		/// </summary>
		private static int _FindChain( List<Edge> edges, int start )
		{
			Edge first = edges[start];
			bool complete = false, found = true;
			int end = start;
			while( !complete && found )
			{
				found = false;
				// Only later slots are searched, so sides already placed in this or earlier loops
				// stay where they are.
				for( int i = end + 1; i < edges.Count; ++i )
				{
					int fit = _Continuation(edges[end], edges[i]);
					if( 1 == fit )
					{
						if( end + 1 != i )
						{
							Edge t = edges[end + 1];
							edges[end + 1] = edges[i];
							edges[i] = t;
						}
						found = true;
						break;
					}
				}

				if( !found )
				{
					for( int i = end; i < edges.Count; ++i )
					{
						int fit = _Continuation(edges[i], first);
						if( 1 == fit )
						{
							if( end != i )
							{
								Edge t = edges[end];
								edges[end] = edges[i];
								edges[i] = t;
							}
							complete = true;
							break;
						}
					}
				}

				// After the closing pass this leaves end one past the loop's last side.
				end++;
			}

			if( !complete )
			{
				FENLEREN.Debugging.M.LogError("LineUtils", "unable to find chain");
				return -1;
			}
			return end;
		}

		/// <summary>
		/// Adds one corner of a loop between sides from and to, which have different types. normal
		/// sums the outward neighbour offsets of both sides with y flipped, a diagonal such as
		/// (1,-1) for Right then Down. The corner starts from a cell centre at topLeft +
		/// cell*(cellSize+cellSpacing) and moves cellSize/2 along each axis of the normal. In the
		/// isReflex case the cell is to's own; otherwise it is the cell before to along its travel.
		/// </summary>
		private static void _EdgePoint( Edge from, Edge to, Vector2 topLeft, float cellSize, float cellSpacing, Outline outline )
		{
			bool isReflex = (from.direction + 1) % 4 == to.direction;
			Vector2 dirOfTravFrom = new Vector2((float)EDGES[from.direction].x, (float)-EDGES[from.direction].y);
			Vector2 dirOfTravTo = new Vector2((float)EDGES[to.direction].x, (float)-EDGES[to.direction].y);
			Vector2 normal = dirOfTravFrom + dirOfTravTo;

			float offset = cellSize + cellSpacing;
			Vector2 points = new Vector2((float)to.coord.x, (float)-to.coord.y);
			if( !isReflex )
			{
				Coord sub = to.coord - EDGE_DIRECTIONS[to.direction];
				points = new Vector2((float)sub.x, (float)-sub.y);
			}
			
			Vector2 pos = topLeft + points * offset;
			pos += normal * cellSize / 2.0f;
			outline.points.Add(pos);
			outline.normals.Add(normal);
		}

		/// <summary>
		/// Like _EdgePoint but in unit cells with y flipped, adding offset to each cell so the
		/// points land in the source coordinates. When from and to share a type, the point is where
		/// two cells' sides meet: to's cell centre moved half a cell back along the travel and half
		/// a cell out along the normal. Example: Up sides of (0,0) then (1,0) give (0.5,0.5) with
		/// normal (0,1).
		/// </summary>
		private static void _NormalisedEdgePoint( Edge from, Edge to, Outline outline, Coord offset )
		{
			bool isStraight = from.direction == to.direction;
			if( isStraight )
			{
				Vector2 normal = new Vector2((float)EDGES[from.direction].x, (float)-EDGES[from.direction].y);
				Coord sub = to.coord + offset;

				float offsetD = 1.0f;
				Vector2 points = new Vector2((float)sub.x, (float)-sub.y) - new Vector2(EDGE_DIRECTIONS[from.direction].x / 2.0f, -EDGE_DIRECTIONS[from.direction].y / 2.0f);

				Vector2 pos = points * offsetD;
				pos += normal * offsetD / 2.0f;
				outline.points.Add(pos);
				outline.normals.Add(normal);
			}
			else
			{
				bool isReflex = (from.direction + 1) % 4 == to.direction;
				Vector2 dirOfTravFrom = new Vector2((float)EDGES[from.direction].x, (float)-EDGES[from.direction].y);
				Vector2 dirOfTravTo = new Vector2((float)EDGES[to.direction].x, (float)-EDGES[to.direction].y);
				Vector2 normal = dirOfTravFrom + dirOfTravTo;

                Coord sub = to.coord + offset;
                float offsetD = 1.0f;
				Vector2 points = new Vector2((float)sub.x, (float)-sub.y);
				if (!isReflex)
				{
					Coord sub2 = sub - EDGE_DIRECTIONS[to.direction];
					points = new Vector2((float)sub2.x, (float)-sub2.y);
				}

				Vector2 pos = points * offsetD;
				pos += normal * offsetD / 2.0f;
				outline.points.Add(pos);
				outline.normals.Add(normal);
			}
		}

		/// <summary>
		/// Outlines every boundary loop of a board grid. It gathers all open sides of all cells and
		/// splits them into closed loops with repeated _FindChain calls. It then walks each loop
		/// and emits a corner point at every change of side type. chainOffsets holds each loop's
		/// exclusive end. A failed loop stops the search, but loops already found are still
		/// emitted.
		/// </summary>
		public static Outline[] CreateGridOutline( Grid grid, Vector2 topLeft, float cellSize, float cellSpacing )
		{
			Coord start = grid.cellList[0].id;
			List<Edge> edges = new List<Edge>();
			for(int i = 0; i < grid.cellList.Length; ++i)
			{
				_GetEdges(grid, grid.cellList[i].id, edges);
			}

			int offset = 0, last = 0;
			bool foundChain = true;
			List<int> chainOffsets = new List<int>();

			while( offset < edges.Count && foundChain )
			{
				offset = _FindChain(edges, offset);
				if( offset < 0 )
				{
					foundChain = false;
					continue;
				}
				chainOffsets.Add(offset);
				last = offset;
			}

			List<Outline> outlines = new List<Outline>();
			int chainOffset = 0;
			for(int i = 0; i < chainOffsets.Count; ++i)
			{
				Outline o = new Outline();
				int next = chainOffsets[i];
				int length = next - chainOffset ;
				int idx = 0;
				// Finds the first side whose type differs from the loop's first side, so the walk
				// starts on a corner. If that side lies at or past the loop's end, the call logs
				// and returns null.
				int currDir = edges[chainOffset].direction;
				while( edges[chainOffset + idx].direction == currDir )
					idx ++;

				if((chainOffset + idx) >= next )
				{
					Debug.LogError("Chain offset out of bounds");
					return null;
				}

				_EdgePoint(edges[chainOffset + idx - 1], edges[chainOffset + idx], topLeft, cellSize, cellSpacing, o);
				currDir = edges[chainOffset + idx].direction;
				// Walks length+1 steps modulo length. It skips runs of the current type, with the
				// inner loop advancing j too, and emits the corner where each run ends. Going past
				// length wraps back to the start corner. Example: a single cell loop Right, Down,
				// Left, Up yields five points, with the Right-to-Down corner first and last.
				for( int j = 0; j < (length + 1); ++j )
				{
					int off = (idx + j) % length;
					while( edges[chainOffset + off].direction == currDir )
					{
						off = (off + 1) % length;
						j ++;
					}

					last = off - 1;
					if( last < 0 ) last += length;
					
					_EdgePoint( edges[chainOffset + last], edges[chainOffset + off], topLeft, cellSize, cellSpacing, o);
					currDir = edges[chainOffset + off].direction;
				}
				chainOffset = next;
				outlines.Add(o);
			}

			return outlines.ToArray();
		}

		/// <summary>
		/// Same as CreateGridOutline, but stores points in unit cells through _NormalisedEdgePoint
		/// with no coordinate shift, leaving the scaling to Outline.Offset, Calculate or Update.
		/// </summary>
		public static Outline[] CreateNormalisedGridOutline( Grid grid )
		{
			Coord start = grid.cellList[0].id;
			List<Edge> edges = new List<Edge>();
			for(int i = 0; i < grid.cellList.Length; ++i)
			{
				_GetEdges(grid, grid.cellList[i].id, edges);
			}

			int offset = 0, last = 0;
			bool foundChain = true;
			List<int> chainOffsets = new List<int>();

			while( offset < edges.Count && foundChain )
			{
				offset = _FindChain(edges, offset);
				if( offset < 0 )
				{
					foundChain = false;
					continue;
				}
				chainOffsets.Add(offset);
				last = offset;
			}

			List<Outline> outlines = new List<Outline>();
			int chainOffset = 0;
			for(int i = 0; i < chainOffsets.Count; ++i)
			{
				Outline o = new Outline();
				int next = chainOffsets[i];
				int length = next - chainOffset ;
				int idx = 0;
				int currDir = edges[chainOffset].direction;
				while( edges[chainOffset + idx].direction == currDir )
					idx ++;

				if((chainOffset + idx) >= next )
				{
					Debug.LogError("Chain offset out of bounds");
					return null;
				}

				_NormalisedEdgePoint(edges[chainOffset + idx - 1], edges[chainOffset + idx], o, new Coord(0, 0));
				currDir = edges[chainOffset + idx].direction;
				for( int j = 0; j < (length + 1); ++j )
				{
					int off = (idx + j) % length;
					while( edges[chainOffset + off].direction == currDir )
					{
						off = (off + 1) % length;
						j ++;
					}

					last = off - 1;
					if( last < 0 ) last += length;
					
					_NormalisedEdgePoint( edges[chainOffset + last], edges[chainOffset + off], o, new Coord(0, 0));
					currDir = edges[chainOffset + off].direction;
				}
				chainOffset = next;
				outlines.Add(o);
			}

			return outlines.ToArray();
		}

		/// <summary>
		/// Finds the smallest and largest x and y over the array. An empty array leaves min at
		/// Int32.MaxValue and max at Int32.MinValue.
		/// </summary>
		private static void _FindBounds( Coord[] coordinates, out Coord min, out Coord max )
		{
			min = new Coord(Int32.MaxValue, Int32.MaxValue);
			max = new Coord(Int32.MinValue, Int32.MinValue);
			for( int i = 0; i < coordinates.Length; ++i )
			{
				Coord c = coordinates[i];
				
				min.x = Math.Min(c.x, min.x);
				min.y = Math.Min(c.y, min.y);
				max.x = Math.Max(c.x, max.x);
				max.y = Math.Max(c.y, max.y);
			}
		}

		/// <summary>
		/// Outlines an arbitrary set of coordinates in unit cells. The coordinates are shifted so
		/// the bounding box starts at (0,0) for neighbour lookups. _NormalisedEdgePoint adds
		/// grid.offset back, so the points match the input coordinates. Loop finding and the corner
		/// walk follow CreateGridOutline.
		/// </summary>
		public static LineUtils.Outline[] CreateNormalisedOutline( Coord[] coordinates )
		{
			var grid = new Outline.Grid(coordinates);
			Coord start = grid.topLeft;
			var offset = grid.offset;
			List<Edge> edges = new List<Edge>();
			for(int i = 0; i < coordinates.Length; ++i)
			{
				// Subtracting the offset matches the shifted indices that Outline.Grid stores.
				_GetEdges(grid, coordinates[i] - grid.offset, edges);
			}

			offset = grid.offset;
			int offsetA = 0, lastA = 0;
			bool foundChain = true;
			List<int> chainOffsets = new List<int>();

			while( offsetA < edges.Count && foundChain )
			{
				offsetA = _FindChain(edges, offsetA);
				if( offsetA < 0 )
				{
					foundChain = false;
					continue;
				}
				chainOffsets.Add(offsetA);
				lastA = offsetA;
			}

			List<Outline> outlines = new List<Outline>();
			int chainOffset = 0;
			for(int i = 0; i < chainOffsets.Count; ++i)
			{
				Outline o = new Outline();
				int next = chainOffsets[i];
				int length = next - chainOffset ;
				int idx = 0;
				int currDir = edges[chainOffset].direction;
				while( edges[chainOffset + idx].direction == currDir )
					idx ++;

				if((chainOffset + idx) >= next )
				{
					FENLEREN.Debugging.M.LogError("LineUtils", "Chain offset out of bounds");
					return null;
				}

				_NormalisedEdgePoint(edges[chainOffset + idx - 1], edges[chainOffset + idx], o, offset);
				currDir = edges[chainOffset + idx].direction;
				for( int j = 0; j < (length + 1); ++j )
				{
					int off = (idx + j) % length;
					while( edges[chainOffset + off].direction == currDir )
					{
						off = (off + 1) % length;
						j ++;
					}

					lastA = off - 1;
					if( lastA < 0 ) lastA += length;
					
					_NormalisedEdgePoint( edges[chainOffset + lastA], edges[chainOffset + off], o, offset);
					currDir = edges[chainOffset + off].direction;
				}
				chainOffset = next;
				outlines.Add(o);
			}

			return outlines.ToArray();
		}

		/// <summary>
		/// Like CreateNormalisedOutline, but emits a point for every pair of neighbouring sides
		/// instead of only at turns, so straight runs get a point at each cell boundary. Each loop
		/// gives length+1 points: the first is the join from its last side to its first, and it
		/// repeats at the end.
		/// </summary>
		public static Outline[] CreateNormalisedOutlineSegmented( Coord[] coordinates )
		{
			var grid = new Outline.Grid(coordinates);
			Coord start = grid.topLeft;
			var offset = grid.offset;
			List<Edge> edges = new List<Edge>();
			for(int i = 0; i < coordinates.Length; ++i)
			{
				_GetEdges(grid, coordinates[i] - grid.offset, edges);
			}

			offset = grid.offset;
			int offsetA = 0, lastA = 0;
			bool foundChain = true;
			List<int> chainOffsets = new List<int>();

			while( offsetA < edges.Count && foundChain )
			{
				offsetA = _FindChain(edges, offsetA);
				if( offsetA < 0 )
				{
					foundChain = false;
					continue;
				}
				chainOffsets.Add(offsetA);
				lastA = offsetA;
			}

			List<Outline> outlines = new List<Outline>();
			int chainOffset = 0;
			for(int i = 0; i < chainOffsets.Count; ++i)
			{
				Outline o = new Outline();
				int next = chainOffsets[i];
				int length = next - chainOffset ;
				for( int j = 0; j < (length + 1); ++j )
				{
					int off = j % length;

					lastA = off - 1;
					if( lastA < 0 ) lastA += length;
					
					_NormalisedEdgePoint( edges[chainOffset + lastA], edges[chainOffset + off], o, offset);
				}
				chainOffset = next;
				outlines.Add(o);
			}

			return outlines.ToArray();
		}

		/// <summary>
		/// Returns grid-line segments as consecutive point pairs, first all horizontal lines and
		/// then all vertical lines. Each line is split into runs where at least one adjacent cell
		/// is filled, so lines between two filled cells are included. Cell centres sit at offset
		/// plus (cell+grid.offset)*(cellSize+cellSpacing) with y negated. screenOffset moves half a
		/// step up and left onto the lines between centres.
		/// </summary>
		public static Vector2[] CreateCellOutline( Coord[] coordinates, Vector2 offset, float cellSize, float cellSpacing )
		{
			var grid = new Outline.Grid(coordinates);
			Coord start = grid.topLeft;
			var centreOffset = grid.offset;
			var bounds = grid.bounds;

			List<Vector2> points = new List<Vector2>();
			Vector2 screenOffset = offset + new Vector2( -cellSize/2.0f-cellSpacing/2.0f, cellSize / 2.0f + cellSpacing/2.0f);
			// row -1 covers the line above the first row; each row value scans the line below that
			// row.
			for(int row = -1; row < bounds.h; ++row)
			{
				bool isOn = false;
				Vector2 first = new Vector2();
				// Scanning one past the last column always reads false, so a run still open at the
				// right edge gets its end point. Example: a single cell at (0,0) with cellSize 1,
				// spacing 0 and offset zero gives the top line from (-0.5,0.5) to (0.5,0.5).
				for(int col = 0; col < bounds.w+1; ++col)
				{
					bool isFilled = grid[row,col] || grid[row+1,col];
					if( isFilled )
					{
						if( isOn == false )
						{
							isOn = true;
							Vector2 p1 = screenOffset + new Vector2((col + centreOffset.x) * (cellSize + cellSpacing), -(row+1 + centreOffset.y) * (cellSize + cellSpacing));
							first = p1;
							points.Add(p1);
						}
					}
					else
					{
						if( isOn == true )
						{
							Vector2 p1 = screenOffset + new Vector2((col + centreOffset.x) * (cellSize + cellSpacing), -(row+1 + centreOffset.y) * (cellSize + cellSpacing));

							points.Add(p1);
							isOn = false;
						}
					}
				}
			}
			// Same scan for vertical lines: col -1 is the line left of the first column, and each
			// row value runs one past the last row.
			for( int col = -1; col < grid.bounds.w; ++col)
			{
				bool isOn = false;
				Vector2 first = new Vector2();
				for( int row = 0; row < grid.bounds.h + 1; ++ row)
				{
					if( grid[row, col] || grid[row, col+1])
					{
						if( isOn == false )
						{
							isOn = true;
							Vector2 p1 = screenOffset + new Vector2((col + 1 + centreOffset.x) * (cellSize + cellSpacing), -(row + centreOffset.y) * (cellSize + cellSpacing));
							first = p1;
							points.Add(p1);
						}
					}
					else
					{
						if( isOn == true )
						{
							Vector2 p1 = screenOffset + new Vector2((col + 1 + centreOffset.x) * (cellSize + cellSpacing), -(row + centreOffset.y) * (cellSize + cellSpacing));
							points.Add(p1);
							isOn = false;
						}
					}
				}
			}
			return points.ToArray();
		}
		
		/// <summary>
		/// Creates a child UI object stretched over the whole parent and returns its
		/// UILineRenderer. Scale is reset after SetParent, which keeps the world position by
		/// default and can change the local scale.
		/// </summary>
		public static UILineRenderer CreateEmptyLineRenderer( RectTransform parent, string name = "outline" )
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent);
			var rt = go.transform as RectTransform;
			rt.localScale = Vector3.one;
			rt.anchorMin = new Vector2(0, 0);
			rt.anchorMax = new Vector2(1, 1);
			rt.offsetMin = new Vector2( 0, 0);
			rt.offsetMax = new Vector2( 0, 0);

			var lr = go.AddComponent<UILineRenderer>();
			lr.color = Color.white;
			lr.LineJoins = UILineRenderer.JoinType.Miter;
			lr.LineCaps = true;
			// It does not take raycasts, so it won't block clicks on the UI beneath it.
			lr.raycastTarget = false;

			return lr;
		}

		/// <summary>
		/// Holds outline points in cell units with y up, each paired with the normal at the same
		/// index. Offset, Calculate and Update turn them into positions.
		/// </summary>
		public class Outline 
		{
			public List<Vector2> points = new List<Vector2>();
			public List<Vector2> normals = new List<Vector2>();

			/// <summary>
			/// Occupancy map over the coordinates' bounding box. Each cell holds its shifted
			/// coordinate, or Coord.UNINITIALISED when empty; rows are y and columns are x.
			/// </summary>
			public class Grid
			{
				private Coord[,] m_Grid;
				private Coord m_Offset;

				public Grid( Coord[] coordinates )
				{
					Coord min, max;
					_FindBounds(coordinates, out min, out max);
					m_Offset = min;
            
					int w = max.x - min.x + 1;
					int h = max.y - min.y + 1;
					m_Grid = new Coord[h, w];

					for( int row = 0; row < h; ++ row )
						for( int col = 0; col < w; ++ col )
							m_Grid[row, col] = Coord.UNINITIALISED;
            
					for( int i = 0; i < coordinates.Length; ++i )
					{
						Coord c = coordinates[i] - m_Offset;
						m_Grid[c.y, c.x] = c;
					}
				}

				/// <summary>
				/// Gives the column count first, then the row count.
				/// </summary>
				public Bounds bounds { get {
					return new Bounds( m_Grid.GetLength(1), m_Grid.GetLength(0) );
				}}

				/// <summary>
				/// Out-of-range coordinates count as empty, so neighbour tests at the border need
				/// no bounds check.
				/// </summary>
				public bool this[Coord c] {get {
					if( c.x < 0 || c.y < 0 )
						return false;
					if( c.y >= m_Grid.GetLength(0) || c.x >= m_Grid.GetLength(1))
						return false;
					return m_Grid[c.y, c.x] != Coord.UNINITIALISED;
				}}

				/// <summary>
				/// Same test, taking row then column.
				/// </summary>
				public bool this[int r, int c] {get {
					if( c < 0 || r < 0 )
						return false;
					if( r >= m_Grid.GetLength(0) || c >= m_Grid.GetLength(1))
						return false;
					return m_Grid[r, c] != Coord.UNINITIALISED;
				}}

				public Coord offset { get {return m_Offset;} }

				/// <summary>
				/// Returns the first filled cell, scanning rows top to bottom and columns left to
				/// right, in shifted coordinates as (col,row). Returns UNINITIALISED when no cell
				/// is filled.
				/// </summary>
				public Coord topLeft {get{
				for( int row = 0; row < m_Grid.GetLength(0); ++ row )
					for( int col = 0; col < m_Grid.GetLength(1); ++ col )
					{
						if( m_Grid[row, col] != Coord.UNINITIALISED )
							return new Coord(col, row);
					}
					return Coord.UNINITIALISED;
				}}
			}

			/// <summary>
			/// Places each point at topLeft plus points times (cellSize+cellSpacing), pushed along
			/// its normal by offset. Corner normals have ±1 on both axes, so both sides of a corner
			/// move by offset.
			/// </summary>
			public Vector2[] Offset( Vector2 topLeft, float cellSize, float cellSpacing, float offset)
			{
				var list = new Vector2[points.Count];
				Offset(list, topLeft,  cellSize, cellSpacing, offset);
				return list;
			}

			/// <summary>
			/// Writes into a caller's array, which must hold at least points.Count entries.
			/// </summary>
			public void Offset( Vector2[] list, Vector2 topLeft, float cellSize, float cellSpacing, float offset )
			{
				float cellOffset = cellSize + cellSpacing;
				for( int i = 0; i < points.Count; ++i )
				{
					list[i] = topLeft + points[i] * cellOffset + normals[i] * offset;
				}
			}

			/// <summary>
			/// Same scaling, without the push along the normals.
			/// </summary>
			public Vector2[] Calculate( Vector2 topLeft, float cellSize, float cellSpacing )
			{
				var list = new Vector2[points.Count];
				Update(list, topLeft,  cellSize, cellSpacing);
				return list;
			}

			public void Update( Vector2[] list, Vector2 topLeft, float cellSize, float cellSpacing )
			{
				float cellOffset = cellSize + cellSpacing;
				for( int i = 0; i < points.Count; ++i )
				{
					list[i] = topLeft + points[i] * cellOffset;
				}
			}
		}
	}
}
