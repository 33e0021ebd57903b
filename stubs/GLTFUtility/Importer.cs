// Replacement for Siccity's GLTFUtility importer: reads glTF/GLB through SharpGLTF into GameObjects, meshes, materials and clips.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using G = SharpGLTF.Schema2;

namespace Siccity.GLTFUtility
{
    public class ImportSettings { }

    public static class Importer
    {
        static G.ReadSettings Settings => new G.ReadSettings { Validation = SharpGLTF.Validation.ValidationMode.TryFix };

        // Runs at once; on a file that cannot be read it logs an error and does not call back.
        public static void LoadFromFileAsync(string filepath, ImportSettings importSettings, Action<GameObject, AnimationClip[]> onFinished)
        {
            GameObject go;
            AnimationClip[] clips;
            // importSettings is never read, so every import comes out the same; in GLTFUtility the
            // settings steer the import, for example its shader overrides and animation options.
            try { go = Build(G.ModelRoot.Load(filepath, Settings), Path.GetFileNameWithoutExtension(filepath), out clips); }
            catch (Exception e) { Debug.LogError("GLTFUtility: cannot import " + filepath + ": " + e.Message); return; }
            onFinished?.Invoke(go, clips);
        }

        // GLB bytes; null (and no clips) when they cannot be read.
        public static GameObject LoadFromBytes(byte[] bytes, ImportSettings importSettings, out AnimationClip[] animations)
        {
            try { return Build(G.ModelRoot.ParseGLB(new ArraySegment<byte>(bytes), Settings), "glTF", out animations); }
            catch (Exception e) { Debug.LogError("GLTFUtility: cannot import GLB bytes: " + e.Message); }
            animations = new AnimationClip[0];
            return null;
        }

        // glTF is right-handed: X of positions, normals and translations is negated, rotations become (x, -y, -z, w), winding flips.
        static Vector3 Conv(System.Numerics.Vector3 v) => new Vector3(-v.X, v.Y, v.Z);
        static Quaternion Conv(System.Numerics.Quaternion q) => new Quaternion(q.X, -q.Y, -q.Z, q.W);

        static GameObject Build(G.ModelRoot model, string name, out AnimationClip[] clips)
        {
            var root = new GameObject(name);
            var nodes = new Dictionary<G.Node, GameObject>();
            var mats = new Dictionary<int, Material>();
            G.Scene scene = model.DefaultScene ?? model.LogicalScenes.FirstOrDefault();
            IEnumerable<G.Node> tops = scene != null ? scene.VisualChildren : model.LogicalNodes.Where(n => n.VisualParent == null);
            foreach (G.Node n in tops) AddNode(n, root.transform, nodes, mats);
            clips = model.LogicalAnimations.Select(a => MakeClip(a, nodes, root.transform)).ToArray();
            return root;
        }

        static void AddNode(G.Node node, Transform parent, Dictionary<G.Node, GameObject> nodes, Dictionary<int, Material> mats)
        {
            var go = new GameObject(string.IsNullOrEmpty(node.Name) ? "Node" + node.LogicalIndex : node.Name);
            go.transform.SetParent(parent, false);
            if (node.LocalTransform.TryDecompose(out var s, out var r, out var t))
            {
                go.transform.localPosition = Conv(t);
                go.transform.localRotation = Conv(r);
                go.transform.localScale = new Vector3(s.X, s.Y, s.Z);
            }
            nodes[node] = go;
            if (node.Mesh != null) AddMesh(go, node.Mesh, mats);
            foreach (G.Node c in node.VisualChildren) AddNode(c, go.transform, nodes, mats);
        }

        // One Mesh per glTF mesh, one sub-mesh and material per primitive.
        static void AddMesh(GameObject go, G.Mesh gm, Dictionary<int, Material> cache)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>();
            var subs = new List<int[]>(); var mats = new List<Material>();
            bool allNormals = true, anyUV = false;
            foreach (G.MeshPrimitive p in gm.Primitives)
            {
                G.Accessor pa = p.GetVertexAccessor("POSITION"), na = p.GetVertexAccessor("NORMAL"), ta = p.GetVertexAccessor("TEXCOORD_0");
                if (pa == null) continue;
                int b = verts.Count;
                verts.AddRange(pa.AsVector3Array().Select(Conv));
                if (na != null) norms.AddRange(na.AsVector3Array().Select(Conv)); else allNormals = false;
                if (ta != null) { anyUV = true; uvs.AddRange(ta.AsVector2Array().Select(v => new Vector2(v.X, 1 - v.Y))); }
                else uvs.AddRange(new Vector2[pa.Count]);
                subs.Add(p.GetTriangleIndices().SelectMany(tri => new[] { b + tri.Item1, b + tri.Item3, b + tri.Item2 }).ToArray());
                mats.Add(GetMaterial(p.Material, cache));
            }
            var mesh = new Mesh { name = string.IsNullOrEmpty(gm.Name) ? "Mesh" + gm.LogicalIndex : gm.Name };
            mesh.vertices = verts.ToArray();
            if (anyUV) mesh.uv = uvs.ToArray();
            mesh.subMeshCount = subs.Count;
            for (int i = 0; i < subs.Count; i++) mesh.SetTriangles(subs[i], i);
            if (allNormals) mesh.normals = norms.ToArray(); else mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            // Every mesh gets a plain MeshFilter and MeshRenderer, and skins and morph targets are
            // not read, so a skinned model comes in unskinned; GLTFUtility builds a
            // SkinnedMeshRenderer for skinned meshes.
            go.AddComponent<MeshRenderer>().sharedMaterials = mats.ToArray();
        }

        static Material GetMaterial(G.Material gm, Dictionary<int, Material> cache)
        {
            int key = gm != null ? gm.LogicalIndex : -1;
            if (cache.TryGetValue(key, out Material m)) return m;
            // Uses Unity's Standard shader and copies only the base colour factor, with no
            // textures; GLTFUtility uses its own glTF shaders and also loads the material's
            // textures.
            m = new Material(Shader.Find("Standard")) { name = gm == null ? "Default" : string.IsNullOrEmpty(gm.Name) ? "Material" + key : gm.Name };
            G.MaterialChannel? baseColor = gm?.FindChannel("BaseColor");
            if (baseColor.HasValue)
            {
                System.Numerics.Vector4 c = baseColor.Value.Color;
                m.color = new Color(c.X, c.Y, c.Z, c.W);
            }
            return cache[key] = m;
        }

        static AnimationClip MakeClip(G.Animation a, Dictionary<G.Node, GameObject> nodes, Transform root)
        {
            var clip = new AnimationClip { name = string.IsNullOrEmpty(a.Name) ? "Animation" + a.LogicalIndex : a.Name };
            foreach (G.AnimationChannel ch in a.Channels)
            {
                if (ch.TargetNode == null || !nodes.TryGetValue(ch.TargetNode, out GameObject go)) continue;
                string path = PathOf(go.transform, root);
                switch (ch.TargetNodePath)
                {
                    case G.PropertyPath.translation:
                        Curves(clip, path, "localPosition", "xyz", ch.GetTranslationSampler(), v => { var u = Conv(v); return new[] { u.x, u.y, u.z }; });
                        break;
                    case G.PropertyPath.rotation:
                        Curves(clip, path, "localRotation", "xyzw", ch.GetRotationSampler(), q => { var u = Conv(q); return new[] { u.x, u.y, u.z, u.w }; });
                        break;
                    case G.PropertyPath.scale:
                        Curves(clip, path, "localScale", "xyz", ch.GetScaleSampler(), v => new[] { v.X, v.Y, v.Z });
                        break;
                }
            }
            return clip;
        }

        static string PathOf(Transform t, Transform root)
        {
            var names = new List<string>();
            for (; t != null && t != root; t = t.parent) names.Insert(0, t.name);
            return string.Join("/", names);
        }

        // One AnimationCurve per component; linear keys get the neighbouring slopes as tangents, step keys hold their value.
        static void Curves<T>(AnimationClip clip, string path, string prop, string comps, G.IAnimationSampler<T> s, Func<T, float[]> conv)
        {
            if (s == null) return;
            var keys = s.InterpolationMode == G.AnimationInterpolationMode.CUBICSPLINE
                ? s.GetCubicKeys().Select(k => (k.Item1, k.Item2.Item2)).ToList()
                : s.GetLinearKeys().ToList();
            var vals = keys.Select(k => conv(k.Item2)).ToList();
            bool step = s.InterpolationMode == G.AnimationInterpolationMode.STEP;
            for (int c = 0; c < comps.Length; c++)
            {
                var frames = new Keyframe[keys.Count];
                for (int i = 0; i < frames.Length; i++)
                {
                    float inT = i > 0 ? Slope(keys[i - 1].Item1, vals[i - 1][c], keys[i].Item1, vals[i][c]) : 0;
                    float outT = i + 1 < frames.Length ? Slope(keys[i].Item1, vals[i][c], keys[i + 1].Item1, vals[i + 1][c]) : 0;
                    frames[i] = new Keyframe(keys[i].Item1, vals[i][c], step ? float.PositiveInfinity : inT, step ? float.PositiveInfinity : outT);
                }
                clip.SetCurve(path, typeof(Transform), prop + "." + comps[c], new AnimationCurve(frames));
            }
        }

        static float Slope(float t0, float v0, float t1, float v1) => t1 > t0 ? (v1 - v0) / (t1 - t0) : 0;
    }
}
