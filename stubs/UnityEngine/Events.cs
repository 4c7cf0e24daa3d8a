// Stand-in for the Unity engine (UnityEngine.dll): UnityEngine.Events — UnityAction and UnityEvent.
// An event keeps its listeners in the order they were added and Invoke calls each of them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {

    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase {
        protected readonly List<Delegate> _listeners = new List<Delegate>();

        public void RemoveAllListeners() {
            _listeners.Clear();
        }

        protected void Add(Delegate call) { _listeners.Add(call); }

        protected void Remove(Delegate call) { _listeners.Remove(call); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { Add(call); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke() {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
        }
    }
}
