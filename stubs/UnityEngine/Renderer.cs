// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, Material, Shader and Texture: state only.
namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unity gives null for a shader name it cannot find, but this stub always returns a new
        /// Shader carrying that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture { }

    public class Material : Object
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Shader shader;
        public Texture mainTexture;
        public Material() { }
        public Material(Material source) { if (source != null) { name = source.name; color = source.color; shader = source.shader; mainTexture = source.mainTexture; } }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Only _Color is kept and other names are ignored, and GetColor returns it for any name,
        /// while Unity stores each named property.
        /// </summary>
        public void SetColor(string propertyName, Color c) { if (propertyName == "_Color") color = c; }
        public Color GetColor(string propertyName) { return color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material m_instance;
        Material[] m_materials;

        // Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_instance == null) { m_instance = new Material(sharedMaterial) { name = (sharedMaterial != null ? sharedMaterial.name : "Default") + " (Instance)" }; }
                return m_instance;
            }
            set { m_instance = value; sharedMaterial = value; m_materials = null; }
        }
        public Material[] materials
        {
            get { if (m_materials == null || m_materials.Length == 0 || m_materials[0] != material) m_materials = new[] { material }; return m_materials; }
            set { m_materials = value; if (value != null && value.Length > 0) m_instance = value[0]; }
        }
        public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }
        /// <summary>
        /// In Unity this means some camera renders it, but this stub only checks enabled and active
        /// in hierarchy.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        internal Vector3[] positions = new Vector3[2];
        public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { if (index >= positions.Length) System.Array.Resize(ref positions, index + 1); positions[index] = position; }
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }
}
