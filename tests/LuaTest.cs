using System;
using UnityEngine;

// Shared by the Lua1 and Lua2 tests: level objects whose scripts run through RunLUA, with debug output on.
public abstract class LuaTest : GameTest
{
    protected LuaTest()
    {
        LevelHandler.SetDataDir(DataDir);
        LevelHandler.DoDebug = true;
    }

    // A level object named "self" with the given components (added first, as a level's object carries them) whose script runs on its first frame.
    protected static RunLUA Obj(string script, params Type[] parts)
    {
        var go = new GameObject("self");
        foreach (Type t in parts) go.AddComponent(t);
        RunLUA lua = go.AddComponent<RunLUA>();
        lua.script = script;
        lua.RunScript = true;
        return lua;
    }

    // Runs the script (on "self") or the object for the given frames and returns the Lua global r as text.
    protected static string Run(string script, int frames = 1) => Run(Obj(script), frames);

    protected static string Run(RunLUA lua, int frames = 1)
    {
        EngineLoop.RunFrames(frames);
        return Get(lua, "r");
    }

    // A Lua expression read back as text (booleans and nil too).
    protected static string Get(RunLUA lua, string expr) => lua.CheckVariable("tostring(" + expr + ")");

    // The object runs a new script for the given frames.
    protected static void Rerun(RunLUA lua, string script, int frames = 1)
    {
        lua.script = script;
        lua.RunScript = true;
        EngineLoop.RunFrames(frames);
    }
}
