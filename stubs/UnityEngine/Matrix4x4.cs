// Stand-in for the Unity engine (UnityEngine.dll): Matrix4x4 — src only carries it (mesh bind poses), so it holds nothing.
namespace UnityEngine {
    public struct Matrix4x4 {
    }
}
