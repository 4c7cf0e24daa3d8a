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
        /// <summary>
        /// Width, height and dpi start at fixed values that any code may set, while in Unity these
        /// three are read-only and report the real screen.
        /// </summary>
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
    }

    public sealed class QualitySettings {
        /// <summary>
        /// Six levels (0 to 5) and a start at level 2 are fixed here, while Unity takes the number
        /// of levels and the starting one from the project's quality settings.
        /// </summary>
        private static int _level = 2;
        public static int GetQualityLevel() { return _level; }
        public static void SetQualityLevel(int index) { _level = Mathf.Clamp(index, 0, 5); }
    }

    /// <summary>Nothing is ever cached (there is no download).</summary>
    public sealed class Caching {
        public static long spaceFree { get { return 4L * 1024 * 1024 * 1024; } }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool CleanCache() { return true; }
    }

    public class ScriptableObject : Object {
    }

    public class TextAsset : Object {
        private readonly string _text;
        public TextAsset(string text) { _text = text; }
        public string text { get { return _text; } }
        public override string ToString() { return _text; }
    }

    public class UnityException : Exception {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>No network in the stand-in: every request is done at once with an error and no content.</summary>
    public class WWW : IDisposable {
        public WWW(string url) { }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return "Cannot connect to destination host (no network in the engine stand-in)"; } }
        public AssetBundle assetBundle { get { return null; } }
        public Texture2D texture { get { return null; } }
        public void Dispose() { }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
    }

    public class AssetBundle : Object {
        public bool Contains(string name) { return false; }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(); }
    }

    public class AssetBundleRequest : AsyncOperation {
        public AssetBundleRequest() { isDone = true; progress = 1f; }
        public Object asset { get { return null; } }
    }

    public class AndroidJavaObject {
        public AndroidJavaObject(string className, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
