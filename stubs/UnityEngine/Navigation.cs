// Stand-in for the Unity engine (UnityEngine.dll): NavMeshAgent and NavMeshHit (namespace UnityEngine, as in Unity 5.1).
// There is no navigation mesh: the agent holds its destination and settings and does not move by itself;
// Warp places it, and nothing blocks a path.
namespace UnityEngine {

    public struct NavMeshHit {
    }

    public class NavMeshAgent : Behaviour {
        private Vector3 _destination;

        public float speed = 3.5f;
        public Vector3 velocity;
        private bool _hasPath;

        public Vector3 destination {
            get { return _hasPath ? _destination : transform.position; }
            set { SetDestination(value); }
        }

        public float remainingDistance {
            get { return _hasPath ? Vector3.Distance(transform.position, _destination) : 0f; }
        }

        // A path is found at once, so none is ever pending.
        public bool pathPending {
            get { return false; }
        }

        public bool SetDestination(Vector3 target) {
            _destination = target;
            _hasPath = true;
            return true;
        }

        // Nothing moves the agent, so stopping only clears its velocity and resuming has nothing to restart.
        public void Stop() {
            velocity = Vector3.zero;
        }

        public void Resume() {
        }

        public void ResetPath() {
            _hasPath = false;
        }

        public bool Warp(Vector3 newPosition) {
            transform.position = newPosition;
            _hasPath = false;
            return true;
        }

        // True when the straight path to targetPosition is blocked; here nothing blocks it.
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) {
            hit = new NavMeshHit();
            return false;
        }
    }
}
