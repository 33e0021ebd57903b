// Stand-in for Unity's Light, RenderSettings, DynamicGI, QualitySettings, Terrain and TerrainData: settings holders and a real height grid.
using System;

namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }
    public enum ShadowQuality { Disable = 0, All = 2 }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
    }

    public sealed class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public sealed class DynamicGI
    {
        // Nothing is baked or lit here, so there is no environment lighting to refresh.
        public static void UpdateEnvironment() { }
    }

    public sealed class QualitySettings
    {
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
    }

    // Extra (engine side): puts the rendering statics back to their start values, for EngineLoop.Reset between tests.
    internal static class RenderingState
    {
        internal static void Reset()
        {
            RenderSettings.skybox = null;
            QualitySettings.shadows = ShadowQuality.All;
            Camera.onPostRender = null;
            XR.XRSettings.loadedDeviceName = "";
        }
    }

    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    public sealed class TerrainData : Object
    {
        // heights[y, x], normalised 0..1; the resolution is a power of two plus one (33..4097), as the engine rounds it.
        float[,] heights = new float[33, 33];

        public int heightmapResolution
        {
            set { int r = (1 << (int)Math.Round(Math.Log2(Math.Clamp(value, 33, 4097) - 1))) + 1; heights = new float[r, r]; }
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            Check(xBase, yBase, width, height);
            var result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) result[y, x] = heights[yBase + y, xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            int h = values.GetLength(0), w = values.GetLength(1);
            Check(xBase, yBase, w, h);
            var next = (float[,])heights.Clone();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) next[yBase + y, xBase + x] = Math.Clamp(values[y, x], 0f, 1f);
            heights = next;
        }

        void Check(int xBase, int yBase, int width, int height)
        {
            int r = heights.GetLength(0);
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > r || yBase + height > r)
                throw new ArgumentException("X or Y base out of bounds. Setting up to " + (xBase + width) + "x" + (yBase + height) + " while map size is " + r + "x" + r);
        }
    }
}
