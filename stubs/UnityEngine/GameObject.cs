// Stand-in for the Unity engine (UnityEngine.dll): GameObject — components, activation, tags and layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        internal bool _isAsset;
        private string _tag = "Untagged";

        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) {
            this.name = name;
            _components.Add(new Transform { _gameObject = this });
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register) {
            this.name = name;
            if (register) Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)_components[0]; } }
        /// <summary>
        /// Any int is kept as the layer here, while Unity allows only 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag and compared as it is, while Unity throws when a tag that
        /// is not defined in the project is set.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }
        public bool CompareTag(string tag) { return _tag == tag; }

        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy {
            get {
                if (_destroyed || _isAsset) return false;
                for (Transform t = transform; t != null; t = t.parent) if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }
        public void SetActive(bool value) {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.PropagateActive(this, !was);
        }

        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }
        public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

        public Component GetComponent(Type type) {
            foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) {
            return _components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }
        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

        public Component GetComponentInChildren(Type type, bool includeInactive) {
            foreach (Component c in Collect(type, includeInactive, true)) return c;
            return null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
            return Collect(type, includeInactive, false).ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }


        private List<Component> Collect(Type type, bool includeInactive, bool firstOnly) {
            var found = new List<Component>();
            CollectInto(this, type, includeInactive, firstOnly, found);
            return found;
        }
        private static void CollectInto(GameObject go, Type type, bool includeInactive, bool firstOnly, List<Component> found) {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go._components) {
                if (!type.IsInstanceOfType(c)) continue;
                found.Add(c);
                if (firstOnly) return;
            }
            foreach (Transform child in go.transform._children.ToArray()) {
                if (firstOnly && found.Count > 0) return;
                CollectInto(child.gameObject, type, includeInactive, firstOnly, found);
            }
        }
        internal static T[] Cast<T>(Component[] components) {
            var result = new T[components.Length];
            for (int i = 0; i < components.Length; i++) result[i] = (T)(object)components[i];
            return result;
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in _components.ToArray())
                    if (c is MonoBehaviour mb && Engine.SendWithOptionalArg(mb, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Engine.Objects)
                    if (go.transform.parent == null && go.name == rootName && go.activeInHierarchy) {
                        if (slash < 0) return go;
                        Transform t = go.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in Engine.Objects) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        /// <summary>
        /// A tag that is not defined simply finds nothing in these tag searches, unlike Unity,
        /// which throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) {
            foreach (GameObject go in Engine.Objects) if (go._tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return Engine.Objects.FindAll(go => go._tag == tag && go.activeInHierarchy).ToArray();
        }

        /// <summary>A game object named after the primitive with its mesh (bounds only), a renderer with the default material and its collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type) {
            var go = new GameObject(type.ToString());
            Vector3 size = type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? new Vector3(1f, 2f, 1f)
                : type == PrimitiveType.Plane ? new Vector3(10f, 0f, 10f)
                : type == PrimitiveType.Quad ? new Vector3(1f, 1f, 0f) : Vector3.one;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString(), bounds = new Bounds(Vector3.zero, size) };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            // Plane and Quad get no collider here, unlike Unity, which gives them a MeshCollider.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder) go.AddComponent<CapsuleCollider>();
            return go;
        }
    }
}
