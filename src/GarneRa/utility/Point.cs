/*
 * Holds a mutable pair of integer grid coordinates, set together by the constructor or one field
 * at a time.
 */
namespace GarneRa.utility
{
    /// <summary>
    /// Integer grid coordinate.
    /// </summary>
    public struct Point
    {
        public int x;
        public int y;

        public Point(int _x, int _y)
        {
            x = _x;
            y = _y;
        }
    }
}
