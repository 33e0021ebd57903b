/*
 * Tests the script calls for the mesh, materials, global materials, lights, the sun, the skybox,
 * terrain heightmaps and camera blur. Meshed gives the object its own Standard material, so a test
 * can tell the shared material apart from the per-renderer instance that the script edits. Images
 * are written with Save/Png and checked texel by texel through Pixel. Near3 compares float triples
 * with a summed tolerance. Several tests check that calls without the needed component, or with
 * too few colour or angle parts, log or are ignored.
 */
using UnityEngine;
using Xunit;

public class Lua2RenderTests : Lua2ABase
{
    // A level object with a mesh renderer carrying a Standard material of the given colour.
    static RunLUA Meshed(string script, Color color)
    {
        RunLUA lua = Obj(script, typeof(MeshRenderer));
        lua.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { color = color };
        return lua;
    }

    /// <summary>
    /// The cast assumes the loaded texture is a Texture2D.
    /// </summary>
    static Color32 Pixel(Texture tex, int x, int y) => ((Texture2D)tex).GetPixel(x, y);

    [Fact]
    public void ScriptStylesItsMeshAndLoadsATexture()
    {
        // Red follows x and green follows y, so texel (1,0) is red and texel (0,1) is green. This
        // shows the image is not flipped on load.
        Save("wood.png", Png(2, 2, (x, y) => new Color32((byte)(x * 255), (byte)(y * 255), 0, 255)));
        RunLUA lua = Meshed("obj.enableMesh(false) a = obj.getMeshEnabled() obj.enableMesh(true) obj.setMeshColor('1,0,0') obj.setMeshShadow(false)"
            + " obj.setMeshReceiveShadow(false) obj.loadTexture('wood.png') obj.scaleTexture(2, 3) obj.offsetTexture(0.5, 0.25) obj.modifyMaterialFloat('_Glossiness', 0.75)"
            + " r = table.concat({tostring(a), tostring(obj.getMeshEnabled()), obj.getMeshColor(), tostring(obj.getMeshShadow()), tostring(obj.getMeshReceiveShadow()),"
            + " obj.textureScale(), obj.textureOffset()}, ' ')", Color.white);
        // The shared material is captured before the script runs. It stays white with no texture
        // afterwards, which shows that all edits went to an instance.
        Material shared = lua.GetComponent<MeshRenderer>().sharedMaterial;
        // The colour reads back with an alpha of 1; the texture scale and offset read back as
        // "2,3" and "0.5,0.25".
        Assert.Equal("false true 1,0,0,1 false false 2,3 0.5,0.25", Run(lua, 2));
        Material mat = lua.GetComponent<MeshRenderer>().material;
        Assert.Equal(new Color32(255, 0, 0, 255), Pixel(mat.mainTexture, 1, 0));
        Assert.Equal(new Color32(0, 255, 0, 255), Pixel(mat.mainTexture, 0, 1));
        Assert.Equal(0.75f, mat.GetFloat("_Glossiness"));
        Assert.Equal((Color.white, (Texture)null), (shared.color, shared.mainTexture));
    }

    [Fact]
    public void MeshCallsWithoutAMeshLogAndColourNeedsThreeParts()
    {
        // Without a renderer, the colour and texture scale are empty and getMeshEnabled is false.
        RunLUA bare = Obj("r = '[' .. obj.getMeshColor() .. obj.textureScale() .. ']' .. tostring(obj.getMeshEnabled())");
        Assert.Equal("[]false", Run(bare));
        Assert.Contains("[self] No mesh renderer attached!", Log);
        // A two-part colour reads back as 0,0,0,0, while a four-part colour keeps its 0.5 alpha.
        RunLUA lua = Meshed("obj.setMeshColor('0.5,0.5') r = obj.getMeshColor() obj.setMeshColor('0,0,1,0.5') r = r .. ' ' .. obj.getMeshColor()", Color.white);
        Assert.Equal("0,0,0,0 0,0,1,0.5", Run(lua));
    }

    [Fact]
    public void GlobalMaterialIsBuiltFromMapsSharedAndDeleted()
    {
        Save("bricks.png", Png(2, 2, new Color32(10, 20, 30, 255)));
        // The normal map is found under PBR/. The 'missing.png' slot leaves _MetallicGlossMap
        // empty, and a 200,90,10,255 normal texel reads back as 90,90,90,200.
        Save("PBR/bricks_n.png", Png(1, 1, new Color32(200, 90, 10, 255)));
        RunLUA maker = Meshed("obj.createGlobalMaterial('bricks', 'bricks.png', 'missing.png', 'bricks_n.png', '', '', true)", Color.blue);
        RunUntil(() => LevelHandler.getMaterial("bricks") != null);
        Material global = LevelHandler.getMaterial("bricks");
        Assert.Equal(new Color32(10, 20, 30, 255), Pixel(global.mainTexture, 1, 1));
        Assert.Equal(new Color32(90, 90, 90, 200), Pixel(global.GetTexture("_BumpMap"), 0, 0));
        Assert.Null(global.GetTexture("_MetallicGlossMap"));
        Material own = maker.GetComponent<MeshRenderer>().material;
        // The maker's own material takes the global texture but keeps its blue colour.
        Assert.Equal((global.mainTexture, Color.blue), (own.mainTexture, own.color));

        RunLUA user = Meshed("obj.useGlobalMaterial('bricks')", Color.green);
        EngineLoop.RunFrames(1);
        Material used = user.GetComponent<MeshRenderer>().material;
        // useGlobalMaterial copies the texture while keeping the user's green, and the global
        // material itself stays white.
        Assert.Equal((global.mainTexture, Color.green, Color.white), (used.mainTexture, used.color, global.color));
        // After deletion the lookup returns null, so the second use logs that 'bricks' does not
        // exist.
        user.RunFunction("obj.deleteGlobalMaterial('bricks') obj.useGlobalMaterial('bricks')");
        Assert.Null(LevelHandler.getMaterial("bricks"));
        Assert.Contains("[self] Material 'bricks' does not exist!", Log);
    }

    [Fact]
    public void ASecondGlobalMaterialStartsFromItsOwnMapsAndLeavesTheFirstWhole()
    {
        Save("bricks.png", Png(2, 2, new Color32(10, 20, 30, 255)));
        Save("stone.png", Png(2, 2, new Color32(50, 50, 50, 255)));
        RunLUA maker = Meshed("obj.createGlobalMaterial('bricks', 'bricks.png', 'stone.png')", Color.blue);
        RunUntil(() => LevelHandler.getMaterial("bricks") != null);
        RunLUA user = Meshed("obj.useGlobalMaterial('bricks')", Color.green);
        // The new material's metallic slot is a missing file. Its map must stay empty rather than
        // carry over bricks' stone.png, and the earlier user must keep its texture.
        Rerun(maker, "obj.createGlobalMaterial('stone', 'stone.png', 'missing.png')");
        RunUntil(() => LevelHandler.getMaterial("stone") != null);
        Assert.False(user.GetComponent<MeshRenderer>().material.mainTexture == null);
        Assert.Null(LevelHandler.getMaterial("stone").GetTexture("_MetallicGlossMap"));
    }

    [Fact]
    public void ScriptSetsItsOwnAndAStoredLight()
    {
        Save("cookie.png", Png(4, 4, new Color32(255, 255, 255, 255)));
        RunLUA lamp = Obj("", typeof(Light));
        lamp.tag = "Respawn";
        // setLightShadow(7) is out of range and leaves 2. tryStore returns the lamp's index for
        // the indexed calls, and index 9 was never stored, so its intensity reads -1.
        RunLUA lua = Obj("obj.setLightColor('1,0.5,0,1') obj.setLightIntensity(3) obj.setLightShadow(2) obj.setLightShadow(7) obj.setLightCookie('cookie.png')"
            + " obj.setLightCookieScale(4) obj.setLightActive(false) i = obj.tryStore('Respawn') obj.setLightIntensity(5, i) obj.setLightShadow(1, i) obj.setLightActive(false, i)"
            + " r = table.concat({obj.lightColor(), obj.lightIntensity(), obj.lightShadow(), obj.lightCookieScale(), tostring(obj.getLightActive()),"
            + " obj.lightIntensity(i), obj.lightShadow(i), tostring(obj.getLightActive(i)), obj.lightIntensity(9)}, ' ')", typeof(Light));
        Assert.Equal("1,0.5,0,1 3 2 4 false 5 1 false -1", Run(lua));
        Light light = lua.GetComponent<Light>();
        Assert.Equal((4, TextureWrapMode.Clamp), (light.cookie.width, light.cookie.wrapMode));
    }

    [Fact]
    public void AnObjectWithoutALightColoursAStoredLight()
    {
        Obj("", typeof(Light)).tag = "Respawn";
        // The object running this script has no Light, yet an indexed call still colours the
        // stored lamp.
        Assert.Equal("0,0,1,1", Run("i = obj.tryStore('Respawn') obj.setLightColor('0,0,1,1', i) r = obj.lightColor(i)"));
    }

    [Fact]
    public void LightCallsWithoutALightLog()
    {
        // An empty cookie name logs its own line. With no light, the colour is empty and the
        // intensity and cookie scale read -1.
        RunLUA lua = Obj("obj.setLightCookie('') r = '[' .. obj.lightColor() .. ']' .. obj.lightIntensity() .. obj.lightCookieScale()");
        Assert.Equal("[]-1-1", Run(lua));
        Assert.Contains("[self] No light cookie texture specified!", Log);
        Assert.Contains("[self] No light attached!", Log);
    }

    [Fact]
    public void ScriptTurnsTheSunAndSetsItsShadowStrength()
    {
        var sun = new GameObject("sun").AddComponent<Light>();
        sun.tag = "Sun";
        // A single number turns the sun to (45,0,0). The two-part angle is ignored, leaving
        // (10,20,30). Shadow strength clamps 2 to 1 and -1 to 0, hence "1 0".
        RunLUA lua = Obj("obj.setSunAngle(45) a = obj.getSunAngle() obj.setSunAngle('10,20,30') obj.setSunAngle('50,60') obj.setSunShadowStrength(2)"
            + " s = obj.getSunShadowStrength() obj.setSunShadowStrength(-1) r = s .. ' ' .. obj.getSunShadowStrength()");
        Assert.Equal("1 0", Run(lua));
        float[] a = System.Array.ConvertAll(lua.CheckVariable("a").Split(','), float.Parse);
        Near(new Vector3(45, 0, 0), new Vector3(a[0], a[1], a[2]));
        Near(new Vector3(10, 20, 30), sun.transform.localEulerAngles);
        sun.gameObject.SetActive(false);
        // Once the sun object is inactive, the angle is empty and the strength reads 0.
        Assert.Equal("[]0", lua.CheckVariable("'[' .. obj.getSunAngle() .. ']' .. obj.getSunShadowStrength()"));
    }

    [Fact]
    public void CreateSkyNeedsAllSixFaces()
    {
        string[] faces = { "f", "b", "l", "r", "u", "d" };
        // Face i is i+1 pixels wide, so the width found in each slot shows which image landed
        // there. 'x.png' does not exist, so the first call sets no skybox.
        for (int i = 0; i < 6; i++) Save(faces[i] + ".png", Png(i + 1, 1, new Color32(0, 0, 255, 255)));
        RunLUA lua = Obj("obj.createSky('f.png', 'b.png', 'l.png', 'r.png', 'u.png', 'x.png')");
        EngineLoop.RunFrames(10);
        Assert.Null(RenderSettings.skybox);
        lua.RunFunction("obj.createSky('f.png', 'b.png', 'l.png', 'r.png', 'u.png', 'd.png')");
        RunUntil(() => RenderSettings.skybox != null);
        Material sky = RenderSettings.skybox;
        Assert.Equal("Skybox/6 Sided", sky.shader.name);
        string[] slots = { "_FrontTex", "_BackTex", "_LeftTex", "_RightTex", "_UpTex", "_DownTex" };
        for (int i = 0; i < 6; i++) Assert.Equal(i + 1, sky.GetTexture(slots[i]).width);
    }

    [Fact]
    public void ScriptHidesTheTerrainAndLoadsItsHeightmap()
    {
        var terrain = new GameObject("ground").AddComponent<Terrain>();
        terrain.tag = "Terrain";
        terrain.terrainData = new TerrainData { heightmapResolution = 513 };
        // Each pixel's grey is (x+y)%256, and the scale is 2. So h[0,100] is 100/255*2, h[0,200]
        // is 200/255*2≈1.57 clamped to 1, and h[300,0] is 44/255*2 because 300%256=44.
        Save("lvl/hills.png", Png(513, 513, (x, y) => { byte g = (byte)((x + y) % 256); return new Color32(g, g, g, 255); }));
        LevelHandler.EditorSaveLevel = "lvl";
        RunLUA lua = Obj("obj.showTerrain(false) obj.loadTerrainHeightmap('hills.png', 2)");
        EngineLoop.RunFrames(2);
        Assert.False(terrain.gameObject.activeSelf);
        float[,] h = terrain.terrainData.GetHeights(0, 0, 513, 513);
        Assert.Equal((100 / 255f * 2, 1f, 44 / 255f * 2), (h[0, 100], h[0, 200], h[300, 0]), new Near3());
        lua.RunFunction("obj.showTerrain(true)");
        Assert.True(terrain.gameObject.activeSelf);
    }

    [Fact]
    public void BlurCameraUsesItsOwnCameraThenTheMainOne()
    {
        Camera main = MainCamera(Vector3.zero);
        // The eye's own Camera gets clearFlags Nothing and the main camera keeps Skybox. other has
        // no camera, so its call with false as the second argument changes nothing.
        RunLUA eye = Obj("obj.blurCamera(true)", typeof(Camera));
        RunLUA other = Obj("obj.blurCamera(true, false)");
        EngineLoop.RunFrames(1);
        Assert.Equal((CameraClearFlags.Nothing, CameraClearFlags.Skybox), (eye.GetComponent<Camera>().clearFlags, main.clearFlags));
        // Without the second argument, blurring falls back to the main camera, and false restores
        // Skybox.
        other.RunFunction("obj.blurCamera(true)");
        Assert.Equal(CameraClearFlags.Nothing, main.clearFlags);
        other.RunFunction("obj.blurCamera(false)");
        Assert.Equal(CameraClearFlags.Skybox, main.clearFlags);
    }

    sealed class Near3 : System.Collections.Generic.IEqualityComparer<(float, float, float)>
    {
        /// <summary>
        /// The three absolute differences are summed and must total under 1e-3.
        /// </summary>
        public bool Equals((float, float, float) a, (float, float, float) b) => System.Math.Abs(a.Item1 - b.Item1) + System.Math.Abs(a.Item2 - b.Item2) + System.Math.Abs(a.Item3 - b.Item3) < 1e-3f;
        /// <summary>
        /// The constant hash sends every pair on to Equals, which is what a tolerance comparison
        /// needs.
        /// </summary>
        public int GetHashCode((float, float, float) v) => 0;
    }
}
