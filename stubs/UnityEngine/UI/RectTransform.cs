// Stand-in for Unity's RectTransform and Canvas: a rect keeps its size, a canvas its render mode; nothing is laid out.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0 }

    // Added with AddComponent<RectTransform>(), it takes the place of the object's Transform.
    public class RectTransform : Transform
    {
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
    }
}
