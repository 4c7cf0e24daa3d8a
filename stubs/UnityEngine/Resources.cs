// Stand-in for the Unity engine (UnityEngine.dll): Resources — finds only what the host registered with EngineHost.AddResource
// (the repository holds no assets), otherwise null / an empty array as Unity answers for a missing path.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class Resources {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        internal static void Add(string path, Object asset) {
            _assets[path] = asset;
            if (asset is GameObject go) MakeAsset(go);
        }
        /// <summary>A registered prefab leaves the scene: it gets no messages and no Find sees it.</summary>
        private static void MakeAsset(GameObject go) {
            go._isAsset = true;
            Engine.Objects.Remove(go);
            foreach (Component c in go._components) if (c is MonoBehaviour mb) Engine.Behaviours.Remove(mb);
            foreach (Transform child in go.transform._children) MakeAsset(child.gameObject);
        }
        internal static void Clear() { _assets.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance) {
            if (_assets.TryGetValue(path, out Object asset) && asset != null) {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance) {
            string folder = path.TrimEnd('/');
            var found = new List<Object>();
            foreach (var pair in _assets) {
                bool inFolder = folder.Length == 0 || pair.Key == folder || pair.Key.StartsWith(folder + "/");
                if (inFolder && pair.Value != null && systemTypeInstance.IsInstanceOfType(pair.Value)) found.Add(pair.Value);
            }
            Array typed = Array.CreateInstance(systemTypeInstance, found.Count);
            for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
            return (Object[])typed;
        }
        public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }

        /// <summary>
        /// Nothing is unloaded here, and the operation comes back already finished, where Unity
        /// completes it over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }
}
