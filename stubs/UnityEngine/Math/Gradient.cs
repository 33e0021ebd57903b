// Stand-in for Unity's Gradient, GradientColorKey and GradientAlphaKey: colour and alpha keys blended linearly.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_Color.Clone();
            set { m_Color = (GradientColorKey[])(value ?? new GradientColorKey[0]).Clone(); Array.Sort(m_Color, (a, b) => a.time.CompareTo(b.time)); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_Alpha.Clone();
            set { m_Alpha = (GradientAlphaKey[])(value ?? new GradientAlphaKey[0]).Clone(); Array.Sort(m_Alpha, (a, b) => a.time.CompareTo(b.time)); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_Color.Length;
            if (n > 0)
            {
                if (time <= m_Color[0].time) c = m_Color[0].color;
                else if (time >= m_Color[n - 1].time) c = m_Color[n - 1].color;
                else
                {
                    int i = 0;
                    while (time > m_Color[i + 1].time) i++;
                    float span = m_Color[i + 1].time - m_Color[i].time;
                    c = Color.LerpUnclamped(m_Color[i].color, m_Color[i + 1].color, span > 0f ? (time - m_Color[i].time) / span : 0f);
                }
            }
            float a = 1f;
            n = m_Alpha.Length;
            if (n > 0)
            {
                if (time <= m_Alpha[0].time) a = m_Alpha[0].alpha;
                else if (time >= m_Alpha[n - 1].time) a = m_Alpha[n - 1].alpha;
                else
                {
                    int i = 0;
                    while (time > m_Alpha[i + 1].time) i++;
                    float span = m_Alpha[i + 1].time - m_Alpha[i].time;
                    a = Mathf.LerpUnclamped(m_Alpha[i].alpha, m_Alpha[i + 1].alpha, span > 0f ? (time - m_Alpha[i].time) / span : 0f);
                }
            }
            c.a = a;
            return c;
        }
    }
}
