// Stand-in for Unity's LayerMask, Resources and the inspector attributes: layer names, registered assets, attributes that only mark code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;
        // Unity's built-in layers plus the names the project's code asks for.
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[31] = "Gizmos";
        }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>
        /// Assets come only from what Register puts here; Unity's Resources reads them from the
        /// project's Resources folders instead.
        /// </summary>
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // Extra for the start and the tests: a GameObject registered here becomes an asset (out of the scene, like a prefab).
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (!(asset is GameObject go) || go.isAsset) return;
            go.transform.SetParent(null, false);
            if (go.registered && go.activeInHierarchy) EngineLoop.DeactivateTree(go);
            foreach (GameObject g in go.Subtree(true)) { g.isAsset = true; GameObject.All.Remove(g); }
        }

        public static Object Load(string path) => path != null && assets.TryGetValue(path, out Object o) && o != null ? o : null;

        // MoonSharp's script loader asks for the text assets under its scripts folder.
        public static Object[] LoadAll(string path, Type type)
        {
            var found = new List<Object>();
            foreach (KeyValuePair<string, Object> a in assets)
                if (a.Key.StartsWith(path.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(a.Value)) found.Add(a.Value);
            return found.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o);
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var gos = new List<GameObject>(GameObject.All);
            foreach (Object a in assets.Values)
                if (a is GameObject g && !g.destroyed) gos.AddRange(g.Subtree(true));
            List<Object> found = Object.Collect(type, gos, true);
            foreach (Object a in assets.Values)
                if (!(a is GameObject) && a != null && type.IsInstanceOfType(a) && !found.Contains(a)) found.Add(a);
            return found.ToArray();
        }

        internal static void Reset()
        {
            foreach (Object a in assets.Values) EngineLoop.DestroyNow(a);
            assets.Clear();
        }
    }

    // ---- attributes (they only mark the code) ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// The header text is dropped here, while Unity's HeaderAttribute keeps it in its header field.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute() { }
        /// <summary>
        /// Both line counts are dropped here, while Unity's TextAreaAttribute keeps them in its
        /// minLines and maxLines fields.
        /// </summary>
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type per attribute is taken here; Unity's RequireComponent also has
        /// constructors for two and three types, kept in m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}
