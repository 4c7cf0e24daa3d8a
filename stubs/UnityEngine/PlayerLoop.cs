// Stand-in for the Unity engine (UnityEngine.dll): the scene registry, message dispatch by name, the player loop,
// destruction, level loading and hierarchy copying (Instantiate). Internal; the host drives it through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Keeps every registered scene object and behaviour in static lists and calls script messages
    /// by reflection, caching each lookup by type, name and argument count. A frame runs Start for
    /// behaviours not yet started, then as many fixed steps as game time allows, then Update, due
    /// Invokes, coroutines, LateUpdate and OnGUI, and last the due destroys and any requested level
    /// load. Awake and OnEnable follow activation, while destruction sends OnDisable and OnDestroy
    /// and stops the owner's coroutines. Instantiate copies a hierarchy, points references inside
    /// it at the copies, then registers and activates the clone.
    /// </summary>
    internal static class Engine {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<Invocation> _invokes = new List<Invocation>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static string PendingLevel;
        internal static AsyncOperation PendingLevelOperation;

        private class Invocation { public MonoBehaviour Target; public string Method; public float Time; }

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static List<Transform> RootTransforms() {
            var roots = new List<Transform>();
            foreach (GameObject go in Objects) if (go.transform.parent == null) roots.Add(go.transform);
            return roots;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int argCount) {
            var key = (type, name, argCount);
            if (_methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
            _methods[key] = found;
            return found;
        }

        /// <summary>Calls the message if the behaviour declares it; logs what it throws. Returns whether it was there.</summary>
        internal static bool Send(MonoBehaviour mb, string name, params object[] args) {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return false;
            Call(mb, m, args);
            return true;
        }
        internal static bool SendWithOptionalArg(MonoBehaviour mb, string name, object arg) {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m != null && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) {
                Call(mb, m, new[] { arg });
                return true;
            }
            m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            Call(mb, m, new object[0]);
            return true;
        }
        private static void Call(MonoBehaviour mb, MethodInfo m, object[] args) {
            try {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine && !mb._destroyed) StartCoroutine(mb, routine, null);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e, mb);
            } catch (Exception e) {
                Debug.LogException(e, mb);
            }
        }

        // ---- lifecycle ----
        private static readonly HashSet<(GameObject, Type)> _adding = new HashSet<(GameObject, Type)>();

        internal static Component AddComponent(GameObject go, Type type) {
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform)) return ReplaceWithRectTransform(go);
                return go.transform;
            }
            // A requirement that is itself being added (two scripts requiring each other) is not added again.
            _adding.Add((go, type));
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                Type t = req.m_Type0;
                if (t != null && go.GetComponent(t) == null && !t.IsAbstract && !_adding.Contains((go, t))) AddComponent(go, t);
            }
            _adding.Remove((go, type));
            var c = (Component)Activator.CreateInstance(type, true);
            if (type.Assembly != typeof(Object).Assembly) InitSerializedFields(c, 0);
            c._gameObject = go;
            go._components.Add(c);
            if (c is MonoBehaviour mb) {
                if (!go._isAsset) Behaviours.Add(mb);
                if (go.activeInHierarchy) Activate(mb);
            }
            return c;
        }

        private static RectTransform ReplaceWithRectTransform(GameObject go) {
            Transform old = go.transform;
            var rt = new RectTransform {
                _gameObject = go, _localPosition = old._localPosition, _localRotation = old._localRotation,
                _localScale = old._localScale, _parent = old._parent, _children = old._children
            };
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (Transform child in rt._children) child._parent = rt;
            go._components[0] = rt;
            old._destroyed = true;
            return rt;
        }

        /// <summary>Awake (once), then OnEnable, for a behaviour whose object is active.</summary>
        internal static void Activate(MonoBehaviour mb) {
            if (!mb._awoken) {
                mb._awoken = true;
                Send(mb, "Awake");
            }
            if (mb._enabled && !mb._destroyed && mb._gameObject.activeInHierarchy) Enable(mb);
        }
        internal static void Enable(MonoBehaviour mb) {
            if (mb._onEnableSent || !mb._awoken) return;
            mb._onEnableSent = true;
            Send(mb, "OnEnable");
        }
        internal static void Disable(MonoBehaviour mb) {
            if (!mb._onEnableSent) return;
            mb._onEnableSent = false;
            Send(mb, "OnDisable");
        }

        /// <summary>The subtree under go became active (or inactive): Awake/OnEnable or OnDisable and stop coroutines.</summary>
        internal static void PropagateActive(GameObject go, bool nowActive) {
            foreach (Component c in go._components.ToArray()) {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                if (nowActive) Activate(mb);
                else {
                    Disable(mb);
                    StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
                if (child.gameObject._activeSelf) PropagateActive(child.gameObject, nowActive);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay) {
            _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj) {
            if (obj._destroyed) return;
            if (obj is GameObject go) {
                if (go.activeInHierarchy) PropagateActive(go, false);
                DestroyTree(go);
                Transform parent = go.transform._parent;
                parent?._children.Remove(go.transform);
                go.transform._parent = null;
                Transform.ChildrenChanged(parent);
            } else if (obj is Transform) {
                Debug.LogError("Destroying the transform component is not allowed.");
            } else if (obj is Component c) {
                if (c is MonoBehaviour mb) {
                    Disable(mb);
                    Release(mb);
                }
                c._gameObject?._components.Remove(c);
                c._destroyed = true;
            } else {
                obj._destroyed = true;
            }
        }
        private static void DestroyTree(GameObject go) {
            foreach (Transform child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go._components.ToArray()) {
                if (c is MonoBehaviour mb) Release(mb);
                c._destroyed = true;
            }
            go._destroyed = true;
            Objects.Remove(go);
        }
        /// <summary>A behaviour being destroyed: its coroutines stop, it hears OnDestroy (if it woke) and leaves the loop.</summary>
        private static void Release(MonoBehaviour mb) {
            StopCoroutines(mb, co => true);
            if (mb._awoken) Send(mb, "OnDestroy");
            Behaviours.Remove(mb);
        }

        // ---- player loop ----
        internal static void Frame() {
            Time.BeginFrame(EngineHost.FrameStep);
            Input.NextFrame();
            foreach (MonoBehaviour mb in Behaviours.ToArray()) {
                if (mb._started || !Runs(mb)) continue;
                mb._started = true;
                Send(mb, "Start");
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time) {
                Time.BeginFixedStep();
                ForEachRunning("FixedUpdate");
                ResumeCoroutines(CoroutinePhase.Fixed);
                Time.EndFixedStep();
            }
            ForEachRunning("Update");
            RunInvokes();
            ResumeCoroutines(CoroutinePhase.Update);
            ForEachRunning("LateUpdate");
            // OnGUI is sent once a frame here, while Unity calls it several times a frame, once
            // for each GUI event such as layout, repaint and input.
            ForEachRunning("OnGUI");
            EndGUIPass();
            ResumeCoroutines(CoroutinePhase.EndOfFrame);
            ProcessDestroys();
            if (PendingLevel != null) LoadPendingLevel();
        }

        /// <summary>The host's clicks and typing went to this pass's controls; what none took is gone.</summary>
        internal static void EndGUIPass() {
            GUI._pressed.Clear();
            GUI._typed.Clear();
            GUI._label = null;
        }

        private static bool Runs(MonoBehaviour mb) {
            return !mb._destroyed && mb._awoken && mb._enabled && mb._gameObject.activeInHierarchy;
        }
        private static void ForEachRunning(string message) {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (mb._started && Runs(mb)) Send(mb, message);
        }

        private static void RunInvokes() {
            foreach (Invocation inv in _invokes.ToArray()) {
                if (inv.Time > Time.time) continue;
                _invokes.Remove(inv);
                if (!inv.Target._destroyed) Send(inv.Target, inv.Method);
            }
        }
        internal static void Invoke(MonoBehaviour mb, string method, float delay) {
            _invokes.Add(new Invocation { Target = mb, Method = method, Time = Time.time + delay });
        }

        private static void ProcessDestroys() {
            foreach (var pending in _pendingDestroy.ToArray()) {
                if (pending.Value > Time.time) continue;
                _pendingDestroy.Remove(pending);
                DestroyNow(pending.Key);
            }
        }

        private static void LoadPendingLevel() {
            string level = PendingLevel;
            AsyncOperation op = PendingLevelOperation;
            PendingLevel = null;
            PendingLevelOperation = null;
            // Only the old scene is torn down and the level name recorded; no objects of the new
            // level are created, whereas Unity builds the loaded scene's objects before
            // OnLevelWasLoaded.
            foreach (Transform root in RootTransforms())
                if (!root.gameObject._dontDestroyOnLoad) DestroyNow(root.gameObject);
            Application.loadedLevelName = level;
            Debug.Log("Loaded level: " + level);
            Application.isLoadingLevel = false;
            if (op != null) { op.isDone = true; op.progress = 1f; }
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (!mb._destroyed && mb._gameObject.activeInHierarchy) Send(mb, "OnLevelWasLoaded", 0); // levels have no build index here
        }

        internal static void SendToAll(string message, params object[] args) {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (!mb._destroyed && mb._gameObject.activeInHierarchy) Send(mb, message, args);
        }

        internal static void Reset() {
            // OnDestroy may create objects again (a singleton's getter): a few passes, then whatever is left goes silently.
            for (int pass = 0; pass < 3 && Objects.Count > 0; pass++)
                foreach (Transform root in RootTransforms()) DestroyNow(root.gameObject);
            foreach (GameObject go in Objects) {
                go._destroyed = true;
                foreach (Component c in go._components) c._destroyed = true;
            }
            Objects.Clear();
            Behaviours.Clear();
            _pendingDestroy.Clear();
            _invokes.Clear();
            _coroutines.Clear();
            PendingLevel = null;
            PendingLevelOperation = null;
            EndGUIPass();
        }

        // ---- coroutines ----
        internal enum CoroutinePhase { Fixed, Update, EndOfFrame }
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            if (routine == null) return null;
            if (owner._gameObject == null || !owner._gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match) {
            foreach (Coroutine co in _coroutines.ToArray())
                if (co.Owner == (object)owner && match(co)) { co.Stopped = true; _coroutines.Remove(co); }
        }

        private static void Advance(Coroutine co) {
            bool more;
            try {
                more = co.Routine.MoveNext();
            } catch (Exception e) {
                Debug.LogException(e, co.Owner);
                more = false;
            }
            if (!more) {
                co.Done = true;
                _coroutines.Remove(co);
                foreach (Coroutine waiting in _coroutines.ToArray())
                    if (waiting.Wait == co && !waiting.Stopped && !waiting.Owner._destroyed) Advance(waiting);
                return;
            }
            object wait = co.Routine.Current;
            co.WaitFrame = Time.frameCount;
            if (wait is WaitForSeconds w) co.WaitUntil = Time.time + w.m_Seconds;
            if (wait is IEnumerator nested) wait = co.Owner.StartCoroutine(nested);
            co.Wait = wait;
        }

        private static bool Ready(Coroutine co, CoroutinePhase phase) {
            object wait = co.Wait;
            if (wait is WaitForFixedUpdate) return phase == CoroutinePhase.Fixed;
            if (wait is WaitForEndOfFrame) return phase == CoroutinePhase.EndOfFrame;
            if (phase != CoroutinePhase.Update) return false;
            if (wait is Coroutine inner) return inner.Done || inner.Stopped;
            if (wait is AsyncOperation op) return op.isDone;
            if (wait is WWW www) return www.isDone;
            if (Time.frameCount <= co.WaitFrame) return false;
            return !(wait is WaitForSeconds) || Time.time >= co.WaitUntil;
        }

        private static void ResumeCoroutines(CoroutinePhase phase) {
            foreach (Coroutine co in _coroutines.ToArray()) {
                if (co.Stopped || co.Done) continue;
                if (co.Owner._destroyed) { co.Stopped = true; _coroutines.Remove(co); continue; }
                if (Ready(co, phase)) Advance(co);
            }
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null) {
                Object copy = original.ShallowCopy();
                copy._destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(sourceRoot, map);
            clone.name = sourceRoot.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) CopyFields(pair.Key, c, map, 0);
            clone.transform._localPosition = position ?? sourceRoot.transform.position;
            clone.transform._localRotation = rotation ?? sourceRoot.transform.rotation;
            RegisterTree(clone);
            if (clone.activeInHierarchy) PropagateActive(clone, true);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
            var go = new GameObject(source.name, false) { layer = source.layer, tag = source.tag, _activeSelf = source._activeSelf };
            map[source] = go;
            foreach (Component c in source._components) {
                Component copy;
                if (c is Transform t) {
                    Transform tc = t is RectTransform rt
                        ? new RectTransform { _anchorMin = rt._anchorMin, _anchorMax = rt._anchorMax, _sizeDelta = rt._sizeDelta, _pivot = rt._pivot }
                        : new Transform();
                    tc._localPosition = t._localPosition;
                    tc._localRotation = t._localRotation;
                    tc._localScale = t._localScale;
                    copy = tc;
                } else {
                    // Engine components copy their whole state; the game's scripts start anew and get their serialized fields.
                    copy = c.GetType().Assembly == typeof(Object).Assembly ? (Component)c.ShallowCopy() : (Component)Activator.CreateInstance(c.GetType(), true);
                    if (copy is Behaviour b) b._enabled = ((Behaviour)c)._enabled;
                    if (copy is MonoBehaviour mb) { mb._awoken = false; mb._onEnableSent = false; mb._started = false; }
                }
                copy._gameObject = go;
                copy._destroyed = false;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform._children) {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            return go;
        }

        private static void RegisterTree(GameObject go) {
            Objects.Add(go);
            foreach (Component c in go._components) if (c is MonoBehaviour mb) Behaviours.Add(mb);
            foreach (Transform child in go.transform._children) RegisterTree(child.gameObject);
        }

        /// <summary>Copies the fields as Unity's Instantiate does: an engine component all of its state, a script only its
        /// serialized fields (public or [SerializeField], not readonly, no delegates). References into the original hierarchy
        /// point at their copies; arrays, lists and [Serializable] classes are copied, and events start with no listener.</summary>
        private static void CopyFields(object source, object copy, Dictionary<Object, Object> map, int depth) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = copy.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(flags))
                    if (engine || IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(source), map, depth));
            }
        }

        private static bool IsSerialized(FieldInfo f) {
            return !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        /// <summary>As Unity's serializer leaves a new script: its serialized strings, arrays, lists and [Serializable]
        /// classes are empty, never null.</summary>
        private static void InitSerializedFields(object target, int depth) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags)) {
                    Type ft = f.FieldType;
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !ft.IsAbstract && !ft.IsGenericType && !typeof(Object).IsAssignableFrom(ft)
                             && ft.Assembly != typeof(object).Assembly && depth < 7) {
                        object value = NewSerialized(ft);
                        InitSerializedFields(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth) {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is UnityEngine.Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value is Array array) {
                var arrayCopy = (Array)array.Clone();
                for (int i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return arrayCopy;
            }
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType) return value;
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)value) list.Add(CopyValue(e, map, depth));
                return list;
            }
            // A script's public dictionary or hash set reaches the clone as a new collection
            // holding the original's entries, though Unity does not serialize these types, so in
            // Unity the clone keeps whatever its field initializer made.
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(HashSet<>)))
                return Activator.CreateInstance(type, value);
            // A field whose class is not marked [Serializable], or comes from the core library,
            // keeps pointing at the original's object in the clone; Unity does not serialize such
            // fields, so its clone holds what the script's field initializer made.
            if (!type.IsSerializable || type.Assembly == typeof(object).Assembly || depth >= 7) return value;
            object copy = NewSerialized(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }

        /// <summary>As Unity's serializer makes a [Serializable] object: through its parameterless constructor where it has
        /// one, else without calling a constructor.</summary>
        private static object NewSerialized(Type type) {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    /// <summary>The host's handle on the engine stand-in: data folder, frame stepping, resources, reset for tests.</summary>
    public static class EngineHost {
        /// <summary>Game seconds per frame.</summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>What Application.internetReachability answers.</summary>
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every URL passed to Application.OpenURL, oldest first.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void Initialize(string persistentDataPath) {
            System.IO.Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Load();
        }

        public static void Step(int frames = 1) {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds) {
            float end = Time.realtimeSinceStartup + maxSeconds;
            while (!condition()) {
                if (Time.realtimeSinceStartup >= end) return false;
                Engine.Frame();
            }
            return true;
        }

        public static void RunFor(float seconds) {
            Step((int)Math.Ceiling(seconds / FrameStep - 1e-4));
        }

        /// <summary>Destroys every object and resets time, level, input, resources and the in-memory PlayerPrefs.</summary>
        public static void Reset() {
            Engine.Reset();
            FrameStep = 1f / 30f;
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            PlayerPrefs.Clear();
            Application.loadedLevelName = "";
            Application.isLoadingLevel = false;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            OpenedUrls.Clear();
        }

        /// <summary>Makes Resources.Load(path) find the asset; a game object leaves the scene and becomes a prefab.</summary>
        public static void AddResource(string path, Object asset) { Resources.Add(path, asset); }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void Pause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }
        /// <summary>The player quits: sends OnApplicationQuit to every active behaviour.</summary>
        public static void Quit() { Engine.SendToAll("OnApplicationQuit"); }

        // Input the game reads on the next frames (GetKeyDown/Up report the change on the first frame after it).
        public static void SetKey(KeyCode key, bool held) { SetHeld(Input.Key(key), held); }
        /// <summary>A key by its input name, or a virtual button ("Fire1", "Jump"...).</summary>
        public static void SetKey(string nameOrButton, bool held) { SetHeld(nameOrButton.ToLowerInvariant(), held); }
        public static void SetMouseButton(int button, bool held) { SetHeld(Input.Mouse(button), held); }
        public static void SetAxis(string axisName, float value) { Input._axes[axisName] = value; }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        public static void SetTouches(params Touch[] touches) { Input._touches = touches ?? new Touch[0]; }
        /// <summary>Clicks the GUI button with this text on the next OnGUI pass.</summary>
        public static void PressButton(string text) { GUI._pressed.Add(text); }
        /// <summary>Types text into the GUI text field that follows the label with this text, on the next OnGUI pass.</summary>
        public static void TypeIntoField(string label, string text) { GUI._typed[label] = text; }
        private static void SetHeld(string name, bool held) { if (held) Input._held.Add(name); else Input._held.Remove(name); }
    }
}
