using System.IO;
using LE_LevelEditor;
using LE_LevelEditor.Core;
using LE_LevelEditor.Example;
using LE_LevelEditor.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The level save/load contract: the editor's Save (LE core → RealEditor.OnSave → RealLoadSave) and the game's load
// (RealLoadSave → LE_SaveLoad.LoadLevelDataFromByteArray), and what happens when there is nothing (usable) to load.
public class LevelSaveLoadTests : GameTest
{
    /// <summary>
    /// Saves go to the test's data folder, and the scenes are registered so that LoadScene can find
    /// them.
    /// </summary>
    public LevelSaveLoadTests()
    {
        LevelHandler.SetDataDir(DataDir);
        Host.Scenes.Register();
    }

    /// <summary>
    /// One frame lets the loaded scene's objects start.
    /// </summary>
    static void Open(string scene)
    {
        SceneManager.LoadScene(scene);
        EngineLoop.RunFrames(1);
    }

    [Fact]
    public void LevelSavedByTheEditorPlaysBackWithPosesParentsTagsUidsAndScripts()
    {
        // A timer prop: its RunLUA runs every 1.5 s (set on the resource, as the editor's prefabs carry it).
        GameObject prop = new GameObject("Timer");
        // Kept inactive so the resource itself never runs. Placed copies inherit its interval
        // settings.
        prop.SetActive(false);
        RunLUA timer = prop.AddComponent<RunLUA>();
        timer.RunEveryInterval = true;
        timer.RunInterval = 1.5f;
        Resources.Register("Props/Timer", prop);

        Open("MainScene");
        LevelHandler.EditorSaveLevel = "trip";
        LE_LevelEditorMain core = LE_LevelEditorMain.Instance;
        // Two start positions at the same pose: the save keeps one and logs one duplicate removed.
        for (int i = 0; i < 2; i++)
            core.PlaceObject("", new Vector3(5, 0, 2), Quaternion.identity).NameProperty = "PlayerStartPosition";
        LE_Object crate = core.PlaceObject("", new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0));
        crate.transform.localScale = new Vector3(2, 2, 2);
        crate.NameProperty = "Crate";
        crate.TagProperty = "Enemy";
        crate.ScriptProperty = "obj.setDebugMode(true) obj.debugLog('crate ran')";
        crate.RunScriptProperty = true;
        crate.EditorNameProperty = "Boss";
        crate.GetComponent<ObjUID>().myUID = 42;
        LE_Object child = core.PlaceObject("Props/Timer", new Vector3(4, 2, 0), Quaternion.Euler(10, 20, 30));
        // worldPositionStays is true, so the child keeps the world pose captured below, which the
        // load must reproduce.
        child.transform.SetParent(crate.transform, true);
        child.GetComponent<ObjUID>().myUID = 43;
        Vector3 childPos = child.transform.position;
        Quaternion childRot = child.transform.rotation;
        EngineLoop.RunFrames(1);

        GameObject.Find("Canvas/Toolbar/Save").GetComponent<Button>().onClick.Invoke();
        // A save sets NextLevel to the saved level, which is what RunScene then loads.
        Assert.Equal("trip", LevelHandler.NextLevel);
        Assert.Contains("RealLoadSave: saved level 'trip' (1 duplicate objects removed)", Log);

        Open("RunScene");
        EngineLoop.RunFrames(2);
        GameObject root = GameObject.Find("Objects"), c = GameObject.Find("Objects/Crate"), t = GameObject.Find("Objects/Crate/Timer");
        // Only Crate sits directly under Objects, and Timer is nested under it.
        Assert.Equal(1, root.transform.childCount);
        Near(new Vector3(1, 2, 3), c.transform.position);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), c.transform.rotation) < 0.01f);
        Near(new Vector3(2, 2, 2), c.transform.localScale);
        Near(childPos, t.transform.position);
        Assert.True(Quaternion.Angle(childRot, t.transform.rotation) < 0.01f);
        RunLUA cl = c.GetComponent<RunLUA>(), tl = t.GetComponent<RunLUA>();
        Assert.Equal(("Enemy", 42, "Boss", "Untagged", 43), (c.tag, c.GetComponent<ObjUID>().myUID, cl.editorName, t.tag, t.GetComponent<ObjUID>().myUID));
        Assert.Equal((false, true, 1.5f), (cl.RunEveryInterval, tl.RunEveryInterval, tl.RunInterval));
        // The editor's LE_Object component is not carried into play.
        Assert.Null(c.GetComponent<LE_Object>());
        Assert.Contains("[Crate - Boss] crate ran", Log);
        Assert.DoesNotContain("Error:", Log);
    }

    [Fact]
    public void AMissingLevelCallsBackWithNothing()
    {
        RealLoadSave.Init();
        // Seeded with a non-null value, so the null check proves the callback ran and passed null.
        byte[][] got = { new byte[0] };
        LE_ExtensionInterface.Load.Delegate(this, d => got = d, true, "missing.txt");
        Assert.Null(got);
        Assert.Contains("RealLoadSave: no saved level at '" + Path.Combine(DataDir, "missing.txt") + "'", Log);
    }
}
