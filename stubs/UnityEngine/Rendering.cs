// Stand-in for Unity's rendering objects (Renderer, MeshRenderer, SpriteRenderer, LineRenderer, Material, Shader, Mesh, MeshFilter, Sprite, Texture, Texture2D, RenderTexture, TextMesh, Font): they keep their state and draw nothing.
using System;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get; set; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The pixels would go to the graphics card; here only their count is checked.</summary>
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height)
            {
                Debug.LogError("Texture2D.SetPixels: the array has " + (colors == null ? 0 : colors.Length) + " pixels, the texture " + width * height);
            }
        }

        /// <summary>
        /// Empty: Unity would upload the pixels set before to the graphics card, but here nothing
        /// is uploaded or kept.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
    }

    public sealed class Sprite : Object
    {
        private Texture2D _texture;
        private readonly ushort[] _triangles = { 0, 2, 1, 2, 3, 1 };
        private readonly Vector2[] _uv = { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };

        internal Sprite()
        {
        }

        /// <summary>A sprite covering the whole texture (what Resources.Load gives for an image).</summary>
        internal Sprite(Texture2D texture)
        {
            _texture = texture;
        }

        public Texture2D texture
        {
            get { return _texture ?? (_texture = new Texture2D(100, 100)); }
        }

        /// <summary>A quad around the pivot (centre), the texture's size at 100 pixels per unit; 1×1 without a texture.</summary>
        public Vector2[] vertices
        {
            get
            {
                float hx = _texture != null ? _texture.width / 200f : 0.5f, hy = _texture != null ? _texture.height / 200f : 0.5f;
                return new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(-hx, hy), new Vector2(hx, hy) };
            }
        }

        public ushort[] triangles
        {
            get { return (ushort[])_triangles.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
        }
    }

    public sealed class Font : Object
    {
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];
        private Color32[] _colors32 = new Color32[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        /// <summary>
        /// Any indices are accepted here, while Unity refuses triangles that index past the
        /// vertices and logs an error.
        /// </summary>
        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set { _triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Color32[] colors32
        {
            get { return (Color32[])_colors32.Clone(); }
            set { _colors32 = value == null ? new Color32[0] : (Color32[])value.Clone(); }
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _uv = new Vector2[0];
            _triangles = new int[0];
            _colors32 = new Color32[0];
        }

        /// <summary>Normals light the mesh where a renderer draws it; nothing draws here.</summary>
        public void RecalculateNormals()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return _material; }
            set { _material = value; }
        }

        /// <summary>As in Unity, reading the material gives this renderer its own copy of the shared one.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    // Unlike Unity, which names the copy "<name> (Instance)", the copy keeps the
                    // shared material's name and carries over only the shader and the main
                    // texture.
                    _material = _material == null ? new Material() : new Material(_material.shader) { mainTexture = _material.mainTexture, name = _material.name };
                    _ownMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownMaterial = true;
            }
        }

        private bool _ownMaterial;
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];

        public void SetVertexCount(int count)
        {
            Array.Resize(ref _positions, Math.Max(0, count));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            _positions[index] = position;
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;
    }
}
