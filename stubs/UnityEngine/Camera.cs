// Stand-in for the Unity engine (UnityEngine.dll): Camera with its projection maths, and AudioListener.
// Nothing is rendered; the camera holds its settings and converts between screen, viewport and world points.
namespace UnityEngine {

    /// <summary>
    /// Clear-flag values that a camera stores but never acts on. The Camera below turns its
    /// normalized rect into pixels using the Screen size. Each point conversion then runs through
    /// that pixel rect, the vertical field of view and the camera's transform.
    /// </summary>
    public enum CameraClearFlags {
        Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public float depth;
        // Normalized viewport rectangle on the screen.
        public Rect rect = new Rect(0, 0, 1, 1);

        // The first enabled camera tagged "MainCamera".
        public static Camera main {
            get {
                foreach (Camera camera in allCameras) {
                    if (camera.gameObject.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        public static Camera[] allCameras {
            get {
                var cameras = new System.Collections.Generic.List<Camera>();
                foreach (Camera camera in FindObjectsOfType<Camera>()) {
                    if (camera.isActiveAndEnabled) cameras.Add(camera);
                }
                return cameras.ToArray();
            }
        }

        public Rect pixelRect {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public float aspect {
            get { Rect pixels = pixelRect; return pixels.height > 0 ? pixels.width / pixels.height : 1f; }
        }

        public void CopyFrom(Camera other) {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            clearFlags = other.clearFlags;
            cullingMask = other.cullingMask;
            depth = other.depth;
            rect = other.rect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        // Viewport point (0..1 across the camera's rect, z = distance in front of the camera) to world.
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            // Only perspective projection exists here, whereas Unity cameras can also be
            // orthographic.
            float halfHeight = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            var local = new Vector3((position.x * 2f - 1f) * halfHeight * aspect, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) {
            Rect pixels = pixelRect;
            return new Vector3((position.x - pixels.x) / pixels.width, (position.y - pixels.y) / pixels.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            float halfHeight = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            Rect pixels = pixelRect;
            float x = (local.x / (halfHeight * aspect) + 1f) * 0.5f;
            float y = (local.y / halfHeight + 1f) * 0.5f;
            return new Vector3(pixels.x + x * pixels.width, pixels.y + y * pixels.height, local.z);
        }

        // A ray from the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }

    public class AudioListener : Behaviour {
    }
}
