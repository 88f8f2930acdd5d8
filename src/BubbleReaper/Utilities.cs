using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BubbleReaper
{
/// <summary>
/// Small shared helpers: angles, file reading and the pointer press.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// Clockwise angle in degrees from one vector to the other, in [0, 360); e.g. from up to right
    /// is 90 and from right to up is 270.
    /// </summary>
    public static float getVectorAngle (Vector2 from, Vector2 to)
    {
        float angle = (float)((Math.Atan2(from.y, from.x) - Math.Atan2(to.y, to.x)) * 180 / Math.PI);
        // The second % keeps the result below 360 when a tiny negative angle rounds up to 360.
        return ((angle % 360) + 360) % 360;
    }

    public static float degreesToRadians (float degrees)
    {
        return degrees * (float)Math.PI / 180;
    }

    /// <summary>
    /// Opens the file for reading; a missing file throws an IOException (never returns null).
    /// </summary>
    public static Stream getFileReadStream (string path)
    {
        return File.OpenRead(path);
    }

    /// <summary>
    /// True only on the frame the pointer goes down, and only when it is not over a UI element.
    /// </summary>
    public static bool isTouchClickButNotOverUi ()
    {
        return Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject();
    }
}
}
