/*
 * Represents a 2D segment between two points plus a border flag. Equality treats the endpoints as
 * unordered and ignores the flag, so (A,B) equals (B,A). The XOR hash is also order-free, which
 * keeps equal segments in the same hash bucket.
 */
using System;
using UnityEngine;

namespace Battleship
{
    [Serializable]
    public struct Line
    {
        public bool isBorder;

        public Vector2 p1;

        public Vector2 p2;

        public Line(Vector2 p1, Vector2 p2)
        {
            this.p1 = p1;
            this.p2 = p2;
            this.isBorder = false;
        }

        private bool Equals(Line other)
        {
            return (other.p1 == this.p1 && other.p2 == this.p2) || (other.p2 == this.p1 && other.p1 == this.p2);
        }

        public override bool Equals(object obj)
        {
            return obj is Line && Equals((Line)obj);
        }

        public override int GetHashCode()
        {
            return p1.GetHashCode() ^ p2.GetHashCode();
        }
    }
}
