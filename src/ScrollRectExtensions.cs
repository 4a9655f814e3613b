/*
 * Builds a scroll position from the viewport's and the child's local positions, forcing a canvas
 * update first so both positions are current.
 */
using UnityEngine;
using UnityEngine.UI;
public static class ScrollRectExtensions
{
    public static Vector2 GetSnapToPositionToBringChildIntoView(this ScrollRect instance, RectTransform child)
    {
        Canvas.ForceUpdateCanvases();
        Vector2 viewportLocalPosition = instance.viewport.localPosition;
        Vector2 childLocalPosition = child.localPosition;
        Vector2 newVector = new Vector2(viewportLocalPosition.x, 0 - (viewportLocalPosition.y + childLocalPosition.y));
        return newVector;
    }
}
