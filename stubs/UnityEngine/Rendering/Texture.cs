// Stand-in for Unity's Texture, Texture2D, RenderTexture and WebCamTexture: pixel holders; images decode through StbImageSharp.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, DXT5 = 12 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width => m_Width;
        public virtual int height => m_Height;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        // Row-major, row 0 at the bottom (Unity's convention).
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipChain arguments are ignored: pixels are always held as Color with no
        /// mip levels, whereas Unity builds the texture in the given format and with mipmaps when
        /// asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture dimensions must be positive: " + width + "x" + height);
            m_Width = width; m_Height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat) { x = Wrap(x, m_Width); y = Wrap(y, m_Height); }
            else { x = Math.Clamp(x, 0, m_Width - 1); y = Math.Clamp(y, 0, m_Height - 1); }
            return pixels[y * m_Width + x];
        }
        static int Wrap(int v, int n) => ((v % n) + n) % n;

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color32[] GetPixels32()
        {
            var result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture size");
            pixels = (Color[])colors.Clone();
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: array size does not match the texture size");
            var copy = new Color[colors.Length];
            for (int i = 0; i < colors.Length; i++) copy[i] = colors[i];
            pixels = copy;
        }

        // Nothing is uploaded anywhere: the pixels kept here are already what a reader gets.
        public void Apply() { }

        // Decodes PNG/JPG; the size follows the image.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Width <= 0 || img.Height <= 0) return false;
            int w = img.Width, h = img.Height;
            var result = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int src = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++, src += 4)
                    result[y * w + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
            }
            m_Width = w; m_Height = h; pixels = result;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        [NonSerialized] bool created;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width; m_Height = height; this.depth = depth;
        }

        /// <summary>
        /// Create only sets the flag here, while Unity allocates the texture on the graphics
        /// device.
        /// </summary>
        public bool Create() { created = true; return true; }
        public bool IsCreated() => created;
    }

    // No camera device exists on this machine: Play() finds none, so the texture never starts.
    public class WebCamTexture : Texture
    {
        public void Play() { }
        public void Stop() { }
    }
}
