// Stand-in for Unity: renderers, meshes, materials, shaders, textures, particles and primitives.
// Nothing is drawn; each keeps what it is given.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; } set { SetFirst(value); } }
        /// <summary>
        /// Unlike Unity, which on first read gives this renderer its own copy of the material (and
        /// does so for each entry read through materials), this stub hands back the shared material
        /// itself, so changing it changes every renderer that shares it.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { SetFirst(value); } }
        public Material[] sharedMaterials { get { return Copy(m_Materials); } set { m_Materials = Copy(value); } }
        // Unity hands back a new array each time; changes count only when assigned back.
        public Material[] materials { get { return Copy(m_Materials); } set { m_Materials = Copy(value); } }

        void SetFirst(Material value)
        {
            if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
            m_Materials[0] = value;
        }

        static Material[] Copy(Material[] a) { return a == null ? new Material[0] : (Material[])a.Clone(); }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        // As in Unity, reading mesh on an empty filter creates a new mesh for it.
        public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
    }

    public sealed class Mesh : Object
    {
        public Mesh() { }

        // The stand-in keeps no geometry, so there is nothing to merge.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) { }
    }

    public struct CombineInstance
    {
        Mesh m_Mesh;
        Matrix4x4 m_Transform;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public Matrix4x4 transform { get { return m_Transform; } set { m_Transform = value; } }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;

        Material() { }
        public Material(Shader shader) { m_Shader = shader; }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
    }

    public sealed class Shader : Object
    {
        Shader() { }
    }

    public class Texture : Object
    {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        protected Texture() { }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D white;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public static Texture2D whiteTexture { get { return white ?? (white = new Texture2D(4, 4) { name = "UnityWhite" }); } }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed partial class GameObject
    {
        /// <summary>An object named after the type with a MeshFilter, a MeshRenderer and Unity's collider for it.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                default: go.AddComponent<MeshCollider>(); break;
            }
            return go;
        }
    }
}
