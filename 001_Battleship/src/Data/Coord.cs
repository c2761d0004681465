/*
 * A coordinate value type with vector arithmetic, quarter-turn rotation and value equality. x is
 * the column and y is the row.
 */
using System;

namespace Battleship.Data
{
    /// <summary>
    /// A cell coordinate: x is the column and y the row, rows stepping downward.
    /// </summary>
    [Serializable]
    public struct Coord
    {
        /// <summary>
        /// Quarter turns, clockwise on screen, in the order of their degrees 0, 90, 180, 270.
        /// </summary>
        public enum Rotation
        {
            R0,
            R90,
            R180,
            R270
        }

        /// <summary>
        /// int.MinValue serves as a sentinel. In C#'s default unchecked arithmetic, negating it
        /// gives the same value back, and adding to it or subtracting from it wraps around.
        /// </summary>
        public static readonly Coord UNINITIALISED = new Coord(int.MinValue, int.MinValue);

        public int x;
        public int y;

        public Coord(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public int row
        {
            get { return y; }
        }

        public int col
        {
            get { return x; }
        }

        /// <summary>
        /// Avoids a square root. Example: (3,-4) gives 25. A component beyond 46340 in size
        /// overflows the result.
        /// </summary>
        public int MagnitudeSquared()
        {
            return x * x + y * y;
        }

        public static Coord operator +(Coord a, Coord b)
        {
            return new Coord(a.x + b.x, a.y + b.y);
        }

        public static Coord operator -(Coord a, Coord b)
        {
            return new Coord(a.x - b.x, a.y - b.y);
        }

        public static Coord operator -(Coord a)
        {
            return new Coord(-a.x, -a.y);
        }

        public static Coord operator *(Coord a, int s)
        {
            return new Coord(a.x * s, a.y * s);
        }

        /// <summary>
        /// With rows stepping downward, a clockwise quarter turn takes (1,0) to (0,1).
        /// </summary>
        public static Coord operator *(Rotation r, Coord c)
        {
            switch (r)
            {
                // Example: R90 takes (1,0) to (0,1) and (0,1) to (-1,0). R270 takes (1,0) to
                // (0,-1).
                case Rotation.R90: return new Coord(-c.y, c.x);
                case Rotation.R180: return new Coord(-c.x, -c.y);
                case Rotation.R270: return new Coord(c.y, -c.x);
                // Covers R0 and any out-of-range Rotation value, returning c unchanged.
                default: return c;
            }
        }

        /// <summary>
        /// Lets the rotation be written on either side of the coord with the same result.
        /// </summary>
        public static Coord operator *(Coord c, Rotation r)
        {
            return r * c;
        }

        public static bool operator ==(Coord a, Coord b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Coord a, Coord b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a boxed Coord, including null, compares unequal.
            return obj is Coord && this == (Coord)obj;
        }

        public override int GetHashCode()
        {
            // Equal coords always hash alike. Example: (1,2) gives 397 ^ 2 = 399.
            return x * 397 ^ y;
        }

        public override string ToString()
        {
            return string.Format("({0},{1})", x, y);
        }
    }
}
