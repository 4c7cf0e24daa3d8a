// Stand-in for the Unity engine (UnityEngine.dll): Screen, SystemInfo, Cursor, QualitySettings, Caching, ScriptableObject,
// TextAsset, UnityException, WWW (no network: done at once with an error), AssetBundle, AndroidJavaClass/Object (calls answer default).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
    public sealed class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SystemInfo {
        /// <summary>Stable for a machine and data folder.</summary>
        public static string deviceUniqueIdentifier {
            get {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Application.persistentDataPath));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public class Cursor {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public sealed class QualitySettings {
        private static int _level = 2;
        public static int GetQualityLevel() { return _level; }
        public static void SetQualityLevel(int index) { _level = Mathf.Clamp(index, 0, 5); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
    }

    /// <summary>Nothing is ever cached (there is no download).</summary>
    public sealed class Caching {
        public static long spaceFree { get { return 4L * 1024 * 1024 * 1024; } }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool CleanCache() { return true; }
    }

    public class ScriptableObject : Object {
        public static ScriptableObject CreateInstance(Type type) {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class TextAsset : Object {
        private readonly string _text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text; }
        public string text { get { return _text; } }
        public override string ToString() { return _text; }
    }

    public class UnityException : Exception {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>No network in the stand-in: every request is done at once with an error and no content.</summary>
    public class WWW : IDisposable {
        public WWW(string url) { this.url = url; }
        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return "Cannot connect to destination host (no network in the engine stand-in)"; } }
        public string text { get { return null; } }
        public byte[] bytes { get { return null; } }
        public AssetBundle assetBundle { get { return null; } }
        public Texture2D texture { get { return null; } }
        public void Dispose() { }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
    }

    public class AssetBundle : Object {
        public bool Contains(string name) { return false; }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest(); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return new AssetBundleRequest(); }
    }

    public class AssetBundleRequest : AsyncOperation {
        public AssetBundleRequest() { isDone = true; progress = 1f; }
        public Object asset { get { return null; } }
    }

    public class AndroidJavaObject : IDisposable {
        public AndroidJavaObject(string className, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
