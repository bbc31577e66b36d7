// Stand-in for UnityEngine rendering types (renderers, materials, shaders, textures, sprites, meshes, fonts), headless: plain state, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public static class RenderSettings
    {
        // Unity's default for a scene that sets no fog distance.
        public static float fogEndDistance = 300f;
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        // Unity 4: a material from shader source; the shader is named by the source's first quoted string.
        public Material(string contents)
        {
            int a = contents.IndexOf('"'), b = a < 0 ? -1 : contents.IndexOf('"', a + 1);
            shader = new Shader { name = b > a ? contents.Substring(a + 1, b - a - 1) : contents };
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string propertyName, Color color)
        {
            m_Colors[propertyName] = color;
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_Textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_Textures.TryGetValue(propertyName, out t) ? t : null;
        }

        // Shader parameters nothing reads headless.
        public void SetFloat(string propertyName, float value) { }
        public void SetTextureOffset(string propertyName, Vector2 offset) { }
        public void SetTextureScale(string propertyName, Vector2 scale) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        // Pixels go to the graphics card: nothing keeps them headless.
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class Cubemap : Texture
    {
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }

    public class Font : Object
    {
        private Material m_Material;
        public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Color[] m_Colors = new Color[0];

        // As in Unity, the arrays are copies: change them and assign them back.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])(value ?? new Color[0]).Clone(); } }

        internal Mesh Copy()
        {
            return new Mesh { name = name + " Instance", m_Vertices = m_Vertices, m_Colors = m_Colors };
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private int m_InstancedFor;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_InstancedFor = 0; } }

        // The first read gives this filter its own copy of the shared mesh, as in Unity (a copy made by Instantiate shares it until then).
        public Mesh mesh
        {
            get
            {
                if (m_InstancedFor != GetInstanceID() || m_Mesh == null)
                {
                    m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                    m_InstancedFor = GetInstanceID();
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_InstancedFor = GetInstanceID(); }
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;
        private int m_InstancedFor;

        public bool enabled { get; set; } = true;

        // A renderer of the blank scene holds a blank material.
        public Material sharedMaterial { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; m_InstancedFor = 0; } }

        // The first read gives this renderer its own copy of the shared material, as in Unity (a copy made by Instantiate shares it until then).
        public Material material
        {
            get
            {
                if (m_InstancedFor != GetInstanceID())
                {
                    m_Material = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    m_InstancedFor = GetInstanceID();
                }
                return m_Material;
            }
            set { m_Material = value; m_InstancedFor = GetInstanceID(); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public int fontSize { get; set; }
        public float lineSpacing { get; set; } = 1f;
    }
}
