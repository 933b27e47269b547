/*
 * Draws lines with immediate-mode GUI by rotating the GUI matrix about the start point, drawing an
 * axis-aligned rectangle as long as the line and as tall as its thickness, then rotating back. The
 * colour overloads stretch one shared cached 1x1 texture over that rectangle; the plain texture
 * overloads tile the texture at its own size inside a clipped group. These GUI calls draw only
 * during OnGUI.
 */
using UnityEngine;

public static class GuiHelper
{
    /// <summary>
    /// Shared by every colour call; created only when null.
    /// </summary>
    private static Texture2D _coloredLineTexture;
    private static Color _coloredLineColor;

    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Color color)
    {
        DrawLine(lineStart, lineEnd, color, 1);
    }

    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Color color, int thickness)
    {
        // The cached 1x1 texture is repainted whenever the colour changes, so alternating colours
        // rewrite its pixel on each call.
        if (_coloredLineTexture == null || _coloredLineColor != color)
        {
            _coloredLineColor = color;
            if (_coloredLineTexture == null)
            {
                _coloredLineTexture = new Texture2D(1, 1);
            }
            _coloredLineTexture.SetPixel(0, 0, _coloredLineColor);
            _coloredLineTexture.wrapMode = TextureWrapMode.Repeat;
            _coloredLineTexture.Apply();
        }
        DrawLineStretched(lineStart, lineEnd, _coloredLineTexture, thickness);
    }

    public static void DrawLineStretched(Vector2 lineStart, Vector2 lineEnd, Texture2D texture, int thickness)
    {
        Vector2 lineDifference = (lineEnd - lineStart);
        // Atan of the slope gives -90 to 90 degrees; a zero-length line gives 0/0 = NaN and is
        // drawn at 0, a vertical line gives ±90, and leftward lines add 180.
        float rotAngle = Mathf.Rad2Deg * Mathf.Atan(lineDifference.y / lineDifference.x);
        if (float.IsNaN(rotAngle))
        {
            rotAngle = 0;
        }
        if (lineDifference.x < 0)
        {
            rotAngle += 180;
        }

        if (thickness < 1)
        {
            thickness = 1;
        }

        // Integer division runs before Ceil, so thickness 3 gives an offset of 1 and 4 gives 2.
        int thicknessOffset = (int)Mathf.Ceil(thickness / 2);

        GUIUtility.RotateAroundPivot(rotAngle, lineStart);
        GUI.DrawTexture(new Rect(lineStart.x, lineStart.y - thicknessOffset, lineDifference.magnitude, thickness), texture);
        // Undoing the rotation keeps later GUI drawing unrotated.
        GUIUtility.RotateAroundPivot(-rotAngle, lineStart);
    }

    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Texture2D texture)
    {
        DrawLine(lineStart, lineEnd, texture, 1);
    }

    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Texture2D texture, int thickness)
    {

        Vector2 lineDifference = (lineEnd - lineStart);
        float rotAngle = Mathf.Rad2Deg * Mathf.Atan(lineDifference.y / lineDifference.x);
        if (float.IsNaN(rotAngle))
        {
            rotAngle = 0;
        }
        if (lineDifference.x < 0)
        {
            rotAngle += 180;
        }

        if (thickness < 1)
        {
            thickness = 1;
        }

        int thicknessOffset = (int)Mathf.Ceil(thickness / 2);

        Rect boundingRect = new Rect(lineStart.x,
                                     lineStart.y - thicknessOffset,
                                     Vector2.Distance(lineStart, lineEnd),
                                     thickness);

        GUIUtility.RotateAroundPivot(rotAngle, lineStart);

        GUI.BeginGroup(boundingRect);
        {
            // The group clips, so tiles at the far edge are cut to the rectangle.
            int widthIterations = Mathf.RoundToInt(boundingRect.width), heightIterations = Mathf.RoundToInt(boundingRect.height);
            for (int y = 0; y < heightIterations; y += texture.height)
            {
                for (int x = 0; x < widthIterations; x += texture.width)
                {
                    GUI.DrawTexture(new Rect(x, y, texture.width, texture.height), texture);
                }
            }
        }
        GUI.EndGroup();

        GUIUtility.RotateAroundPivot(-rotAngle, lineStart);
    }
}
