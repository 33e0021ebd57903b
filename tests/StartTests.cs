using System;
using System.IO;
using LE_LevelEditor;
using LE_LevelEditor.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start (host/): its scenes, and the program run as a person starts it with "forcelevel NAME".
public class StartTests : GameTest
{
    const string Script = "obj.setDebugMode(true) obj.debugLog('box ran')";

    // "demo" saved through the editor scene as its Save button does: a turned start marker and a scripted box.
    void SaveDemoLevel()
    {
        Host.Scenes.Register();
        SceneManager.LoadScene("MainScene");
        EngineLoop.RunFrames(1);
        LevelHandler.EditorSaveLevel = "demo";
        LE_Object start = LE_LevelEditorMain.Instance.PlaceObject("", new Vector3(5, 0, 2), Quaternion.Euler(0, 90, 90));
        start.NameProperty = "PlayerStartPosition";
        LE_Object box = LE_LevelEditorMain.Instance.PlaceObject("", new Vector3(0, 0, 8), Quaternion.identity);
        box.NameProperty = "Box";
        box.ScriptProperty = Script;
        box.RunScriptProperty = true;
        GameObject.Find("Canvas/Toolbar/Save").GetComponent<Button>().onClick.Invoke();
        Assert.True(File.Exists(Path.Combine(DataDir, "demo.txt")));
    }

    [Fact]
    public void ForceLevelFromTheCommandLinePlaysTheSavedLevel()
    {
        SaveDemoLevel();
        // The built start, copied where no folder name holds "editor" or "vr" (RealGame reads the program path too).
        string run = Path.Combine(Path.GetTempPath(), "start_" + Guid.NewGuid().ToString("N")), bin = Path.Combine(run, "bin");
        Directory.CreateDirectory(bin);
        Directory.CreateDirectory(Path.Combine(run, "StreamingAssets"));
        File.Copy(Path.Combine(DataDir, "demo.txt"), Path.Combine(run, "StreamingAssets", "demo.txt"));
        try
        {
            string output = RunHost(bin, run, 60, null, null, "forcelevel", "demo");
            Assert.Contains("[Box] box ran", output);
            Assert.DoesNotContain(output.Split('\n'), l => l.StartsWith("Exception: ") || l.StartsWith("Error: "));
            Assert.Equal(new[] { "demo" }, File.ReadAllLines(Path.Combine(run, "StreamingAssets", "_savedLevelFileNames.txt")));
        }
        finally
        {
            Directory.Delete(run, true);
        }
    }
}
