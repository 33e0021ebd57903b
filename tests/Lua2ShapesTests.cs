/*
 * Checks that a script's onDrawShapes hook runs once per camera and that its obj.shapes* calls are
 * recorded in Draw.Calls with their text arguments turned into vectors, colors, radians and shape
 * variants. A second group paints and erases decals on a textured wall by casting a ray, and then
 * reads single pixels of the wall's texture. Each test sets up objects, advances the engine with
 * EngineLoop.RunFrames, and then inspects the recorded calls or the texture.
 */
using System.Linq;
using Shapes;
using UnityEngine;
using Xunit;

public class Lua2ShapesTests : Lua2ABase
{
    /// <summary>
    /// Single throws unless exactly one recorded call has this shape name, so every shape read
    /// through Args must be drawn exactly once in its test.
    /// </summary>
    static object[] Args(string shape) => Draw.Calls.Single(c => c.shape == shape).args;

    [Fact]
    public void OnDrawShapesDrawsForEachCameraWithTheComputedShapes()
    {
        // Two cameras make the hook run twice. Only the camera carrying a RunLUA with editorName
        // "Eye" passes the script's name check and draws.
        var eye = new GameObject("eye").AddComponent<Camera>().gameObject.AddComponent<RunLUA>();
        eye.editorName = "Eye";
        new GameObject("plain").AddComponent<Camera>();
        // The hook appends every camera name it receives to cams, then returns early for any
        // camera other than 'Eye'. The two shapesTransparent and shapes3D calls switch modes and
        // record no draw.
        RunLUA lua = Obj("cams = cams or '' function onDrawShapes(cam) cams = cams .. cam .. ';' if cam ~= 'Eye' then return end"
            + " obj.shapesDisc('0,0,0') obj.shapesTransparent(true) obj.shapesLine('0,0,0', '1,2,3', '1,0,0', 2, true, '0,0,1', true) obj.shapes3D()"
            + " obj.shapesDisc('0,1,0', 2, '0,1,0,0.5') obj.shapesRing('0,0,0', 1, 0.1, '1,1,1', '0,0,0') obj.shapesPie('0,0,0', 1, 90, 180)"
            + " obj.shapesArc('1,1,1', 2, 0.5, 0, 90, '1,0,0', '', true) obj.shapesTriangle('0,0,0', '1,0,0', '0,1,0', '1,0,0', '', '0,0,1')"
            + " obj.shapesQuad('0,0,0', '1,0,0', '1,1,0', '0,1,0', '0,1,0') end");
        // The object's rotation is expected only on the disc drawn after shapes3D (checked below);
        // the flat disc drawn first still gets identity.
        lua.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineLoop.RunFrames(1);
        string cams = lua.CheckVariable("cams");
        // Splitting on ';' gives one more part than the number of separators. For example,
        // "X;Eye;" splits into 3 parts, which counts 2 hook calls, and splitting it on "Eye;"
        // counts 1 Eye call.
        Assert.Equal((2, 1), (cams.Split(';').Length - 1, cams.Split("Eye;").Length - 1));
        // There are eight draws: Disc, LineDashed, Disc, RingGradientAngular, Pie, ArcDashed,
        // Triangle and Quad, in script order.
        Assert.Equal(8, Draw.Calls.Count);

        DrawCall flat = Draw.Calls[0];
        // A disc given only a position gets the defaults: opaque, identity rotation, radius 1 and
        // white.
        Assert.Equal(("Disc", ShapesBlendMode.Opaque, Quaternion.identity, 1f, Color.white), (flat.shape, flat.blendMode, (Quaternion)flat.args[1], (float)flat.args[2], (Color)flat.args[3]));
        // The two boolean arguments become the Round cap and the dashed variant. '1,0,0' is read
        // as red and '0,0,1' as blue.
        Assert.Equal(new object[] { Vector3.zero, new Vector3(1, 2, 3), 2f, LineEndCap.Round, Color.red, Color.blue }, Args("LineDashed"));
        // shapesTransparent came after the first disc, so only the calls from index 1 onward are
        // transparent.
        Assert.Equal(ShapesBlendMode.Transparent, Draw.Calls[1].blendMode);
        DrawCall disc = Draw.Calls[2];
        // After shapes3D the disc is a billboard, and a four-part color sets alpha, here 0.5.
        Assert.Equal((DiscGeometry.Billboard, new Vector3(0, 1, 0), 2f, new Color(0, 1, 0, 0.5f)), (disc.discGeometry, (Vector3)disc.args[0], (float)disc.args[2], (Color)disc.args[3]));
        // The rotations are compared by angle because float rounding rules out exact equality.
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), (Quaternion)disc.args[1]) < 0.01f);
        // A ring with two colors is recorded as RingGradientAngular, and '0,0,0' reads as black.
        // Skip(2) drops the position and rotation.
        Assert.Equal(new object[] { 1f, 0.1f, Color.white, Color.black }, Args("RingGradientAngular").Skip(2));
        // Pie angles are given in degrees and recorded in radians, so 90 becomes about 1.5708.
        // With no color the pie is white.
        Assert.Equal(new object[] { 1f, 90 * Mathf.Deg2Rad, 180 * Mathf.Deg2Rad, Color.white }, Args("Pie").Skip(2));
        // With the empty second color, the arc keeps the single color red.
        Assert.Equal(new object[] { Vector3.one, 2f, 0.5f, 0f, 90 * Mathf.Deg2Rad, Color.red }, Args("ArcDashed"));
        // The empty middle corner color comes out red, the same as the corner before it.
        Assert.Equal(new object[] { Color.red, Color.red, Color.blue }, Args("Triangle").Skip(3));
        // A single quad color fills all four corners. Skip(2) leaves the last two corners followed
        // by the four colors.
        Assert.Equal(new object[] { new Vector3(1, 1, 0), new Vector3(0, 1, 0), Color.green, Color.green, Color.green, Color.green }, Args("Quad").Skip(2));
    }

    [Fact]
    public void TriangleAndQuadDefaultToOpaqueWhite()
    {
        // One camera makes the hook run once, so Args finds exactly one Triangle and one Quad.
        Camera cam = MainCamera(Vector3.zero);
        Obj("function onDrawShapes() obj.shapesTriangle('0,0,0', '1,0,0', '0,1,0') obj.shapesQuad('0,0,0', '1,0,0', '1,1,0', '0,1,0') end");
        EngineLoop.RunFrames(1);
        // Skip(3) drops the three corners, which leaves the three corner colors. With no color
        // given, each is white.
        Assert.Equal(new object[] { Color.white, Color.white, Color.white }, Args("Triangle").Skip(3));
        // Skip(4) drops the four corners.
        Assert.Equal(Enumerable.Repeat((object)Color.white, 4), Args("Quad").Skip(4));
    }

    [Fact]
    public void Shapes2DDrawsLinesAndDiscsFlatAgain()
    {
        MainCamera(Vector3.zero);
        Obj("function onDrawShapes() obj.shapes3D() obj.shapes2D() obj.shapesLine('0,0,0', '1,0,0') obj.shapesDisc('0,0,0') end");
        EngineLoop.RunFrames(1);
        // Both the line and the disc are checked, which shows that shapes2D undoes shapes3D for
        // both geometries.
        Assert.All(Draw.Calls, c => Assert.Equal((LineGeometry.Flat2D, DiscGeometry.Flat2D), (c.lineGeometry, c.discGeometry)));
    }

    // A 1x1 quad at the origin facing -z, with a 64x64 black texture and a collider the decal ray hits.
    static (MeshRenderer, Texture2D) Wall()
    {
        var tex = new Texture2D(64, 64);
        tex.SetPixels(Enumerable.Repeat(Color.black, 64 * 64).ToArray());
        MeshRenderer mr = Quad("wall", tex);
        // The collider is 0.1 deep along z, so a ray cast along +z from z = -1 strikes its front
        // face.
        mr.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
        return (mr, tex);
    }

    [Fact]
    public void ScriptPaintsAndErasesADecalOnATexturedWall()
    {
        // An 8x2 white image makes a horizontal dash, four times as wide as it is tall.
        Save("dash.png", Png(8, 2, new Color32(255, 255, 255, 255)));
        var (wall, original) = Wall();
        // Index -1 with a start and a direction casts the ray directly, here straight at the
        // wall's centre. Size 0.25 of a 1-unit wall that is 64 px wide gives a 16 px dash, which
        // with the 8:2 shape is 4 px tall.
        RunLUA lua = Obj("obj.setDecalGFX('dash.png') obj.setDecalColor('1,0,0') obj.setDecalSize(0.25) obj.paintDecal(-1, '0,0,-1', '0,0,1')");
        EngineLoop.RunFrames(1);
        var painted = (Texture2D)wall.sharedMaterial.mainTexture;
        Assert.NotSame(original, painted);
        // The dash spans about x 24–40 and y 30–34. That puts (38,32) and (26,31) inside it, and
        // (42,32) and (32,36) outside it.
        Assert.Equal((Color.red, Color.red, Color.black, Color.black), (painted.GetPixel(38, 32), painted.GetPixel(26, 31), painted.GetPixel(32, 36), painted.GetPixel(42, 32)));
        // Painting works on a copy, so the original texture is left black.
        Assert.Equal(Color.black, original.GetPixel(38, 32));

        // The erase must clear the red dash. Turning the dash by 89 degrees makes it nearly
        // vertical, so the blue repaint covers (32,38) and not (38,32).
        lua.RunFunction("obj.eraseDecal(-1, '0,0,-1', '0,0,1') obj.setDecalAngle(89) obj.setDecalColor('0,0,1,1') obj.paintDecal(-1, '0,0,-1', '0,0,1')");
        // (38,32) turning black again proves that eraseDecal removed the earlier red dash.
        Assert.Equal((Color.black, Color.blue, Color.blue), (painted.GetPixel(38, 32), painted.GetPixel(32, 38), painted.GetPixel(32, 32)));
    }

    [Fact]
    public void DecalFollowsAStoredObjectsAimAndMissesWithoutOne()
    {
        Save("dot.png", Png(2, 2, new Color32(255, 255, 255, 255)));
        var (wall, _) = Wall();
        var painter = new GameObject("painter");
        // The Respawn tag lets tryStore('Respawn') store this object. Its aim from (0.25,0,-2)
        // along +z hits the wall at x = 0.25, which is pixel 32 + 0.25·64 = 48.
        painter.tag = "Respawn";
        painter.transform.position = new Vector3(0.25f, 0, -2);
        // Index 5 has no stored object, so the second paintDecal paints nothing. The centre pixel
        // (32,32) stays black to show it.
        RunLUA lua = Obj("obj.setDecalGFX('dot.png') obj.setDecalSize(0.125) obj.paintDecal(obj.tryStore('Respawn')) obj.paintDecal(5)");
        EngineLoop.RunFrames(1);
        var painted = (Texture2D)wall.sharedMaterial.mainTexture;
        Assert.Equal((Color.white, Color.black), (painted.GetPixel(48, 32), painted.GetPixel(32, 32)));
    }

    [Fact]
    public void AnAngledRayPaintsAndErasesWhereItHits()
    {
        Save("dot.png", Png(2, 2, new Color32(255, 255, 255, 255)));
        var (wall, _) = Wall();
        // The angled ray crosses the wall near its centre. An 8 px dot (0.125 of 64) there whitens
        // (32,32) and leaves the edge pixel (0,32) black.
        RunLUA lua = Obj("obj.setDecalGFX('dot.png') obj.setDecalSize(0.125) obj.paintDecal(-1, '-0.95,0,-1', '1,0,1')");
        EngineLoop.RunFrames(1);
        var painted = (Texture2D)wall.sharedMaterial.mainTexture;
        Assert.Equal((Color.white, Color.black), (painted.GetPixel(32, 32), painted.GetPixel(0, 32)));
        // Erasing along the same angled ray removes the dot where it was painted.
        lua.RunFunction("obj.eraseDecal(-1, '-0.95,0,-1', '1,0,1')");
        Assert.Equal(Color.black, painted.GetPixel(32, 32));
    }
}
