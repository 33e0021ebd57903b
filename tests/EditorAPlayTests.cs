/*
 * Drives the editor through its toolbar to check playing and exporting a level. Play is blocked by
 * a popup until the level is saved after its last change and has a player start; only then does a
 * loading state lead from the editor scene to the game scene. Export copies the saved level, its
 * thumbnail and the resources its script names into a new folder, then opens that folder. Frame
 * counts decide when scene switches are checked.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Editor jobs 4-5: play the saved level; export it with its resources.
public class EditorAPlayTests : EditorTest
{
    [Fact]
    public void PlayIsRefusedUntilTheLevelIsSavedAfterTheLastChangeAndHasAStartMarker()
    {
        OpenEditor("p");
        Place("Box", Vector3.zero, BoxScript);
        EngineLoop.RunFrames(1);
        Click("Toolbar/Play");
        // The box was placed but never saved, so play stops at the unsaved-changes popup.
        Assert.Equal((true, "Unsaved Changes!"), (Popup.IsShown, Popup.Title));
        Click("Toolbar/Save");
        Click("Toolbar/Play");
        // Saving clears that popup, but without a player start position play is refused again.
        Assert.Equal("Game logic objects missing!", Popup.Title);
        Assert.Contains("player start position", Popup.Body);
        Place("PlayerStartPosition", Vector3.one);
        EngineLoop.RunFrames(1);
        Click("Toolbar/Save");
        // Moving an object after the save counts as a new change, so the next play is refused
        // without starting to load, and the editor scene stays active.
        Level("Box").transform.position = Vector3.up;
        EngineLoop.RunFrames(1);
        Popup.Hide();
        Click("Toolbar/Play");
        Assert.Equal((true, "Unsaved Changes!", false), (Popup.IsShown, Popup.Title, Loading));
        EngineLoop.RunFrames(20);
        Assert.Equal("MainScene", ActiveScene);
    }

    [Theory]
    [InlineData(false, "RunScene", "Player")]
    [InlineData(true, "VRScene", "OVRPlayerController")]
    public void PlayShowsLoadingThenRunsTheGameSceneAfterAThirdOfASecond(bool vr, string scene, string rig)
    {
        OpenEditor("p");
        SaveLevel("p");
        LevelHandler.WasVR = vr;
        Click("Toolbar/Play");
        Assert.Equal((true, false), (Loading, Popup.IsShown));
        // After 13 frames the scene has not switched yet; by frame 17 the game scene chosen by
        // WasVR is active with its rig, and three frames later the box's script has logged.
        EngineLoop.RunFrames(13);
        Assert.Equal("MainScene", ActiveScene);
        EngineLoop.RunFrames(4);
        Assert.Equal(scene, ActiveScene);
        Assert.NotNull(GameObject.Find(rig));
        EngineLoop.RunFrames(3);
        Assert.Contains("[Box] box ran", Log);
    }
}

public class EditorAExportTests : EditorTest
{
    static InputField ExportPath => GameObject.Find("Canvas/ExportScreen/ExportPath").GetComponent<InputField>();

    [Fact]
    public void ExportCopiesTheSavedLevelItsThumbnailFolderAndEveryResourceItsScriptsName()
    {
        OpenEditor("ex");
        Click("Toolbar/ExportLevel");
        Assert.Equal("Unsaved Changes!", Popup.Title);
        // Only the files reached from the script's calls, the level thumbnail and the level folder
        // end up in the export; the .meta file and the web URL do not.
        foreach (string f in new[] { "ex.png", "ex/tex.png", "ex/tex.png.meta", "sky.png", "GLTF/car.gltf", "GLTF/car/car.bin", "PBR/wood.jpg", "XML/quiz.xml" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(DataDir, f)));
            File.WriteAllText(Path.Combine(DataDir, f), f);
        }
        SaveLevel("ex", script: "obj.setSkybox(\"sky.png\") obj.loadGLTF('car.gltf') obj.setPBR(\"wood.jpg\") obj.loadXML('quiz.xml') obj.loadWebText('http://a.example/web.png', 'w')");
        Click("Toolbar/ExportLevel");
        string dir = ExportPath.text;
        Assert.StartsWith(Path.Combine(DataDir, "Export", "ex_"), dir);
        Click("ExportScreen/Export");
        string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
        // Paths are made relative, use forward slashes and are sorted ordinally, so the comparison
        // does not depend on the platform or on listing order.
        for (int i = 0; i < files.Length; i++) files[i] = Path.GetRelativePath(dir, files[i]).Replace('\\', '/');
        System.Array.Sort(files, System.StringComparer.Ordinal);
        // Resources from any data subfolder are flattened into the level folder, and car.bin comes
        // along with car.gltf from GLTF/car.
        Assert.Equal(new[] { "ex.png", "ex.txt", "ex/car.bin", "ex/car.gltf", "ex/quiz.xml", "ex/sky.png", "ex/tex.png", "ex/wood.jpg" }, files);
        Assert.Equal(File.ReadAllText(Path.Combine(DataDir, "ex.txt")), File.ReadAllText(Path.Combine(dir, "ex.txt")));
        Assert.Equal("GLTF/car/car.bin", File.ReadAllText(Path.Combine(dir, "ex", "car.bin")));
        Assert.Null(GameObject.Find("Canvas/ExportScreen"));
        Assert.Contains("OpenURL: file://" + dir, Log);
    }

    [Fact]
    public void ExportIntoAFolderThatCannotBeMadeShowsUnableToExport()
    {
        OpenEditor("ex");
        SaveLevel("ex");
        Click("Toolbar/ExportLevel");
        // The export path points at an existing file, so no folder can be created there.
        ExportPath.text = Path.Combine(DataDir, "ex.txt");
        Click("ExportScreen/Export");
        Assert.Equal((true, "Unable to export!"), (Popup.IsShown, Popup.Title));
        Assert.Null(GameObject.Find("Canvas/ExportScreen"));
    }
}
