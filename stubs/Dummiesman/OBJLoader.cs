// Replacement for Dummiesman's OBJ importer: parses Wavefront OBJ (and its MTL colours) into GameObjects with meshes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Dummiesman
{
    /// <summary>
    /// Only the path overload of Load exists here; Dummiesman's loader can also read from a stream
    /// or take an explicit MTL path.
    /// </summary>
    public class OBJLoader
    {
        class Part
        {
            public string name;
            public readonly List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            public readonly List<Vector2> uvs = new List<Vector2>();
            public readonly Dictionary<string, int> lookup = new Dictionary<string, int>();
            public readonly List<string> mats = new List<string>();
            public readonly List<List<int>> tris = new List<List<int>>();
            public bool hasNormals = true;
        }

        static float F(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        // A GameObject named after the file with one child per object/group; X is negated for Unity's left-handed space.
        public GameObject Load(string path)
        {
            var pos = new List<Vector3>(); var nrm = new List<Vector3>(); var tex = new List<Vector2>();
            var parts = new List<Part>();
            var colors = new Dictionary<string, Color>();
            Part cur = null; string mat = "default";
            foreach (string raw in File.ReadAllLines(path))
            {
                string[] p = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0 || p[0].StartsWith("#")) continue;
                switch (p[0])
                {
                    case "v": pos.Add(new Vector3(-F(p[1]), F(p[2]), F(p[3]))); break;
                    case "vn": nrm.Add(new Vector3(-F(p[1]), F(p[2]), F(p[3]))); break;
                    case "vt": tex.Add(new Vector2(F(p[1]), p.Length > 2 ? F(p[2]) : 0)); break;
                    case "o": case "g": parts.Add(cur = new Part { name = p.Length > 1 ? string.Join(" ", p, 1, p.Length - 1) : "default" }); break;
                    case "usemtl": mat = p.Length > 1 ? p[1] : "default"; break;
                    case "mtllib": ReadMtl(Path.Combine(Path.GetDirectoryName(path) ?? "", string.Join(" ", p, 1, p.Length - 1)), colors); break;
                    case "f":
                        if (cur == null) parts.Add(cur = new Part { name = "default" });
                        int sub = cur.mats.IndexOf(mat);
                        if (sub < 0) { sub = cur.mats.Count; cur.mats.Add(mat); cur.tris.Add(new List<int>()); }
                        var idx = new int[p.Length - 1];
                        for (int i = 1; i < p.Length; i++) idx[i - 1] = Vertex(cur, p[i], pos, tex, nrm);
                        for (int i = 1; i + 1 < idx.Length; i++) cur.tris[sub].AddRange(new[] { idx[0], idx[i + 1], idx[i] });
                        break;
                }
            }
            var root = new GameObject(Path.GetFileNameWithoutExtension(path));
            foreach (Part part in parts)
            {
                if (part.verts.Count == 0) continue;
                var child = new GameObject(part.name);
                child.transform.SetParent(root.transform, false);
                var mesh = new Mesh { name = part.name };
                mesh.vertices = part.verts.ToArray();
                if (tex.Count > 0) mesh.uv = part.uvs.ToArray();
                mesh.subMeshCount = part.tris.Count;
                for (int s = 0; s < part.tris.Count; s++) mesh.SetTriangles(part.tris[s].ToArray(), s);
                if (part.hasNormals) mesh.normals = part.norms.ToArray(); else mesh.RecalculateNormals();
                mesh.RecalculateBounds();
                child.AddComponent<MeshFilter>().sharedMesh = mesh;
                var mats = new Material[part.mats.Count];
                for (int s = 0; s < mats.Length; s++)
                {
                    mats[s] = new Material(Shader.Find("Standard")) { name = part.mats[s] };
                    if (colors.TryGetValue(part.mats[s], out Color c)) mats[s].color = c;
                }
                child.AddComponent<MeshRenderer>().sharedMaterials = mats;
            }
            return root;
        }

        // One Unity vertex per distinct v/vt/vn triple; indices are 1-based, negative ones count back from the end.
        static int Vertex(Part part, string key, List<Vector3> pos, List<Vector2> tex, List<Vector3> nrm)
        {
            if (part.lookup.TryGetValue(key, out int found)) return found;
            string[] k = key.Split('/');
            int v = Index(k, 0, pos.Count), t = Index(k, 1, tex.Count), n = Index(k, 2, nrm.Count);
            part.verts.Add(pos[v]);
            part.uvs.Add(t >= 0 ? tex[t] : Vector2.zero);
            if (n >= 0) part.norms.Add(nrm[n]); else part.hasNormals = false;
            part.lookup[key] = part.verts.Count - 1;
            return part.verts.Count - 1;
        }

        static int Index(string[] k, int i, int count)
        {
            if (i >= k.Length || k[i].Length == 0) return -1;
            int n = int.Parse(k[i], CultureInfo.InvariantCulture);
            return n < 0 ? count + n : n - 1;
        }

        /// <summary>
        /// Only each material's diffuse colour (Kd) is read. Dummiesman's MTL loader also takes
        /// textures, transparency and other properties, which this stub drops, so materials here
        /// carry at most a colour.
        /// </summary>
        static void ReadMtl(string file, Dictionary<string, Color> colors)
        {
            if (!File.Exists(file)) return;
            string name = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string[] p = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length > 1 && p[0] == "newmtl") name = p[1];
                else if (p.Length > 3 && p[0] == "Kd" && name != null) colors[name] = new Color(F(p[1]), F(p[2]), F(p[3]));
            }
        }
    }
}
