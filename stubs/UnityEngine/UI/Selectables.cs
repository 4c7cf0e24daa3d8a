// Stand-in for the Unity engine (UnityEngine.UI.dll): UnityEngine.UI controls — Selectable, Button, Toggle,
// ToggleGroup, Slider, InputField. They hold their values and raise their events as Unity does when code
// changes them; no input module drives them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler {
        public bool interactable = true;
        public Image image;

        // Only the pressed look would change, and nothing is drawn.
        public virtual void OnPointerDown(PointerEventData eventData) {
        }

        public virtual void OnPointerUp(PointerEventData eventData) {
        }
    }

    public class Button : Selectable {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> {
        }

        private bool _isOn;
        private ToggleGroup _group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group {
            get { return _group; }
            set {
                if (_group != null) _group.UnregisterToggle(this);
                _group = value;
                if (_group != null) {
                    _group.RegisterToggle(this);
                    if (_isOn) _group.NotifyToggleOn(this);
                }
            }
        }

        // Turning a toggle on turns the others of its group off; the last one on stays on unless the group allows none.
        public bool isOn {
            get { return _isOn; }
            set {
                if (_isOn == value) return;
                _isOn = value;
                if (_group != null && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))) {
                    _isOn = true;
                    _group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(_isOn);
            }
        }
    }

    public class ToggleGroup : UIBehaviour {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff;

        public void NotifyToggleOn(Toggle toggle) {
            foreach (Toggle other in _toggles.ToArray()) {
                if (other != toggle) other.isOn = false;
            }
        }

        public void RegisterToggle(Toggle toggle) {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) {
            _toggles.Remove(toggle);
        }

        public bool AnyTogglesOn() {
            return _toggles.Exists(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles() {
            return _toggles.FindAll(t => t.isOn);
        }
    }

    public class Slider : Selectable {
        [Serializable]
        public class SliderEvent : UnityEvent<float> {
        }

        private float _value;

        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value {
            get { return _value; }
            set {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (_value == clamped) return;
                _value = clamped;
                onValueChanged.Invoke(_value);
            }
        }

        public float normalizedValue {
            get { return minValue == maxValue ? 0f : (_value - minValue) / (maxValue - minValue); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }

    public class InputField : Selectable {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> {
        }

        private string _text = "";

        public SubmitEvent onEndEdit = new SubmitEvent();

        // No keyboard reaches the field: the host or a test sets these when it plays the user.
        public bool isFocused { get; set; }
        public bool wasCanceled { get; set; }

        public string text {
            get { return _text; }
            set {
                _text = value ?? "";
            }
        }
    }
}
