/*
 * Holds Lua2ABase, the base of the effects and input tests, and the input tests themselves. The
 * base fixes a 1920x1080 screen, writes data-folder files, builds minimal RGBA PNGs by hand, and
 * makes cameras and box colliders. The tests set simulated key, button, axis and mouse state on
 * Input, run a script and compare its joined answers. They cover gamepad numbering, the axis dead
 * zone, screen edges, raycasts through the main camera and trigger clicks.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// Shared by the lua2a tests: a full-HD screen, files in the data folder.
public abstract class Lua2ABase : LuaTest
{
    protected Lua2ABase() => Screen.SetResolution(1920, 1080, true);

    // Writes a file under the data folder (sub-folders made as needed).
    protected string Save(string name, byte[] data)
    {
        string path = Path.Combine(DataDir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
        return path;
    }

    // An RGBA PNG whose pixel (x, y) counts y from the bottom, as Texture2D does.
    protected static byte[] Png(int w, int h, Func<int, int, Color32> pixel)
    {
        var raw = new MemoryStream();
        // PNG stores the top row first, so rows run from h - 1 down. Each row starts with filter
        // byte 0 (none), then four bytes per pixel; a 2x1 image gives 1 + 8 bytes.
        for (int y = h - 1; y >= 0; y--)
        {
            raw.WriteByte(0);
            for (int x = 0; x < w; x++) { Color32 c = pixel(x, y); raw.Write(new[] { c.r, c.g, c.b, c.a }); }
        }
        var z = new MemoryStream();
        // leaveOpen keeps z usable after disposing zs flushes the compressed data into it.
        using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw.ToArray());
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        // Big-endian width and height, then bit depth 8, colour type 6 (RGBA), default compression
        // and filter, and no interlace.
        Chunk(png, "IHDR", BE(w).Concat(BE(h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        // The chunk CRC covers type and data but not the length.
        byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint crc = 0xFFFFFFFF;
        // Bitwise CRC-32 with the reflected polynomial. 0u - (crc & 1) is all ones only when the
        // low bit is set, so the polynomial is XORed only then.
        foreach (byte b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0u - (crc & 1))); }
        s.Write(BE(data.Length));
        s.Write(td);
        s.Write(BE((int)~crc));
    }

    /// <summary>
    /// High byte first: 0x01020304 gives 1, 2, 3, 4.
    /// </summary>
    static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

    protected static byte[] Png(int w, int h, Color32 all) => Png(w, h, (x, y) => all);

    protected static Camera MainCamera(Vector3 pos)
    {
        var cam = new GameObject("cam").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = pos;
        return cam;
    }

    protected static BoxCollider Box(string name, Vector3 pos, float size = 1f)
    {
        var box = new GameObject(name).AddComponent<BoxCollider>();
        box.transform.position = pos;
        box.size = Vector3.one * size;
        return box;
    }
}

public class Lua2InputTests : Lua2ABase
{
    [Fact]
    public void ScriptReadsKeysButtonsPadsMouseAndAxes()
    {
        Input.SetKey(KeyCode.Space, true);
        Input.SetKey(KeyCode.E, true);
        Input.SetKey(KeyCode.Joystick2Button3, true);
        Input.SetMouseButton(1, true);
        Input.SetAxis("Horizontal", -0.5f);
        Input.mousePosition = new Vector3(100, 200, 0);
        // Space, E, the right mouse button and pad 2 button 3 are held, with a -0.5 horizontal
        // axis. Pad 2 button 3 reads true but the same button on pad 1 does not, and -0.5 passes
        // the 0.2 threshold unchanged.
        RunLUA lua = Obj("r = table.concat({tostring(obj.checkInput('Jump')), tostring(obj.checkInput('Fire1')), tostring(obj.checkKey('e')), tostring(obj.checkKey('q')),"
            + " tostring(obj.checkGamepad(3, 2)), tostring(obj.checkGamepad(3, 1)), tostring(obj.checkMouseButton(1)), tostring(obj.checkMouseButton(0)),"
            + " obj.checkAxis('Horizontal', 0.2), obj.checkMousePos(), tostring(obj.mouseOnScreen()), obj.getScreenWidth(), obj.getScreenHeight()}, ' ')");
        Assert.Equal("true false true false true false true false -0.5 100,200 true 1920 1080", Run(lua));
    }

    [Fact]
    public void PadZeroUsesTheGenericButtonsAndOnlyNumbersOneToNineteen()
    {
        RunLUA lua = Obj("");
        Input.SetKey(KeyCode.JoystickButton7, true);
        Input.SetKey(KeyCode.JoystickButton0, true);
        EngineLoop.RunFrames(1);
        // On pad 0, button 7 maps to the held generic button and 6 is up. Buttons 0 and 20 read
        // false, button 0 even though it is held.
        Assert.Equal("true false false false", lua.CheckVariable("table.concat({tostring(obj.checkGamepad(7)), tostring(obj.checkGamepad(6)),"
            + " tostring(obj.checkGamepad(0)), tostring(obj.checkGamepad(20, 4))}, ' ')"));
    }

    [Theory]
    [InlineData(0.19f, "0")]
    [InlineData(0.2f, "0.2")]
    [InlineData(-0.7f, "-0.7")]
    public void AxisDeadZoneKeepsItsEdge(float value, string expected)
    {
        RunLUA lua = Obj("");
        Input.SetAxis("Analog X", value);
        EngineLoop.RunFrames(1);
        // '%.2g' rounds float noise away, so 0.2f prints as 0.2.
        Assert.Equal(expected, lua.CheckVariable("string.format('%.2g', obj.checkAxis('Analog X', 0.2))"));
    }

    [Theory]
    [InlineData(0, 0, "true")]
    [InlineData(1920, 1080, "true")]
    [InlineData(-1, 500, "false")]
    [InlineData(500, 1081, "false")]
    public void MouseOnScreenCountsBothEdges(float x, float y, string expected)
    {
        RunLUA lua = Obj("");
        Input.mousePosition = new Vector3(x, y, 0);
        // Both edges count as on screen: 0,0 and 1920,1080 are inside, -1 and 1081 are not.
        Assert.Equal(expected, Get(lua, "obj.mouseOnScreen()"));
    }

    [Fact]
    public void Mouse3DPointHitsTheLayerUnderTheCursor()
    {
        MainCamera(Vector3.zero);
        Box("wall", new Vector3(0, 0, 10), 2f);
        Box("water", new Vector3(0, 0, 5)).gameObject.layer = 4;
        Input.mousePosition = new Vector3(960, 540, 0);
        RunLUA lua = Obj("r = obj.Mouse3DPoint('Default') .. ' ' .. obj.Mouse3DPoint('Water') .. ' [' .. obj.Mouse3DPoint('UI') .. ']'");
        // The camera at the origin looks along +z. The wall's size of 2 at z 10 puts its face at
        // 9, the water box on layer 4 (Water) faces the camera at 4.5, and nothing sits on UI.
        Assert.Equal("0,0,9 0,0,4.5 []", Run(lua));
    }

    [Fact]
    public void TriggerClicksOnlyWhenSwitchedOnAndOncePerPress()
    {
        MainCamera(Vector3.zero).gameObject.AddComponent<TriggerClickUI>();
        RunLUA button = Obj("clicks = clicks or '' function onClick(code) clicks = clicks .. code end", typeof(BoxCollider));
        button.transform.position = new Vector3(0, 0, 10);
        // on is nil at first, so trigger clicks start switched off.
        RunLUA level = Obj("obj.setGamepadTriggerClicks(on == true) r = obj.gamepadTriggerClicks()");
        Input.SetAxis("Right Trigger", 1f);
        EngineLoop.RunFrames(3);
        Assert.Equal("false", Get(level, "r"));
        Assert.Equal("", button.CheckVariable("clicks"));

        level.RunFunction("on = true");
        level.RunScript = true;
        EngineLoop.RunFrames(3);
        Input.SetAxis("Right Trigger", 0f);
        Input.SetAxis("Left Trigger", 0.9f);
        EngineLoop.RunFrames(3);
        Assert.Equal("true", Get(level, "r"));
        // Once switched on, the right trigger, held from before, clicks once and then the left
        // trigger clicks once. Each press gives one code despite being held three frames, giving 6
        // then 5.
        Assert.Equal("65", button.CheckVariable("clicks"));
    }

    [Fact]
    public void TriggerClicksFromThePlayersRigReachTheScriptAtTheScreenCentre()
    {
        SaveLevel("demo");
        Play("demo", frames: 2);
        RunLUA button = Obj("obj.setGamepadTriggerClicks(true) clicks = '' function onClick(code) clicks = clicks .. code end", typeof(BoxCollider));
        button.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 10;
        EngineLoop.RunFrames(1);
        Input.SetAxis("Right Trigger", 1f);
        EngineLoop.RunFrames(2);
        // The played level's rig supplies the main camera, and a right-trigger click at the screen
        // centre reaches the button as 6.
        Assert.Equal(("PlayerCam", "6"), (Camera.main.name, button.CheckVariable("clicks")));
    }
}
