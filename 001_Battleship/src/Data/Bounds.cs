namespace Battleship.Data
{
    /// <summary>
    /// Width and height of a grid in cells; [0] is w and [1] is h.
    /// </summary>
    public struct Bounds
    {
        public int w;
        public int h;

        public Bounds(int w, int h)
        {
            this.w = w;
            this.h = h;
        }

        public int this[int axis]
        {
            get { return axis == 0 ? w : h; }
        }
    }
}
