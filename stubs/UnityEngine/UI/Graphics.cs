// Stand-in for the Unity engine (UnityEngine.UI.dll): UnityEngine.UI graphics — Graphic, Text, Image — and
// CanvasGroup (UnityEngine.dll). Nothing is drawn: they hold their values.
using UnityEngine.EventSystems;

namespace UnityEngine {

    public class CanvasGroup : Component {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI {

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour {
        public Color color = Color.white;

        public RectTransform rectTransform {
            get { return transform as RectTransform; }
        }

        // The fade acts on the canvas renderer's alpha, which nothing draws here; color keeps its value as in Unity.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
        }
    }

    public abstract class MaskableGraphic : Graphic {
    }

    public class Text : MaskableGraphic {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public TextAnchor alignment = TextAnchor.UpperLeft;
    }

    public class Image : MaskableGraphic {
        private float _fillAmount = 1f;

        public Sprite sprite;

        public float fillAmount {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }
}
