// Stand-in for the Unity engine (UnityEngine.dll): Application — level loading (scenes hold nothing), data folder,
// reachability the host sets, OpenURL recorded, Quit.
namespace UnityEngine {
    public enum RuntimePlatform {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public sealed class Application {
        public static string loadedLevelName { get; internal set; } = "";
        public static bool isLoadingLevel { get; internal set; }
        public static string persistentDataPath { get; internal set; } = "";
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void LoadLevel(string name) { LoadLevelAsync(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Queue(name); }

        /// <summary>The level is loaded at the end of the current frame.</summary>
        private static AsyncOperation Queue(string name) {
            var op = new AsyncOperation();
            Engine.PendingLevel = name;
            Engine.PendingLevelOperation = op;
            isLoadingLevel = true;
            return op;
        }

        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }
    }
}
