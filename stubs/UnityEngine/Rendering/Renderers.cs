// Stand-in for Unity's Renderer family (Mesh, SkinnedMesh, Sprite, Line, Trail renderers): material slots with per-renderer instances, settings and world bounds; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public enum LineTextureMode { Stretch, Tile }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        Material[] m_Materials = new Material[0];
        // Instances this renderer made (not copied with the object, as the engine makes new ones for a copy).
        readonly HashSet<Material> owned = new HashSet<Material>();

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                var next = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                next[0] = value;
                m_Materials = next;
            }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }

        // Reading makes (once) a copy owned by this renderer, so shared materials are never changed through it.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int slot)
        {
            Material m = m_Materials[slot];
            if (m == null || owned.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            owned.Add(copy);
            var next = (Material[])m_Materials.Clone();
            next[slot] = copy;
            m_Materials = next;
            return copy;
        }

        // World-space box: the MeshFilter's mesh bounds carried through the transform, else a point at the object.
        public virtual Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : null;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                var points = new Vector3[8];
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    points[i] = transform.TransformPoint(c);
                }
                return Enclose(points);
            }
        }

        internal static Bounds Enclose(IList<Vector3> points)
        {
            Vector3 min = points[0], max = points[0];
            foreach (Vector3 p in points) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // Visible when enabled, active, and inside the view of some enabled camera whose culling mask has this layer.
        public bool isVisible => enabled && gameObject.activeInHierarchy && Camera.AnySees(bounds, gameObject.layer);
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => m_Positions.Length;
            set
            {
                var next = new Vector3[Math.Max(0, value)];
                Array.Copy(m_Positions, next, Math.Min(next.Length, m_Positions.Length));
                m_Positions = next;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            var next = (Vector3[])m_Positions.Clone();
            next[index] = position;
            m_Positions = next;
        }
        public Vector3 GetPosition(int index) => index >= 0 && index < m_Positions.Length ? m_Positions[index] : Vector3.zero;

        // Fills as many points as both the array and positionCount hold; positionCount itself is left as it is.
        public void SetPositions(Vector3[] positions)
        {
            var next = (Vector3[])m_Positions.Clone();
            Array.Copy(positions, next, Math.Min(positions.Length, next.Length));
            m_Positions = next;
        }

        // The points are in world space (the engine's default).
        public override Bounds bounds => m_Positions.Length == 0 ? new Bounds(transform.position, Vector3.zero) : Enclose(m_Positions);
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public LineTextureMode textureMode { get; set; }
    }
}
