/*
 * Exercises a script's text-file, listing and encoding calls against the data folder, checking
 * results both on disk and in Lua globals. Paths that resolve outside the data folder are refused.
 * A level sub-folder named by EditorSaveLevel is searched first. Web loads finish later and write
 * into LevelHandler's stored strings.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class Lua2FilesTests : Lua2bTest
{
    [Fact]
    public void ScriptSavesLoadsAndListsTextFilesInTheDataFolder()
    {
        // The blank line reaches disk, but loadTextLines is expected to skip it and join the rest
        // with commas. The final true appends rather than overwrites.
        var lua = Lua(@"
            obj.saveTextLines({'first', '', 'second'}, 'notes.txt')
            obj.saveTextLine('third', 'notes.txt', true)
            one = obj.loadTextLine('notes.txt')
            all = obj.loadTextLines('notes.txt')
            files = obj.listFiles('', '*.txt')
            b64 = obj.toBase64('héllo')
            back = obj.base64ToString(b64)
            utf = obj.byteUTF8ToString(obj.stringToUTF8('ünï'))");
        Assert.Equal(new[] { "first", "", "second", "third" }, File.ReadAllLines(Path.Combine(DataDir, "notes.txt")));
        Assert.Equal("first", lua.CheckVariable("one"));
        Assert.Equal("first,second,third", lua.CheckVariable("all"));
        Assert.Equal("notes.txt", lua.CheckVariable("files"));
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("héllo")), lua.CheckVariable("b64"));
        Assert.Equal("héllo", lua.CheckVariable("back"));
        Assert.Equal("ünï", lua.CheckVariable("utf"));
    }

    [Fact]
    public void PathsOutsideTheDataFolderAreRefusedAndTheLevelFolderComesFirst()
    {
        // A sibling of the data folder, named from the folder's own name, so it lies just outside
        // it.
        string outside = Path.Combine(Path.GetDirectoryName(DataDir), Path.GetFileName(DataDir) + "_x.txt");
        File.WriteAllText(Path.Combine(DataDir, "root.txt"), "r");
        Directory.CreateDirectory(Path.Combine(DataDir, "lvl"));
        File.WriteAllText(Path.Combine(DataDir, "lvl", "inlevel.txt"), "l");
        LevelHandler.EditorSaveLevel = "lvl";
        // Saving through ../ is refused. A read that climbs out and back in is accepted, while one
        // that stays outside reads empty. Listing '' searches lvl, and listing above it falls back
        // to the data folder root.
        var lua = Lua(@"
            obj.saveTextLine('bad', '../" + Path.GetFileName(outside) + @"')
            read = obj.loadTextLine('../" + Path.GetFileName(DataDir) + @"/root.txt') .. '|' .. obj.loadTextLine('../../etc/hostname')
            inLevel = obj.listFiles('', '*.txt')
            escaped = obj.listFiles('../..', '*.txt')");
        Assert.False(File.Exists(outside));
        Assert.Contains("File is outside the data folder: ../" + Path.GetFileName(outside), Log);
        Assert.Equal("r|", lua.CheckVariable("read"));
        Assert.Equal("inlevel.txt", lua.CheckVariable("inLevel"));
        Assert.Equal("root.txt", lua.CheckVariable("escaped"));
    }

    [Fact]
    public void WebTextAndBytesArriveInGlobalsFromALocalServerOnly()
    {
        // Answers 404 for /missing and otherwise a UTF-8 body made of non-ASCII letters plus the
        // path.
        string url = Serve(path => (path == "/missing" ? 404 : 200, Encoding.UTF8.GetBytes("größe " + path)));
        File.WriteAllText(Path.Combine(DataDir, "local.txt"), "local");
        // Preset so the test shows that the failed load leaves the value empty rather than old.
        LevelHandler.storeString("gone", "old");
        Lua("obj.loadWebText('" + url + "/page', 'page') obj.loadWebBytes('" + url + "/raw', 'raw') " +
            "obj.loadWebText('" + url + "/missing', 'gone') obj.loadWebText('file://" + DataDir + "/local.txt', 'local')");
        RunUntil(() => LevelHandler.getStr("page") != "" && LevelHandler.getStr("raw") != "");
        EngineLoop.RunFrames(20);
        Assert.Equal("größe /page", LevelHandler.getStr("page"));
        Assert.Equal("größe /raw", LevelHandler.getStr("raw"));
        Assert.Equal("", LevelHandler.getStr("gone"));
        Assert.Equal("", LevelHandler.getStr("local"));
    }
}
