// Stand-in for the Unity engine (UnityEngine.dll): Time — a clock advanced by a fixed step per frame (EngineHost.FrameStep).
namespace UnityEngine {
    public sealed class Time {
        private static float _time, _deltaTime, _fixedTime;
        private static bool _inFixedStep;

        public static float time { get { return _inFixedStep ? _fixedTime : _time; } }
        public static float deltaTime { get { return _inFixedStep ? fixedDeltaTime : _deltaTime; } }
        public static float fixedTime { get { return _fixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void BeginFrame(float step) {
            frameCount++;
            // realtimeSinceStartup advances by the frame step rather than by wall-clock time as in
            // Unity, and, like Unity, it ignores timeScale.
            realtimeSinceStartup += step;
            _deltaTime = step * timeScale;
            _time += _deltaTime;
        }
        internal static void BeginFixedStep() { _fixedTime += fixedDeltaTime; _inFixedStep = true; }
        internal static void EndFixedStep() { _inFixedStep = false; }

        internal static void Reset() {
            _time = _deltaTime = _fixedTime = 0f;
            _inFixedStep = false;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
