// Stand-in for Unity's Material and Shader: named shader properties (colours, floats, textures, scale/offset) kept per material.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find makes and caches one shader per name, whose property set comes from the first
    /// matching name prefix in the known table. A Material keeps every set value in a name-keyed
    /// dictionary and answers HasProperty from those values or from its shader's set. Texture scale
    /// and offset are stored together as one name+"_ST" vector.
    /// </summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        // Properties declared by the built-in shaders the project names; any other shader declares _Color and _MainTex.
        static readonly (string prefix, string props)[] known =
        {
            ("Standard", "_Color,_MainTex,_Cutoff,_Glossiness,_Metallic,_MetallicGlossMap,_BumpScale,_BumpMap,_Parallax,_ParallaxMap,_OcclusionMap,_EmissionColor,_EmissionMap"),
            ("Skybox/6 Sided", "_Tint,_Exposure,_Rotation,_FrontTex,_BackTex,_LeftTex,_RightTex,_UpTex,_DownTex"),
            ("Particles/", "_MainTex,_TintColor"),
            ("Unlit/Texture", "_MainTex"),
            ("Unlit/Color", "_Color"),
        };

        internal readonly HashSet<string> properties;

        Shader(string shaderName)
        {
            name = shaderName;
            string props = "_Color,_MainTex";
            foreach (var k in known)
                if (shaderName.StartsWith(k.prefix, StringComparison.Ordinal)) { props = k.props; break; }
            properties = new HashSet<string>(props.Split(','));
        }

        // The engine has its shaders built in, so every name finds one; the same name gives the same shader.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any non-null name gets a shader here, unlike Unity, where Shader.Find gives null for
            // a name with no shader.
            if (!found.TryGetValue(name, out Shader s) || s == null) found[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            values = new Dictionary<string, object>(source.values);
            name = source.name;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }

        public bool HasProperty(string name) => values.ContainsKey(name) || (m_Shader != null && m_Shader.properties.Contains(name));

        T Get<T>(string name, T fallback) => values.TryGetValue(name, out object v) && v is T t ? t : fallback;
        // Writes replace the dictionary so a shallow copy of this material never shares later changes.
        void Set(string name, object value) => values = new Dictionary<string, object>(values) { [name] = value };

        public void SetColor(string name, Color value) => Set(name, value);
        public Color GetColor(string name)
        {
            Color declared = name == "_EmissionColor" ? Color.black : Color.white;
            return Get(name, HasProperty(name) ? declared : new Color(0f, 0f, 0f, 0f));
        }
        public void SetFloat(string name, float value) => Set(name, value);
        public float GetFloat(string name) => Get(name, 0f);
        public void SetTexture(string name, Texture value) => Set(name, value);
        public Texture GetTexture(string name) => Get<Texture>(name, null);

        public void SetTextureScale(string name, Vector2 value) { Vector4 st = ST(name); Set(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
        public void SetTextureOffset(string name, Vector2 value) { Vector4 st = ST(name); Set(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        public Vector2 GetTextureScale(string name) { Vector4 st = ST(name); return new Vector2(st.x, st.y); }
        public Vector2 GetTextureOffset(string name) { Vector4 st = ST(name); return new Vector2(st.z, st.w); }
        Vector4 ST(string name) => Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
    }
}
