// Stand-in for the Unity engine (UnityEngine.UI.dll / UnityEngine.dll): layout groups, RectOffset,
// DrivenRectTransformTracker and RectTransformUtility. No layout pass runs: the groups hold their settings.
using UnityEngine.EventSystems;

namespace UnityEngine {

    [System.Serializable]
    public class RectOffset {
        public int left, top, bottom;
    }

    [System.Flags]
    public enum DrivenTransformProperties {
        None = 0,
        AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPosition = 6,
        AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048, Anchors = 3840,
        SizeDeltaX = 4096, SizeDeltaY = 8192, SizeDelta = 12288
    }

    // Records which RectTransform properties a driver controls (only the editor uses it to lock them).
    public struct DrivenRectTransformTracker {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) {
        }

        public void Clear() {
        }
    }

    public static class RectTransformUtility {
        // Without a camera (screen-space overlay canvas) the screen point is taken as a world point in the rect's plane.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}

namespace UnityEngine.UI {

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour {
        public RectOffset padding = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {
    }

    public class GridLayoutGroup : LayoutGroup {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;
    }
}
