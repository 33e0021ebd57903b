// Stand-in for Unity's Font, TextMesh, Sprite and the text enums: they keep their values; nothing is rendered.
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter }
    public enum TextAlignment { Left, Center }

    public class Font : Object
    {
        public Material material;

        public Font() { }
        public Font(string name) { this.name = name; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        private string m_Text = "";
        private Font m_Font;
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public TextAlignment alignment = TextAlignment.Left;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        // Its renderer draws with the font's material, as a new text mesh does in the engine.
        public TextMesh()
        {
            MeshRenderer r = gameObject != null ? gameObject.GetComponent<MeshRenderer>() : null;
            if (r != null && r.sharedMaterial == null) r.sharedMaterial = font.material;
        }

        // A text mesh starts with a built-in dynamic font and its own material, so font.material is usable.
        public Font font
        {
            get
            {
                if (m_Font == null) m_Font = new Font("Arial") { material = new Material(Shader.Find("GUI/Text Shader")) };
                return m_Font;
            }
            set { m_Font = value; }
        }
    }

    public class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError("Could not create a sprite: the rectangle is outside the texture.");
                return null;
            }
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
