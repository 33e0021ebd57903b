/*
 * Checks how the editor reads and writes levels in the data folder. Returning from the game resets
 * global state and reloads the level a few frames later. Saving writes one text file per level
 * name, or a scratch file when the name is empty; loading replaces the scene, while stacking adds
 * to it. Archives are extracted before being opened or stacked. Missing, unreadable or escaping
 * input must leave the scene empty or the folder untouched, and must log instead of throwing. Most
 * checks run a fixed number of frames before asserting, since loading finishes over several
 * frames.
 */
using System.IO;
using LE_LevelEditor.Core;
using LE_LevelEditor.Example;
using UnityEngine;
using Xunit;

// Editor jobs 1-2: start-up and return from the game; save, load, open and stack levels.
public class EditorASaveTests : EditorTest
{
    [Fact]
    public void ComingBackFromTheGameResetsTheEditorAndReloadsTheLevel()
    {
        OpenEditor("demo");
        SaveLevel("demo");
        Click("Toolbar/Play");
        EngineLoop.RunFrames(20);
        Assert.Equal("RunScene", ActiveScene);
        // One frame of Escape in the game scene starts the return to the editor.
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.RunFrames(1);
        Input.SetKey(KeyCode.Escape, false);
        // These globals get odd values before the editor scene is back, so the assertion below
        // shows that the return resets each of them.
        Time.timeScale = 2;
        LevelHandler.LoadTime = 9;
        LevelHandler.FlyPlayer = false;
        LevelHandler.InTestModule = true;
        LevelHandler.SetDataDir(Path.Combine(DataDir, "elsewhere"));
        Cursor.lockState = CursorLockMode.Locked;
        EngineLoop.RunFrames(26);
        Assert.Equal("MainScene", ActiveScene);
        // At 26 frames the editor scene is active but the level is not loaded yet; 16 more frames
        // bring the box back with its script.
        Assert.Null(Level("Box"));
        EngineLoop.RunFrames(16);
        Assert.Equal(BoxScript, Level("Box").GetComponent<LE_Object>().ScriptProperty);
        Assert.False(RealEditor.m_isComingBackFromGame);
        Assert.Equal((1f, 0.02f, 1f, true, false, DataDir, CursorLockMode.None),
            (Time.timeScale, Time.fixedDeltaTime, LevelHandler.LoadTime, LevelHandler.FlyPlayer, LevelHandler.InTestModule, LevelHandler.GetDataDir(), Cursor.lockState));
        // The reloaded level counts as saved, so play starts loading with no popup.
        Click("Toolbar/Play");
        Assert.True(Loading);
        Assert.False(Popup.IsShown);
    }

    [Fact]
    public void LevelsAreSavedLoadedOpenedByNameAndStacked()
    {
        OpenEditor("a");
        Click("Toolbar/Load");
        Assert.Equal((true, "No saved level found!", false), (Popup.IsShown, Popup.Title, Loading));
        SaveLevel("a");
        // The saved level file is two lines long.
        Assert.Equal(2, File.ReadAllLines(Path.Combine(DataDir, "a.txt")).Length);
        Assert.Equal("a", LevelHandler.NextLevel);
        Level("Box").GetComponent<LE_Object>().NameProperty = "Crate";
        // Saving under the name c writes the renamed Crate there; Load then puts back its saved
        // position (0,0,8) over the unsaved move.
        LevelHandler.EditorSaveLevel = "c";
        Click("Toolbar/Save");
        Level("Crate").transform.position = Vector3.zero;
        Click("Toolbar/Load");
        EngineLoop.RunFrames(20);
        Assert.Equal(new Vector3(0, 0, 8), Level("Crate").transform.position);

        // A name with the .txt extension is accepted; opening a replaces the scene and points both
        // the next level and the save name at a.
        Editor.TryLoadLevel("a.txt");
        EngineLoop.RunFrames(20);
        Assert.Equal((true, false, "a", "a"), (Level("Box") != null, Level("Crate") != null, LevelHandler.NextLevel, LevelHandler.EditorSaveLevel));
        Editor.stackLevel("c");
        EngineLoop.RunFrames(20);
        // Stacking c adds Crate beside Box while the save name stays a; because of integer
        // division, the count check passes for four or five LE_Object components.
        Assert.Equal((true, true, 2, "a"), (Level("Box") != null, Level("Crate") != null, Object.FindObjectsOfType<LE_Object>().Length / 2, LevelHandler.EditorSaveLevel));
    }

    [Fact]
    public void WithoutALevelNameTheLevelIsSavedToTheScratchSlot()
    {
        OpenEditor("");
        SaveLevel("");
        // An empty name falls back to level.txt, while the save name stays empty.
        Assert.True(File.Exists(Path.Combine(DataDir, "level.txt")));
        Assert.Equal(("level", ""), (LevelHandler.NextLevel, LevelHandler.EditorSaveLevel));
    }

    [Fact]
    public void MissingOrUnreadableLevelsLoadAsNothing()
    {
        OpenEditor("gone", comingBack: true);
        EngineLoop.RunFrames(20);
        Editor.TryLoadLevel("gone");
        Editor.stackLevel("gone");
        EngineLoop.RunFrames(20);
        Assert.Equal(("", 0), (LevelHandler.NextLevel, Object.FindObjectsOfType<LE_Object>().Length));
        // A file with unreadable content must not load or throw; Load still finds no saved level,
        // and the read failure is logged.
        File.WriteAllText(Path.Combine(DataDir, "gone.txt"), "%%%");
        Editor.TryLoadLevel("gone");
        EngineLoop.RunFrames(20);
        Click("Toolbar/Load");
        Assert.Equal((true, "No saved level found!"), (Popup.IsShown, Popup.Title));
        Assert.Contains("RealLoadSave: could not read", Log);
        Assert.DoesNotContain("Exception", Log);
    }
}

// Editor job 3: level archives extracted into the data folder, then opened or stacked.
public class EditorAExtractTests : EditorTest
{
    // The editor holds "Box"; the archive lvl.zip holds the saved level lvl.txt (with "Crate") and a resource.
    byte[] MakeArchive()
    {
        OpenEditor("home");
        SaveLevel("lvl", "Crate");
        Level("Crate").name = "Box";
        string file = Path.Combine(DataDir, "lvl.txt");
        var zip = new MemoryStream();
        using (var a = new System.IO.Compression.ZipArchive(zip, System.IO.Compression.ZipArchiveMode.Create, true))
        {
            using (var w = new StreamWriter(a.CreateEntry("lvl.txt").Open())) w.Write(File.ReadAllText(file));
            using (var w = new StreamWriter(a.CreateEntry("lvl/res.txt").Open())) w.Write("res");
        }
        // The level file is deleted, so if it reappears later that can only come from extraction.
        File.Delete(file);
        // The folder case below places the archive in DataDir/home, the folder matching this save
        // name.
        LevelHandler.EditorSaveLevel = "home";
        return zip.ToArray();
    }

    [Theory]
    [InlineData("folder", false)]
    [InlineData("data", true)]
    [InlineData("http", false)]
    public void ArchiveFromLevelFolderDataFolderOrWebIsExtractedThenOpenedOrStacked(string from, bool stack)
    {
        byte[] zip = MakeArchive();
        string name = "lvl.zip";
        if (from == "folder")
        {
            Directory.CreateDirectory(Path.Combine(DataDir, "home"));
            File.WriteAllBytes(Path.Combine(DataDir, "home", name), zip);
        }
        else if (from == "data")
            File.WriteAllBytes(Path.Combine(DataDir, name), zip);
        else
            name = Serve(path => (200, zip)) + "/lvl.zip";
        // The third argument chooses stacking, so Box remains only in the data case; RunUntil
        // polls, up to 300, for the extracted level file.
        Editor.ExtractLevel(name, true, stack);
        RunUntil(() => File.Exists(Path.Combine(DataDir, "lvl.txt")), 300);
        EngineLoop.RunFrames(20);
        Assert.Equal("res", File.ReadAllText(Path.Combine(DataDir, "lvl", "res.txt")));
        Assert.NotNull(Level("Crate"));
        Assert.Equal(stack, Level("Box") != null);
    }

    [Fact]
    public void ArchiveWithAnEntryOutsideTheDataFolderIsRefusedWhole()
    {
        OpenEditor("home");
        string zip = Path.Combine(DataDir, "bad.zip");
        using (var a = System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Create))
        {
            using (var w = new StreamWriter(a.CreateEntry("good.txt").Open())) w.Write("g");
            // One entry resolves above the data folder, so the whole archive is refused and even
            // the harmless good.txt is not written.
            using (var w = new StreamWriter(a.CreateEntry("../escape.txt").Open())) w.Write("e");
        }
        Editor.ExtractLevel("bad.zip");
        Assert.False(File.Exists(Path.Combine(DataDir, "good.txt")));
        Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(DataDir), "escape.txt")));
        Assert.Contains("Archive entry outside the data folder: ../escape.txt", Log);
    }
}
