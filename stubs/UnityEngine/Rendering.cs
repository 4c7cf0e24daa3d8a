// Stand-in for the Unity engine (UnityEngine.dll): renderers, meshes, materials, shaders, textures and sprites.
// There is no renderer: these hold their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine {

    public class Renderer : Component {
        private Material[] _sharedMaterials = new Material[0];
        private bool[] _instanced = new bool[0];

        public bool enabled = true;
        public bool useLightProbes = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Material sharedMaterial {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { SetSharedMaterials(new[] { value }); }
        }

        private void SetSharedMaterials(Material[] value) {
            _sharedMaterials = (Material[])value.Clone();
            _instanced = new bool[value.Length];
        }

        // Like Unity, the first read gives this renderer its own copy of each shared material.
        public Material material {
            get { return _sharedMaterials.Length > 0 ? materials[0] : null; }
            set { materials = new[] { value }; }
        }

        public Material[] materials {
            get {
                var own = new Material[_sharedMaterials.Length];
                for (int i = 0; i < own.Length; i++) {
                    Material shared = _sharedMaterials[i];
                    own[i] = _instanced[i] || shared == null ? shared : new Material(shared) { name = shared.name + " (Instance)" };
                }
                materials = own;
                return (Material[])own.Clone();
            }
            set {
                SetSharedMaterials(value);
                for (int i = 0; i < _instanced.Length; i++) _instanced[i] = true;
            }
        }

        // World-space box of the mesh drawn, or an empty box at the object's position.
        public Bounds bounds {
            get {
                Mesh mesh = DrawnMesh;
                return mesh == null ? WorldBounds(transform, Vector3.zero, Vector3.zero) : WorldBounds(transform, mesh.bounds.center, mesh.bounds.size);
            }
        }

        // An object-space box placed, scaled (not rotated) into world space.
        internal static Bounds WorldBounds(Transform transform, Vector3 center, Vector3 size) {
            Vector3 scale = transform.lossyScale;
            // Unity's Renderer.bounds encloses the rotated mesh box, so for a rotated object this
            // box keeps the unrotated size and can be smaller than Unity's.
            return new Bounds(transform.TransformPoint(center),
                new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)));
        }

        internal virtual Mesh DrawnMesh {
            get {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class SkinnedMeshRenderer : Renderer {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;

        internal override Mesh DrawnMesh { get { return sharedMesh; } }
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh;

        // Like Unity, the first read gives this filter its own copy of the shared mesh.
        public Mesh mesh {
            get {
                if (sharedMesh != null && !_instanced) {
                    Mesh copy = Instantiate(sharedMesh);
                    copy.name = sharedMesh.name + " Instance";
                    sharedMesh = copy;
                    _instanced = true;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; _instanced = true; }
        }

        private bool _instanced;
    }

    public class Mesh : Object {
        private Vector3[] _vertices = new Vector3[0];

        public Bounds bounds;
        /// <summary>
        /// These arrays are plain fields that keep the caller's array, unlike Unity, whose mesh
        /// properties hand out and take copies. Changing an array after assigning it changes this
        /// mesh too.
        /// </summary>
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];

        public Vector3[] vertices {
            get { return (Vector3[])_vertices.Clone(); }
            set {
                _vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public void RecalculateBounds() {
            if (_vertices.Length == 0) {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (Vector3 v in _vertices) {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public struct BoneWeight {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public class Shader : Object {
        // No shader is compiled; Find names a shader so materials can hold it.
        public static Shader Find(string name) {
            // Any name gives a shader, and each call gives a new object, unlike Unity, which
            // returns null for a shader it cannot find.
            return new Shader { name = name };
        }

        public static void WarmupAllShaders() {
        }
    }

    public class Material : Object {
        // Shader properties by name; a new material has the colour and main texture every built-in shader has.
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader) {
            this.shader = shader;
            _properties["_Color"] = Color.white;
            _properties["_MainTex"] = null;
        }

        public Material(Material source) {
            name = source.name;
            shader = source.shader;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Color color {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName) {
            // Only names set on this material count, unlike Unity, which asks the shader. A
            // property the shader declares reads false here until code sets it, and one the shader
            // lacks reads true once set.
            return _properties.ContainsKey(propertyName);
        }

        public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }
        public void SetColor(string propertyName, Color value) { _properties[propertyName] = value; }
        public Color GetColor(string propertyName) { return Get(propertyName, new Color(0, 0, 0, 0)); }
        public void SetTexture(string propertyName, Texture value) { _properties[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { _properties[propertyName + "_ST.offset"] = offset; }

        private T Get<T>(string propertyName, T missing) {
            object value;
            return _properties.TryGetValue(propertyName, out value) && value is T ? (T)value : missing;
        }
    }

    public class Texture : Object {
        public int width;
        public int height;
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }

        // No pixels are copied: the textures are laid out in rows (a missing one takes no room), this texture
        // takes the size of the layout, and each texture's place is returned in 0..1 atlas coordinates.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize) {
            var places = new Rect[textures.Length];
            int x = 0, y = 0, rowHeight = 0, atlasWidth = 0;
            for (int i = 0; i < textures.Length; i++) {
                int w = textures[i] != null ? textures[i].width : 0, h = textures[i] != null ? textures[i].height : 0;
                // Only the row width follows maximumAtlasSize: a texture wider than it still
                // starts a row of its own, and the height is never limited. Unity instead shrinks
                // the textures to fit.
                if (x > 0 && x + w > maximumAtlasSize) {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                places[i] = new Rect(x, y, w, h);
                x += w + padding;
                rowHeight = Mathf.Max(rowHeight, h);
                atlasWidth = Mathf.Max(atlasWidth, x - padding);
            }
            width = Mathf.Max(atlasWidth, 1);
            height = Mathf.Max(y + rowHeight, 1);
            for (int i = 0; i < places.Length; i++) {
                places[i] = new Rect(places[i].x / width, places[i].y / height, places[i].width / width, places[i].height / height);
            }
            return places;
        }
    }

    public class Sprite : Object {
    }

    public class Font : Object {
    }

    public enum TextAnchor {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    // Legacy GUI layer components: they hold their values and draw nothing.
    [RequireComponent(typeof(Camera))]
    public class GUILayer : Behaviour {
    }

    public class FlareLayer : Behaviour {
    }

    public class GUIElement : Behaviour {
    }

    public class GUIText : GUIElement {
        public string text;
        public Material material = new Material((Shader)null);
    }

    public class GUITexture : GUIElement {
        public Rect pixelInset;
    }
}
