/*
 * Runs scripts through RunLUA's lifecycle: the first-frame run, the timed rerun, the per-frame
 * tick, destruction, and global messages between objects. Objects are built through Lua1Base with
 * a main camera present, the engine advances in fixed steps, and variables are read back from each
 * script.
 */
using UnityEngine;
using Xunit;

// Shared by the lua1 tests: a main camera and named level objects.
public abstract class Lua1Base : LuaTest
{
    // Every scene has a main camera; the floating text of each RunLUA turns to it.
    protected Lua1Base() => new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";

    // A level object whose script runs on its first frame.
    protected static RunLUA Lua(string name, string script, bool run = true)
    {
        RunLUA lua = Add<RunLUA>(name);
        lua.script = script;
        lua.RunScript = run;
        return lua;
    }
}

public class LuaRunTests : Lua1Base
{
    [Fact]
    public void ScriptRunsOnceOnItsFirstFrame()
    {
        // obj.firstRun() is true during the first run, and the firstRun field is false afterwards.
        RunLUA lua = Lua("door", "runs = (runs or 0) + 1 first = obj.firstRun()");
        // A script that starts with the "--!LAST" line still runs only once.
        RunLUA last = Lua("late", "--!LAST\nruns = (runs or 0) + 1");
        EngineLoop.RunFrames(5);
        Assert.Equal(("1", "1"), (lua.CheckVariable("runs"), last.CheckVariable("runs")));
        Assert.Equal("true", Get(lua, "first"));
        Assert.False(lua.firstRun);
    }

    [Fact]
    public void ScriptRunsAgainEveryInterval()
    {
        // RunScript is false, so only the interval runs the script. At 0.02 s a frame, 20 frames
        // reach 0.4 s (no run), 30 frames reach 0.6 s (1 run) and 60 frames reach 1.2 s (2 runs).
        RunLUA lua = Lua("clock", "runs = (runs or 0) + 1", false);
        lua.RunEveryInterval = true;
        lua.RunInterval = 0.5f;
        EngineLoop.RunFrames(20);
        Assert.Equal("nil", Get(lua, "runs"));
        EngineLoop.RunFrames(10);
        Assert.Equal("1", lua.CheckVariable("runs"));
        EngineLoop.RunFrames(30);
        Assert.Equal("2", lua.CheckVariable("runs"));
    }

    [Fact]
    public void OnFrameTickIsCalledEveryFrameWithDeltaTime()
    {
        // Five frames give five ticks, and dt is the fixed step of 0.02.
        RunLUA lua = Lua("ticker", "ticks = 0 function onFrameTick(dt) ticks = ticks + 1 last = dt end");
        EngineLoop.RunFrames(5);
        Assert.Equal("5", lua.CheckVariable("ticks"));
        Assert.Equal("0.02", lua.CheckVariable("string.format('%.2f', last)"));
    }

    [Fact]
    public void OnDestroyIsCalledWhenTheObjectGoes()
    {
        // The counter lives in LevelHandler's globals, so it survives the object's destruction.
        RunLUA lua = Lua("crate", "function onDestroy() obj.setGlobalInt('gone', obj.globalInt('gone') + 1) end");
        EngineLoop.RunFrames(1);
        Object.Destroy(lua.gameObject);
        EngineLoop.RunFrames(1);
        // Called from OnDisable and again from OnDestroy.
        Assert.Equal(2, LevelHandler.getInt("gone"));
    }

    [Fact]
    public void OnGlobalMessageReachesOtherScriptsAndTheSenderOnlyWhenAsked()
    {
        string hook = "function onGlobalMessage(d) got = (got or '') .. d end ";
        RunLUA listener = Lua("listener", hook);
        // The sender starts idle so that the listener has already defined its hook. The true
        // argument makes the sender receive 'b' as well.
        RunLUA sender = Lua("sender", hook + "obj.sendGlobalMessage('a') obj.sendGlobalMessage('b', true)", false);
        EngineLoop.RunFrames(1);
        sender.RunScript = true;
        EngineLoop.RunFrames(1);
        Assert.Equal("ab", listener.CheckVariable("got"));
        Assert.Equal("b", sender.CheckVariable("got"));
    }
}
