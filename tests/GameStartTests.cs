using System;
using System.IO;
using System.Linq;
using LE_LevelEditor.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Shared by the Game* tests: levels saved as the editor saves them, the game scene as the start (host/) sets it up,
// with LevelHandler's data folder the test's one.
public abstract class GameSceneTest : GameTest
{
    protected GameSceneTest() => LevelHandler.SetDataDir(DataDir);

    protected static object Obj(string name, Vector3 pos, Quaternion rot = default, string script = null, string tag = "Untagged",
        int uid = -1, float scale = 1, float interval = 0, string edName = "")
    {
        if (rot == default) rot = Quaternion.identity;
        return new
        {
            Name = name, Tag = tag, UID = uid, Position = new[] { pos.x, pos.y, pos.z }, Rotation = new[] { rot.x, rot.y, rot.z, rot.w },
            Scale = new[] { scale, scale, scale },
            Lua = script == null ? null : new { Script = script, RunScript = true, RunEveryInterval = interval > 0, RunInterval = interval, EditorName = edName }
        };
    }

    // A scene object by name, active or not.
    protected static GameObject Rig(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>(true).First(t => t.name == name).gameObject;

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static void Close(Vector3 expected, Vector3 actual) => Near(expected, actual, 0.01f);

    // A walking rig where it was put, give or take what gravity pulled it since.
    protected static void Placed(Vector3 expected, Vector3 actual)
    {
        Close(new Vector3(expected.x, 0, expected.z), new Vector3(actual.x, 0, actual.z));
        Assert.InRange(actual.y, expected.y - 0.05f, expected.y);
    }

    protected static void Close(Quaternion expected, Quaternion actual) => Assert.True(Quaternion.Angle(expected, actual) < 0.1f, expected + " != " + actual);

    // Presses a key or mouse button for one frame, then releases it for one frame.
    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.RunFrames(1);
        Input.SetKey(key, false);
        EngineLoop.RunFrames(1);
    }
}

// Job 1 (the start and its switches) and job 2 (playing a level), through the game scene as the start sets it up.
public class GameStartTests : GameSceneTest
{
    // The built start run as a person starts it, its data folder this test's one; returns what it printed.
    // Its own folder holds no switch word: RealGame reads the program path as well.
    string RunStart(params string[] args) => RunHost(Path.Combine(DataDir, "bin"), Path.Combine(DataDir, "bin"), 70, DataDir, Path.Combine(DataDir, "bin"), args);

    string ListFile => Path.Combine(DataDir, "_savedLevelFileNames.txt");

    [Fact]
    public void WithoutSwitchesTheStartListsTheLevelsAndOpensTheEditorAfterASecond()
    {
        foreach (string n in new[] { "demo", "other", "home", "level", "output_log" })
            File.WriteAllText(Path.Combine(DataDir, n + ".txt"), "x");
        File.WriteAllText(ListFile, "stale");
        File.WriteAllText(Path.Combine(DataDir, "notes.md"), "x");
        string output = RunStart();
        Assert.Equal(new[] { "demo", "other" }, File.ReadAllLines(ListFile).OrderBy(s => s));
        // Only the editor's reload on return reads the scratch level: the game scene went before it started.
        Assert.Single(output.Split('\n'), l => l.StartsWith("Error: RealLoadSave: could not read '" + Path.Combine(DataDir, "level.txt")));
    }

    [Fact]
    public void EditorAndVRSwitchesPlayTheLevelInVROnceAndKeepAManualList()
    {
        SaveLevel("level", Obj("PlayerStartPosition", new Vector3(1, 0, 2)),
            Obj("Box", new Vector3(0, 0, 8), script: "obj.setDebugMode(true) obj.debugLog('vr ' .. tostring(obj.isVR()) .. ' ' .. obj.getHandPos('m'))", interval: 1.2f));
        // backbutton and disableshortcut change only the running game's button and keys, out of a child's reach:
        // ReturningToTheEditor... (GamePlayTests) covers what they switch.
        string output = RunStart("editor", "vr", "backbutton", "disableshortcut", "manuallevels");
        // Run at once and again 1.2 s later: still in the VR game scene, the right hand 0.2 right of the rig above the marker.
        Assert.Equal(2, output.Split('\n').Count(l => l == "[Box] vr true 1.2,0.7,2.3"));
        Assert.False(File.Exists(ListFile));
    }

    [Fact]
    public void ReloadedGameSceneSkipsTheSwitches()
    {
        SaveLevel("demo", Obj("PlayerStartPosition", Vector3.zero));
        LevelHandler.ShowBackBtn = true;
        LevelHandler.EditorShortcut = false;
        Play("demo", frames: 60);
        Assert.Equal("RunScene", Scene);
        Assert.False(File.Exists(ListFile));
        Assert.Equal((true, false), (LevelHandler.ShowBackBtn, LevelHandler.EditorShortcut));
    }
}
