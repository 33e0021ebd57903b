/*
 * Covers two texture-painting pieces. FixRenDec gives renderers whose texture is named "TotalRen"
 * their own texture copy and a RestoreContainer on its first pass. UVPaint paints a decal onto a
 * target, skips meshes marked IgnoreUVPaint, and keeps the original texture in the target's
 * RestoreContainer.
 */
using System.Reflection;
using evteRio;
using UnityEngine;
using Xunit;

public class UVPaintFixTests : GameTest
{
    /// <summary>
    /// Fixed is static and shared between tests, so it is reset to give each test a first pass.
    /// </summary>
    public UVPaintFixTests() { FixRenDec.Fixed = false; }

    /// <summary>
    /// Apply is called after SetPixels, so GetPixel reads the filled color.
    /// </summary>
    static Texture2D Filled(string name, int size, Color color)
    {
        var tex = new Texture2D(size, size) { name = name };
        var pixels = new Color[size * size];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
        tex.SetPixels(pixels);
        tex.Apply();
        return tex;
    }

    [Fact]
    public void FixRenDecGivesPaintedRenderersTheirOwnCopyOnTheFirstFocusOnly()
    {
        Texture2D shared = Filled("TotalRen", 4, Color.red);
        Texture2D wood = Filled("wood", 4, Color.white);
        var painted = Quad("painted", shared);
        var plain = Quad("plain", wood);
        Add<FixRenDec>("fixer");
        EngineLoop.RunFrames(1);
        var own = (Texture2D)painted.sharedMaterial.mainTexture;
        Assert.NotSame(shared, own);
        // The copy keeps the "TotalRen" name and the red pixels.
        Assert.Equal("TotalRen", own.name);
        Assert.Equal(Color.red, own.GetPixel(1, 1));
        Assert.NotNull(painted.GetComponent<RestoreContainer>());
        // The texture named "wood" is left shared, with no container added.
        Assert.Same(wood, plain.sharedMaterial.mainTexture);
        Assert.Null(plain.GetComponent<RestoreContainer>());
        // Later pause or focus events find it already fixed.
        var late = Quad("late", shared);
        // OnApplicationPause is private, so it is invoked through reflection. With Fixed already
        // set, it copies nothing.
        typeof(FixRenDec).GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Object.FindObjectOfType<FixRenDec>(), null);
        EngineLoop.RunFrames(1);
        Assert.Same(shared, late.sharedMaterial.mainTexture);
    }

    [Fact]
    public void PaintSkipsIgnoredMeshesAndKeepsTheOriginalInTheContainer()
    {
        Texture2D wall = Filled("wall", 8, Color.white);
        var target = Quad("target", wall);
        var cover = Quad("cover", Filled("cover", 8, Color.white));
        cover.transform.SetParent(target.transform);
        cover.transform.localPosition = new Vector3(0, 0, -0.5f);
        // The cover sits between the decal origin at z = -0.6 and the target, and IgnoreUVPaint
        // makes the paint pass through it.
        cover.gameObject.AddComponent<IgnoreUVPaint>();
        Texture2D decal = Filled("decal", 2, Color.red);
        UVPaint.DecalColor(Color.white);
        UVPaint.AngleInDegrees(0);
        UVPaint.Create(target.gameObject, new Vector3(0, 0, -0.6f), Quaternion.identity, decal, UVPaint.DecalSize(0.5f));
        var painted = (Texture2D)target.sharedMaterial.mainTexture;
        // A 0.5 decal on an 8 px texture covers about 4 px around the centre, so (4,4) is red and
        // the corner (0,0) stays white.
        Assert.Equal(Color.red, painted.GetPixel(4, 4));
        Assert.Equal(Color.white, painted.GetPixel(0, 0));
        Assert.Equal(Color.white, ((Texture2D)cover.sharedMaterial.mainTexture).GetPixel(4, 4));
        // The container keeps the unpainted original texture as its first entry.
        Assert.Same(wall, target.GetComponent<RestoreContainer>().Textures[0]);
    }
}
