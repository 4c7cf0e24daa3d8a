/*
 * Maps each of the nine TextAnchor values to a matching pivot and to a matching screen-space
 * point, so an element can be pivoted and placed at the same corner, edge midpoint or centre of
 * the screen.
 */
using UnityEngine;

public static class AnchorUtils {

    /// <summary>
    /// Pivot x runs from 0 (left) to 1 (right) and y from 0 (bottom) to 1 (top). For example,
    /// UpperRight gives (1, 1). Any value not matched by the switch keeps the zero vector, which is
    /// the lower-left pivot.
    /// </summary>
    public static Vector2 PivotForAnchor(TextAnchor anchor)
    {
        Vector2 textPivot = Vector2.zero;
        switch (anchor)
        {
            case TextAnchor.UpperLeft:
                textPivot = new Vector2(0.0f, 1.0f);
                break;
            case TextAnchor.UpperCenter:
                textPivot = new Vector2(0.5f, 1.0f);
                break;
            case TextAnchor.UpperRight:
                textPivot = new Vector2(1.0f, 1.0f);
                break;

            case TextAnchor.MiddleLeft:
                textPivot = new Vector2(0.0f, 0.5f);
                break;
            case TextAnchor.MiddleCenter:
                textPivot = new Vector2(0.5f, 0.5f);
                break;
            case TextAnchor.MiddleRight:
                textPivot = new Vector2(1.0f, 0.5f);
                break;

            case TextAnchor.LowerLeft:
                textPivot = new Vector2(0.0f, 0.0f);
                break;
            case TextAnchor.LowerCenter:
                textPivot = new Vector2(0.5f, 0.0f);
                break;
            case TextAnchor.LowerRight:
                textPivot = new Vector2(1.0f, 0.0f);
                break;
        }

        return textPivot;
    }

    /// <summary>
    /// Uses screen coordinates with the origin at bottom-left, so the Upper cases take
    /// Screen.height as y. The z component carries distanceFromCamera, which is the form
    /// Camera.ScreenToWorldPoint expects. Example: on a 1920x1080 screen, MiddleRight with distance
    /// 5 gives (1920, 540, 5). An unmatched value returns zero, including z.
    /// </summary>
    public static Vector3 ScreenPointForAnchor(TextAnchor anchor, float distanceFromCamera)
    {
        Vector3 textPosition = Vector3.zero;
        switch (anchor)
        {
            case TextAnchor.UpperLeft:
                textPosition = new Vector3(0, Screen.height, distanceFromCamera);
                break;
            case TextAnchor.UpperCenter:
                textPosition = new Vector3(Screen.width * 0.5f, Screen.height, distanceFromCamera);
                break;
            case TextAnchor.UpperRight:
                textPosition = new Vector3(Screen.width, Screen.height, distanceFromCamera);
                break;

            case TextAnchor.MiddleLeft:
                textPosition = new Vector3(0, Screen.height * 0.5f, distanceFromCamera);
                break;
            case TextAnchor.MiddleCenter:
                textPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, distanceFromCamera);
                break;
            case TextAnchor.MiddleRight:
                textPosition = new Vector3(Screen.width, Screen.height * 0.5f, distanceFromCamera);
                break;

            case TextAnchor.LowerLeft:
                textPosition = new Vector3(0, 0, distanceFromCamera);
                break;
            case TextAnchor.LowerCenter:
                textPosition = new Vector3(Screen.width * 0.5f, 0, distanceFromCamera);
                break;
            case TextAnchor.LowerRight:
                textPosition = new Vector3(Screen.width, 0, distanceFromCamera);
                break;
        }

        return textPosition;
    }
}
