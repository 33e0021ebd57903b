/*
 * Defines Lua2bTest, the base of the accessory, files, levels and maths tests, followed by the
 * maths and string tests. Lua builds a named, positioned object with a RunLUA component set to run
 * its script, steps the engine the requested number of frames and returns the component. LevelObj
 * shapes one entry of a saved level. Each test runs one script that stores results in globals,
 * which are read back as strings with CheckVariable.
 */
using UnityEngine;
using Xunit;

// Shared by the Lua2* test files: a level object whose script runs through RunLUA.
public abstract class Lua2bTest : LuaTest
{
    // An object whose script runs on its first frame (plus any further frames asked for).
    protected static RunLUA Lua(string script, string name = "obj", int frames = 1, Vector3 pos = default)
    {
        var go = new GameObject(name);
        go.transform.position = pos;
        var lua = go.AddComponent<RunLUA>();
        lua.script = script;
        lua.RunScript = true;
        EngineLoop.RunFrames(frames);
        return lua;
    }

    /// <summary>
    /// Position is a three-float array, and Lua stays null for objects without a script.
    /// </summary>
    protected static object LevelObj(string name, Vector3 pos, string tag = "Untagged", object lua = null) =>
        new { Name = name, Tag = tag, Position = new[] { pos.x, pos.y, pos.z }, Lua = lua };
}

public class Lua2MathsTests : Lua2bTest
{
    [Fact]
    public void ScriptComputesVectorsAnglesAndRounding()
    {
        // Worked values: 1,2,3 scaled by 2 is 2,4,6, and the distance to 3,4,0 is 5. diff
        // subtracts the second point from the first, so 5,5,5 - 1,2,3 = 4,3,2. dirToAngle gives
        // -1, 1 or 0 as its first number is larger than, smaller than or equal to the second.
        var lua = Lua(@"
            s = obj.scaleVector3(1, 2, 3, 2)
            d = obj.distVector3(0, 0, 0, 3, 4, 0)
            diff = obj.diffVector3(5, 5, 5, 1, 2, 3)
            add = obj.addVector3('1,2,3', '1,1,1')
            ang = obj.angToPoint(1, 1, 0, 0)
            deg = obj.radToDeg(ang)
            r = obj.roundToDP(3.14159, 2)
            l = obj.lerpVector('0,0,0', '10,20,30', 0.5)
            q = obj.qarp(0, 10, 0, 0.5)
            lc = obj.lerp(0, 10, -0.5) .. ',' .. obj.lerp(0, 10, 2)
            dir = obj.dirToAngle(20, 10) .. ',' .. obj.dirToAngle(10, 20) .. ',' .. obj.dirToAngle(5, 5)");
        Assert.Equal("2,4,6", lua.CheckVariable("s"));
        Assert.Equal("5", lua.CheckVariable("d"));
        Assert.Equal("4,3,2", lua.CheckVariable("diff"));
        Assert.Equal("2,3,4", lua.CheckVariable("add"));
        Assert.Equal(45.0, double.Parse(lua.CheckVariable("deg")), 3);
        Assert.Equal(3.14, double.Parse(lua.CheckVariable("r")), 5);
        Assert.Equal("5,10,15", lua.CheckVariable("l"));
        Assert.Equal("5", lua.CheckVariable("q"));
        Assert.Equal("5,10", lua.CheckVariable("lc"));
        Assert.Equal("-1,1,0", lua.CheckVariable("dir"));
    }

    [Fact]
    public void StringsSplitJoinAndConvert()
    {
        // split with a number returns that 0-based element, 'b', while getElement counts from 1,
        // so 0 gives empty. '[newline]' becomes Environment.NewLine. A substr past the end and
        // multiplyString by 0 both give empty strings.
        var lua = Lua(@"
            parts = obj.split('a;b;c', ';')
            n = #parts
            second = obj.split('a,b,c', 1)
            el = obj.getElement('a,b,c', 1)
            el0 = obj.getElement('a,b,c', 0)
            rep = obj.replace('x-y', '-', '[newline]')
            sub = obj.substr('abcdef', 2)
            subOut = obj.substr('abc', 2, 5)
            front = obj.divideString('abcdefg', 2)
            back = obj.divideString('abcdefg', -2)
            mult = obj.multiplyString('ab', 3) .. '|' .. obj.multiplyString('ab', 0)
            joined = obj.joinString('a', 'b', 'c')
            v = obj.toVector3(1, 2.5, 3) .. '|' .. obj.toVector2(1, 2) .. '|' .. obj.toColor(1, 0, 0)");
        Assert.Equal("3", lua.CheckVariable("n"));
        Assert.Equal("b", lua.CheckVariable("second"));
        Assert.Equal("a", lua.CheckVariable("el"));
        Assert.Equal("", lua.CheckVariable("el0"));
        Assert.Equal("x" + System.Environment.NewLine + "y", lua.CheckVariable("rep"));
        Assert.Equal("cdef", lua.CheckVariable("sub"));
        Assert.Equal("", lua.CheckVariable("subOut"));
        Assert.Equal("abcd", lua.CheckVariable("front"));
        Assert.Equal("defg", lua.CheckVariable("back"));
        Assert.Equal("ababab|", lua.CheckVariable("mult"));
        Assert.Equal("abc", lua.CheckVariable("joined"));
        Assert.Equal("1,2.5,3|1,2|1,0,0,1", lua.CheckVariable("v"));
    }

    [Fact]
    public void NullMarkersNoiseAndRandomness()
    {
        // '' and -1 count as null but -1.5 does not. Fifty draws check that random with true stays
        // whole within 1 to 4 and that pick returns one of the listed items.
        var lua = Lua(@"
            nulls = tostring(obj.isNull('')) .. tostring(obj.isNull(-1)) .. tostring(obj.isNull(-1.5)) .. tostring(obj.notNull('x'))
            n = obj.noise2D(0.3, 0.7)
            ok = true
            for i = 1, 50 do
                local r = obj.random(1, 4, true)
                if r < 1 or r > 4 or r ~= math.floor(r) then ok = false end
                local p = obj.pick('x,y,z')
                if p ~= 'x' and p ~= 'y' and p ~= 'z' then ok = false end
            end");
        Assert.Equal("truetruefalsetrue", lua.CheckVariable("nulls"));
        double n = double.Parse(lua.CheckVariable("n"));
        Assert.InRange(n, -1, 1);
        Assert.NotEqual(0, n);
        Assert.Equal("true", lua.CheckVariable("tostring(ok)"));
    }
}
