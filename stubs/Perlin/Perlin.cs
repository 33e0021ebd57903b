// Replacement for the "Perlin" noise utility: improved gradient noise in 1-3D and fractal (fBm) sums.
using System;

public static class Perlin
{
    /// <summary>
    /// The table is a fixed xorshift shuffle of 0 to 255, not the classic permutation the Perlin
    /// utility uses, so the same coordinates give other noise values than it does, though range and
    /// smoothness match.
    /// </summary>
    static readonly int[] perm = MakePermutation();

    static int[] MakePermutation()
    {
        var p = new int[512];
        for (int i = 0; i < 256; i++) p[i] = i;
        uint seed = 2463534242;
        for (int i = 255; i > 0; i--)
        {
            seed ^= seed << 13; seed ^= seed >> 17; seed ^= seed << 5;
            int j = (int)(seed % (uint)(i + 1));
            (p[i], p[j]) = (p[j], p[i]);
        }
        for (int i = 0; i < 256; i++) p[256 + i] = p[i];
        return p;
    }

    static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
    static float Lerp(float t, float a, float b) => a + t * (b - a);
    static float Grad(int h, float x) => (h & 1) == 0 ? x : -x;
    static float Grad(int h, float x, float y) => ((h & 1) == 0 ? x : -x) + ((h & 2) == 0 ? y : -y);
    static float Grad(int h, float x, float y, float z)
    {
        h &= 15;
        float u = h < 8 ? x : y, v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
        return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
    }

    public static float Noise(float x)
    {
        int X = (int)Math.Floor(x) & 255;
        x -= (float)Math.Floor(x);
        return Lerp(Fade(x), Grad(perm[X], x), Grad(perm[X + 1], x - 1)) * 2;
    }

    public static float Noise(float x, float y)
    {
        int X = (int)Math.Floor(x) & 255, Y = (int)Math.Floor(y) & 255;
        x -= (float)Math.Floor(x); y -= (float)Math.Floor(y);
        float u = Fade(x), v = Fade(y);
        int A = perm[X] + Y, B = perm[X + 1] + Y;
        return Lerp(v, Lerp(u, Grad(perm[A], x, y), Grad(perm[B], x - 1, y)),
                       Lerp(u, Grad(perm[A + 1], x, y - 1), Grad(perm[B + 1], x - 1, y - 1)));
    }

    public static float Noise(float x, float y, float z)
    {
        int X = (int)Math.Floor(x) & 255, Y = (int)Math.Floor(y) & 255, Z = (int)Math.Floor(z) & 255;
        x -= (float)Math.Floor(x); y -= (float)Math.Floor(y); z -= (float)Math.Floor(z);
        float u = Fade(x), v = Fade(y), w = Fade(z);
        int A = perm[X] + Y, AA = perm[A] + Z, AB = perm[A + 1] + Z;
        int B = perm[X + 1] + Y, BA = perm[B] + Z, BB = perm[B + 1] + Z;
        return Lerp(w, Lerp(v, Lerp(u, Grad(perm[AA], x, y, z), Grad(perm[BA], x - 1, y, z)),
                               Lerp(u, Grad(perm[AB], x, y - 1, z), Grad(perm[BB], x - 1, y - 1, z))),
                       Lerp(v, Lerp(u, Grad(perm[AA + 1], x, y, z - 1), Grad(perm[BA + 1], x - 1, y, z - 1)),
                               Lerp(u, Grad(perm[AB + 1], x, y - 1, z - 1), Grad(perm[BB + 1], x - 1, y - 1, z - 1))));
    }

    public static float Fbm(float x, int octave)
    {
        float f = 0, w = 0.5f;
        for (int i = 0; i < octave; i++) { f += w * Noise(x); x *= 2; w *= 0.5f; }
        return f;
    }

    public static float Fbm(float x, float y, int octave)
    {
        float f = 0, w = 0.5f;
        for (int i = 0; i < octave; i++) { f += w * Noise(x, y); x *= 2; y *= 2; w *= 0.5f; }
        return f;
    }

    public static float Fbm(float x, float y, float z, int octave)
    {
        float f = 0, w = 0.5f;
        for (int i = 0; i < octave; i++) { f += w * Noise(x, y, z); x *= 2; y *= 2; z *= 2; w *= 0.5f; }
        return f;
    }
}
