using System;

namespace BubbleReaper
{
/// <summary>
/// A board cell by column x and row y. Mutable, with value equality, so lists of points can be
/// searched with Contains.
/// </summary>
public class Point
{
    public int x;
    public int y;

    public Point ()
    {
    }
    public Point (int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public Point clone ()
    {
        return new Point(this.x, this.y);
    }

    /// <summary>
    /// Straight-line distance between the two cells' column and row numbers, e.g. (0,0) to (3,4)
    /// is 5; the hex row offset is not taken into account.
    /// </summary>
    public float distance (Point point)
    {
        int dx = point.x - this.x;
        int dy = point.y - this.y;
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    public override bool Equals (object obj)
    {
        Point point = obj as Point;
        return point != null && point.x == this.x && point.y == this.y;
    }
    public override int GetHashCode ()
    {
        return this.x * 397 ^ this.y;
    }
}
}
