// Stand-in for Unity's renderers, meshes, property blocks, sorting layers and Gizmos: plain holders of what the scripts set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        [SerializeField] MaterialPropertyBlock m_Block;
        [System.NonSerialized] bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; m_Instanced = false; } }
        /// <summary>This renderer's own copy of its material, made on first use (a blank one when it has none).</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" } : new Material();
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_Instanced = true; }
        }
        /// <summary>
        /// Only one material is held: the getter gives one and the setter keeps just the first,
        /// where Unity keeps the whole array.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }
        public int sortingLayerID { get { return SortingLayer.NameToID(m_SortingLayerName); } set { m_SortingLayerName = SortingLayer.IDToName(value); } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties == null ? null : properties.Copy(); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(m_Block); }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class ParticleSystemRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        /// <summary>
        /// This hands out the shared mesh itself; Unity gives the filter its own copy of the shared
        /// mesh on first access.
        /// </summary>
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Vector3[] m_Normals = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        /// <summary>
        /// Setting triangles leaves bounds as they were here; Unity recalculates the bounds on that
        /// assignment.
        /// </summary>
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])(value ?? new int[0]).Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } }
        public Bounds bounds { get; set; }

        public void Clear() { m_Vertices = new Vector3[0]; m_Triangles = new int[0]; m_Normals = new Vector3[0]; bounds = new Bounds(); }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            m_Normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                m_Normals[a] += n; m_Normals[b] += n; m_Normals[c] += n;
            }
            for (int i = 0; i < m_Normals.Length; i++) m_Normals[i] = m_Normals[i].normalized;
        }
    }

    /// <summary>Per-renderer shader values (by property id) laid over the material.</summary>
    public class MaterialPropertyBlock
    {
        Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public float GetFloat(int nameID) { return m_Values.TryGetValue(nameID, out object v) && v is float f ? f : 0f; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return m_Values.TryGetValue(nameID, out object v) && v is Color c ? c : default(Color); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public void Clear() { m_Values.Clear(); }

        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.CopyFrom(this); return b; }
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Values.Clear();
            if (other != null) foreach (var pair in other.m_Values) m_Values[pair.Key] = pair.Value;
        }
    }

    /// <summary>Sorting layers by name; a name gets its id the first time it is asked for ("Default" is 0).</summary>
    public struct SortingLayer
    {
        static readonly List<string> s_Names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            lock (s_Names)
            {
                int i = s_Names.IndexOf(name ?? "Default");
                if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
                return i;
            }
        }
        public static string IDToName(int id)
        {
            lock (s_Names) return id >= 0 && id < s_Names.Count ? s_Names[id] : "Default";
        }
    }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Rendering
{
    // The scripts import this namespace without using a member of it.
    internal static class NamespaceMarker { }
}
