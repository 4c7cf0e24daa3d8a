// Stand-in for the Unity engine (UnityEngine.dll): yield instructions and the Coroutine / AsyncOperation handles.
using System.Collections;

namespace UnityEngine {
    /// <summary>
    /// Yield instructions here carry only data. Coroutine holds a running routine's owner, name and
    /// wait state.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal bool Done, Stopped;
        internal object Wait;
        internal int WaitFrame;
        internal float WaitUntil;
        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
