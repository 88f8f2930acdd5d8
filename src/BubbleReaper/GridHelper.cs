using UnityEngine;
using System;

namespace BubbleReaper
{
// when in doubt check "http://www.redblobgames.com/grids/hexagons/#spacing"
public abstract class GridHelper
{
    public enum GridDirection
    {
        top, 
        topRight, 
        right, 
        bottomRight, 
        bottom, 
        bottomLeft, 
        left, 
        topLeft,
        /// <summary>
        /// Marks no direction; keep it last so the other values keep their numbers.
        /// </summary>
        voidDirection
    };
    abstract public GridDirection getDirectionFromAngle(float angle);
    abstract public GridDirection getDirectionClockwise (GridDirection direction);
    abstract public GridDirection getDirectionAntiClockwise(GridDirection direction);
    abstract public GridDirection getOppositeDirection(GridDirection direction);
    abstract public Point getNeigbourPoint(bool isYOffset, Point point, GridDirection direction);
    abstract public Point[] getAllNeighbourPoints(bool isYOffset, Point point);
    abstract public int getPointsDistance(bool isYOffset, Point a, Point b);
    abstract public Vector2 getNeighbourVector(GridDirection direction);

    // This angle roughly goes from 0 - 360 in clockwise direction, so using this method you need to correct angle by yourself..
    abstract public float getBaseAngle();

    /// <summary>
    /// Always throws here, so callers need a subclass that provides its own static getInstance.
    /// </summary>
    public static GridHelper getInstance () { throw new NotImplementedException("You need to override this method"); }
}
}
