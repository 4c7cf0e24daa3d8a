// Stand-in for the Unity engine (UnityEngine.dll / UnityEngine.UI.dll): UnityEngine.UI.Extensions.UIFlippable from the
// community "Unity UI Extensions" package, which mirrors a graphic's mesh. Nothing is drawn, so it holds the one flip src sets.
namespace UnityEngine.UI.Extensions {

    [RequireComponent(typeof(RectTransform))]
    public class UIFlippable : MonoBehaviour {
        public bool horizontal;
    }
}
