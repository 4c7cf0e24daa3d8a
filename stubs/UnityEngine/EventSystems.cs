// Stand-in for the Unity engine (UnityEngine.UI.dll): UnityEngine.EventSystems — event data, handler interfaces,
// ExecuteEvents and UIBehaviour. No input module runs: events reach a handler only when code sends them.
namespace UnityEngine.EventSystems {

    public class UIBehaviour : MonoBehaviour {
    }

    public class EventSystem : UIBehaviour {
        private static EventSystem _current;

        // The last enabled event system; none exists unless one is added.
        public static EventSystem current {
            get { return _current; }
            set { _current = value; }
        }

        protected virtual void OnEnable() {
            _current = this;
        }

        protected virtual void OnDisable() {
            if (_current == this) _current = null;
        }
    }

    public class BaseEventData {
        public BaseEventData(EventSystem eventSystem) {
        }
    }

    public class PointerEventData : BaseEventData {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) {
        }
    }

    public interface IEventSystemHandler {
    }

    public interface IPointerDownHandler : IEventSystemHandler {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler {
    }

    public interface IDragHandler : IEventSystemHandler {
    }

    public interface IEndDragHandler : IEventSystemHandler {
    }

    public static class ExecuteEvents {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        // Pointer handlers take the data as PointerEventData; other data reaches them as null.
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (handler, data) => handler.OnPointerDown(data as PointerEventData);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (handler, data) => handler.OnPointerUp(data as PointerEventData);
    }
}
