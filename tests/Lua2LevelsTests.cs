/*
 * Covers a script's level-flow calls: changing level, unpacking level archives from the data
 * folder or a local server, load timing, the class level order from the XM database, quitting and
 * asset-bundle levels. Most tests save small levels and play one whose Ctl script runs on load.
 * They then check what sits under Objects and which level LevelHandler names next.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Lua2LevelsTests : Lua2bTest
{
    /// <summary>
    /// Start marker placed in every saved level.
    /// </summary>
    static readonly object Start = LevelObj("PlayerStartPosition", Vector3.zero);

    // Plays "first": a start marker and "Ctl" running the script once it has loaded.
    void PlayFirst(string script, int frames = 4)
    {
        SaveLevel("first", Start, LevelObj("Ctl", Vector3.zero, lua: new { Script = script, RunScript = true }));
        Play("first", frames);
    }

    static bool Has(string name) => GameObject.Find("Objects/" + name) != null;

    [Fact]
    public void GoLevelPlaysTheNamedLevelInAFreshGameScene()
    {
        SaveLevel("second", Start, LevelObj("Second", Vector3.zero));
        PlayFirst("obj.GoLevel('second')");
        Assert.Equal(("second", "second"), (LevelHandler.NextLevel, LevelHandler.EditorSaveLevel));
        Assert.Equal("RunScene", SceneManager.GetActiveScene().name);
        Assert.True(Has("Second"));
        // A fresh RunScene means the first level's Ctl is gone.
        Assert.False(Has("Ctl"));
    }

    [Fact]
    public void GoLevelOutsideAGameOnlyNamesTheLevel()
    {
        Host.Scenes.Register();
        // With no game scene, GoLevel only records the names; the active scene and obj stay.
        Lua("obj.GoLevel('second')", frames: 2);
        Assert.Equal(("second", "second"), (LevelHandler.NextLevel, LevelHandler.EditorSaveLevel));
        Assert.NotEqual("RunScene", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("obj"));
    }

    void Zip(string name, params (string entry, string text)[] entries)
    {
        using ZipArchive zip = ZipFile.Open(Path.Combine(DataDir, name), ZipArchiveMode.Create);
        // Each writer is disposed before the next entry is created, and disposing the archive at
        // the end writes it out.
        foreach (var (entry, text) in entries)
        {
            using var w = new StreamWriter(zip.CreateEntry(entry).Open());
            w.Write(text);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DownloadZipExtractsALevelArchiveThenPlaysOrStacksIt(bool stack)
    {
        Zip("zipped.zip", ("zipped.txt", LevelFile(LevelObj("FromZip", Vector3.zero))), ("zipped/notes.txt", "x"));
        PlayFirst("obj.downloadZip('zipped.zip', true, " + stack.ToString().ToLower() + ")");
        Assert.True(File.Exists(Path.Combine(DataDir, "zipped", "notes.txt")));
        Assert.True(Has("FromZip"));
        Assert.Equal(stack, Has("Ctl"));
        // Unstacked, the archive's level replaces first and becomes next. Stacked, it loads beside
        // Ctl and first stays next.
        Assert.Equal(stack ? "first" : "zipped", LevelHandler.NextLevel);
    }

    [Fact]
    public void ALevelArchiveFromAServerIsStackedOnceDownloaded()
    {
        Zip("pack.bin", ("remote.txt", LevelFile(LevelObj("FromWeb", Vector3.zero))));
        byte[] zip = File.ReadAllBytes(Path.Combine(DataDir, "pack.bin"));
        string url = Serve(path => path == "/remote.zip" ? (200, zip) : (404, new byte[0]));
        PlayFirst("obj.downloadZip('" + url + "/remote.zip', true, true)", 3);
        // The download completes over several frames.
        RunUntil(() => Has("FromWeb"));
        Assert.True(Has("FromWeb") && Has("Ctl"));
        Assert.True(File.Exists(Path.Combine(DataDir, "remote.txt")));
    }

    [Fact]
    public void AnArchiveWithAnEntryOutsideTheDataFolderIsNotExtracted()
    {
        string outside = Path.Combine(Path.GetDirectoryName(DataDir), Path.GetFileName(DataDir) + "_zip.txt");
        Zip("evil.zip", ("evil.txt", LevelFile(LevelObj("Evil", Vector3.zero))), ("../" + Path.GetFileName(outside), "x"));
        // The entry that climbs out of the data folder is expected to stop extraction entirely, so
        // even evil.txt is absent. The second call fails because notes.txt is not a .zip.
        PlayFirst("obj.downloadZip('evil.zip', true) obj.downloadZip('notes.txt', true)");
        Assert.False(File.Exists(outside));
        Assert.False(File.Exists(Path.Combine(DataDir, "evil.txt")));
        Assert.True(Has("Ctl") && !Has("Evil"));
        Assert.Contains("[Ctl] Level name cannot be blank and must be in a .zip format!", Log);
    }

    [Fact]
    public void TheLevelCountsAsLoadedOnceTheLoadTimeHasPassed()
    {
        PlayFirst("obj.SetLoadTime(0.2) before = obj.LevelLoaded()", 3);
        RunLUA ctl = GameObject.Find("Objects/Ctl").GetComponent<RunLUA>();
        Assert.Equal("false", ctl.CheckVariable("tostring(before)"));
        EngineLoop.RunFrames(12);
        // 0.2 seconds must pass: LevelLoaded is false when the script ran and true twelve frames
        // later.
        Assert.Equal("true", ctl.CheckVariable("tostring(obj.LevelLoaded())"));
        Assert.Null(GameObject.Find("Canvas/LoadScreen"));
    }

    [Fact]
    public void NextAndLastLevelFollowTheUsersClassLevels()
    {
        var db = new XMDB();
        db.users.Add(new XMUser { testID = "t1", name = "ann", className = "c1", currentLevel = "a" });
        db.classes.Add(new XMClass { name = "c1", levels = { "a", "b" } });
        LevelHandler.SetXMDB(db);
        LevelHandler.SetTestID("t1");
        LevelHandler.SetLevel(0);
        SaveLevel("a", Start, LevelObj("InA", Vector3.zero, lua: new { Script = "obj.goNextLevel()", RunScript = true }));
        // Trace: a goes next to b, and b's first visit sets back to 1 and returns to a. a goes
        // next to b again, and b then goes next past the class's last level. So NextLevel becomes
        // xmlogin while currentLevel stays b and is saved to database.xml.
        SaveLevel("b", Start, LevelObj("InB", Vector3.zero, lua: new { Script = "if obj.globalInt('back') == 0 then obj.setGlobalInt('back', 1) obj.goLastLevel() else obj.goNextLevel() end", RunScript = true }));
        Play("a", 3);
        Assert.Equal(("b", "b"), (LevelHandler.NextLevel, db.users[0].currentLevel));
        Assert.True(Has("InB"));
        EngineLoop.RunFrames(2);
        Assert.Equal(("a", "a"), (LevelHandler.NextLevel, db.users[0].currentLevel));
        Assert.True(Has("InA"));
        EngineLoop.RunFrames(4);
        Assert.Equal(("xmlogin", "b"), (LevelHandler.NextLevel, db.users[0].currentLevel));
        Assert.Contains("<CurrentLevel>b</CurrentLevel>", File.ReadAllText(Path.Combine(DataDir, "XML", "database.xml")));
    }

    [Fact]
    public void QuitAppEndsTheLoop()
    {
        Lua("obj.quitApp()");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void AssetBundleLevelsNeedAReadableBundle()
    {
        File.WriteAllText(Path.Combine(DataDir, "levels.bundle"), "not a bundle");
        PlayFirst("names = obj.GetAssetLevels('levels.bundle') .. '|' .. obj.GetAssetLevels('') obj.GoAssetLevel('levels.bundle', 'first')", 3);
        // A file that is not a bundle lists nothing for either call, so the join gives |.
        Assert.Equal("|", GameObject.Find("Objects/Ctl").GetComponent<RunLUA>().CheckVariable("names"));
        EngineLoop.RunFrames(2);
        // The failed GoAssetLevel leaves the current level in place.
        Assert.True(Has("Ctl"));
    }
}
