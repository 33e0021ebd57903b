// Stand-in for Unity's Mesh and MeshFilter: vertex/normal/uv arrays, sub-mesh triangle lists, real normals and bounds.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        // Arrays are replaced, never changed in place, so a shallow copy of a mesh stays independent.
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[][] m_SubMeshes = { new int[0] };
        Bounds m_Bounds;

        public Mesh() { }
        internal Mesh(Mesh source)
        {
            m_Vertices = source.m_Vertices; m_Normals = source.m_Normals; m_Uv = source.m_Uv;
            m_SubMeshes = source.m_SubMeshes; m_Bounds = source.m_Bounds;
            name = source.name + " Instance";
        }

        public int vertexCount => m_Vertices.Length;
        /// <summary>
        /// Read-only in this stub, unlike Unity, where bounds can also be assigned; here it changes
        /// only through RecalculateBounds or by setting vertices or triangles.
        /// </summary>
        public Bounds bounds => m_Bounds;

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = PerVertex(value, m_Normals, "normals"); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = PerVertex(value, m_Uv, "uv"); }

        // Per-vertex data must match the vertex count (or be empty); a mismatch is refused with an error, as the engine does.
        T[] PerVertex<T>(T[] value, T[] current, string what)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length == m_Vertices.Length) return (T[])value.Clone();
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return current;
        }

        /// <summary>
        /// There is no getter here, unlike Unity, whose triangles property also reads back the
        /// indices of all sub-meshes together.
        /// </summary>
        public int[] triangles
        {
            set { CheckIndices(value); m_SubMeshes = new[] { (int[])value.Clone() }; RecalculateBounds(); }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Length;
            set
            {
                if (value < 0) throw new ArgumentException("subMeshCount can't be negative");
                var next = new int[value][];
                for (int i = 0; i < value; i++) next[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
                m_SubMeshes = next;
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Length) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
            return (int[])m_SubMeshes[submesh].Clone();
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Length) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            CheckIndices(triangles);
            var next = (int[][])m_SubMeshes.Clone();
            next[submesh] = (int[])triangles.Clone();
            m_SubMeshes = next;
            RecalculateBounds();
        }

        void CheckIndices(int[] tris)
        {
            if (tris == null) throw new ArgumentNullException("triangles");
            if (tris.Length % 3 != 0) throw new ArgumentException("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
            foreach (int i in tris)
                if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices.");
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Each vertex gets the normalised sum of the area-weighted normals of the faces that use it.
        public void RecalculateNormals()
        {
            var sum = new Vector3[m_Vertices.Length];
            foreach (int[] s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 a = m_Vertices[s[i]], b = m_Vertices[s[i + 1]], c = m_Vertices[s[i + 2]];
                    Vector3 n = Vector3.Cross(b - a, c - a);
                    sum[s[i]] += n; sum[s[i + 1]] += n; sum[s[i + 2]] += n;
                }
            for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
            m_Normals = sum;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] Mesh m_Instance;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        // The first read makes this filter its own copy (an empty mesh when none is set), so the shared asset is left unchanged.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = m_Instance = new Mesh();
                else if (!ReferenceEquals(m_Mesh, m_Instance)) m_Mesh = m_Instance = new Mesh(m_Mesh);
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instance = value; }
        }
    }
}
