using UnityEngine;
using System;

namespace BubbleReaper
{
/// <summary>
/// Hex grid of horizontal rows: a larger y lies lower, and an offset row sits half a bubble to the
/// right. Each cell has six neighbours, which lie clockwise from up at 30, 90, 150, 210, 270 and
/// 330 degrees: topRight, right, bottomRight, bottomLeft, left, topLeft.
/// </summary>
public class HexGrid : GridHelper
{
    private static HexGrid instance;

    /// <summary>
    /// Row spacing in bubble distances (sqrt(3) / 2).
    /// </summary>
    public readonly float hexRatio = (float)(Math.Sqrt(3) / 2);

    private static readonly GridDirection[] hexDirections = {
        GridDirection.topRight,
        GridDirection.right,
        GridDirection.bottomRight,
        GridDirection.bottomLeft,
        GridDirection.left,
        GridDirection.topLeft
    };

    public static new HexGrid getInstance ()
    {
        if (instance == null) {
            instance = new HexGrid();
        }
        return instance;
    }

    /// <summary>
    /// Each 60 degree sector from 0 belongs to the neighbour at its middle, e.g. 0 to 60 is
    /// topRight and 300 to 360 topLeft.
    /// </summary>
    public override GridDirection getDirectionFromAngle (float angle)
    {
        int sector = (int)Math.Floor(angle / getBaseAngle()) % hexDirections.Length;
        if (sector < 0) {
            sector += hexDirections.Length;
        }
        return hexDirections[sector];
    }
    public override float getBaseAngle ()
    {
        return 60;
    }
    /// <summary>
    /// The next of the six directions; top, bottom and voidDirection give voidDirection.
    /// </summary>
    public override GridDirection getDirectionClockwise (GridDirection direction)
    {
        return stepDirection(direction, 1);
    }
    public override GridDirection getDirectionAntiClockwise (GridDirection direction)
    {
        return stepDirection(direction, hexDirections.Length - 1);
    }
    public override GridDirection getOppositeDirection (GridDirection direction)
    {
        return stepDirection(direction, hexDirections.Length / 2);
    }
    private GridDirection stepDirection (GridDirection direction, int steps)
    {
        int i = Array.IndexOf(hexDirections, direction);
        if (i < 0) {
            return GridDirection.voidDirection;
        }
        return hexDirections[(i + steps) % hexDirections.Length];
    }

    /// <summary>
    /// isYOffset tells whether the point's own row is offset. The rows above and below are the
    /// other kind, so their left neighbour column is x on an offset row and x - 1 on a plain one.
    /// A direction that is not a hex neighbour gives a copy of the point.
    /// </summary>
    public override Point getNeigbourPoint (bool isYOffset, Point point, GridDirection direction)
    {
        int leftX = isYOffset ? point.x : point.x - 1;
        switch (direction) {
            case GridDirection.topRight: return new Point(leftX + 1, point.y - 1);
            case GridDirection.right: return new Point(point.x + 1, point.y);
            case GridDirection.bottomRight: return new Point(leftX + 1, point.y + 1);
            case GridDirection.bottomLeft: return new Point(leftX, point.y + 1);
            case GridDirection.left: return new Point(point.x - 1, point.y);
            case GridDirection.topLeft: return new Point(leftX, point.y - 1);
        }
        return point.clone();
    }
    /// <summary>
    /// All six neighbours in clockwise order from topRight, including those off the board.
    /// </summary>
    public override Point[] getAllNeighbourPoints (bool isYOffset, Point point)
    {
        Point[] points = new Point[hexDirections.Length];
        for (int i = 0; i < hexDirections.Length; i++) {
            points[i] = getNeigbourPoint(isYOffset, point, hexDirections[i]);
        }
        return points;
    }
    /// <summary>
    /// Steps between two cells. Unlike getNeigbourPoint, the flag is the board's firstLineOffset:
    /// true shifts the even rows, false the odd ones. The points are turned into axial
    /// coordinates (column less the half shifts of the rows above) to count the steps.
    /// </summary>
    public override int getPointsDistance (bool isYOffset, Point a, Point b)
    {
        int parity = isYOffset ? 1 : 0;
        int aq = a.x - (int)Math.Floor((a.y + parity) / 2.0);
        int bq = b.x - (int)Math.Floor((b.y + parity) / 2.0);
        int dq = bq - aq;
        int dy = b.y - a.y;
        return (Math.Abs(dq) + Math.Abs(dy) + Math.Abs(dq + dy)) / 2;
    }
    /// <summary>
    /// Unit vector to the neighbour with y pointing up, e.g. topLeft is (-0.5, hexRatio); zero for
    /// a direction that is not a hex neighbour.
    /// </summary>
    public override Vector2 getNeighbourVector (GridDirection direction)
    {
        switch (direction) {
            case GridDirection.topRight: return new Vector2(0.5f, hexRatio);
            case GridDirection.right: return new Vector2(1, 0);
            case GridDirection.bottomRight: return new Vector2(0.5f, -hexRatio);
            case GridDirection.bottomLeft: return new Vector2(-0.5f, -hexRatio);
            case GridDirection.left: return new Vector2(-1, 0);
            case GridDirection.topLeft: return new Vector2(-0.5f, hexRatio);
        }
        return Vector2.zero;
    }
}
}
