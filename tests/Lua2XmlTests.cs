/*
 * Plays a level built around an in-memory XML database and drives the script functions for login,
 * test modules, debug logging, the script editor and the frame counter. PlayWith installs the
 * database, the test ID and the level on LevelHandler before saving and playing the level, and the
 * tests then read LevelHandler's flags, UI parts found by tag, and script variables.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using Xunit;

public class Lua2XmlTests : Lua2bTest
{
    // A database with one user of class "c1" and one module of each type; "Quiz" (MC) passes at 0.5.
    static XMDB Database()
    {
        var db = new XMDB();
        // The user's test ID "t1" is what PlayWith selects.
        db.users.Add(new XMUser { testID = "t1", name = "ann", className = "c1", currentLevel = "game" });
        db.classes.Add(new XMClass { name = "c1", levels = { "game" } });
        // With one question, one right answer scores 1, which clears the 0.5 pass rate.
        // allowRetake makes canRetakeModule true.
        var mc = new XMTestModule { moduleID = "Quiz", type = "MC", passRate = 0.5f, allowRetake = true };
        mc.mc.questions.Add(new MCQuestion { label = "Which bone is in the thigh?", options = { "Femur", "Ulna" }, answer = "Femur" });
        var bp = new XMTestModule { moduleID = "Talk", type = "BP" };
        bp.bp.points.Add(new BPPoint { name = "Start", task = "Say hello", exits = { new BPExit { label = "Bye", point = "END" } } });
        var fc = new XMTestModule { moduleID = "Steps", type = "FC" };
        fc.fc.correctOrder.AddRange(new[] { "Wash", "Treat" });
        var lm = new XMTestModule { moduleID = "Match", type = "LM" };
        lm.lm.questions.Add(new LMQuestion { label = "Match", terms = { "Flexion" }, descriptions = { "Bending" } });
        db.tests.AddRange(new[] { mc, bp, fc, lm });
        return db;
    }

    RunLUA PlayWith(string script)
    {
        LevelHandler.SetXMDB(Database());
        LevelHandler.SetTestID("t1");
        LevelHandler.SetLevel(0);
        // The Door is tagged Finish so that tryStore('Finish') can find it. Its script "opened =
        // true" is the text the script editor is expected to show.
        SaveLevel("game", LevelObj("PlayerStartPosition", Vector3.zero), LevelObj("Ctl", Vector3.zero, lua: new { Script = script, RunScript = true }),
            LevelObj("Door", Vector3.zero, "Finish", new { Script = "opened = true" }));
        Play("game", 3);
        return GameObject.Find("Objects/Ctl").GetComponent<RunLUA>();
    }

    /// <summary>
    /// Fails with an exception if no object has the tag or the path is not below it.
    /// </summary>
    static GameObject Part(string tag, string path) => GameObject.FindWithTag(tag).transform.Find(path).gameObject;

    [Fact]
    public void ScriptOpensTheLoginAndATestThenReadsTheResult()
    {
        // saveXMLDB writes the database to XML/database.xml under DataDir.
        RunLUA ctl = PlayWith("obj.showLoginXML() obj.saveXMLDB()");
        Assert.True(Part("XMLogin", "StartPanel").activeSelf);
        Assert.Contains("<Name>ann</Name>", File.ReadAllText(Path.Combine(DataDir, "XML", "database.xml")));

        LevelHandler.SetTestID("t1");
        // before is read while the quiz is open and unanswered.
        Rerun(ctl, "obj.showTestModule('Quiz') before = obj.checkDoneModule()");
        Assert.True(LevelHandler.InTestModule);
        Assert.Equal("Which bone is in the thigh?", Part("XMMC", "Panel/Question").GetComponent<Text>().text);
        // Option0 is "Femur", the correct answer.
        Part("XMMC", "Panel/Option0").GetComponent<Button>().onClick.Invoke();
        Part("XMMC", "Panel/Submit").GetComponent<Button>().onClick.Invoke();
        // checkDoneModule reports completion once and then false, which gives "falsetruefalse"
        // across the three reads.
        Rerun(ctl, "done = tostring(before) .. tostring(obj.checkDoneModule()) .. tostring(obj.checkDoneModule()) passed = obj.checkPassedModule() retake = obj.canRetakeModule()");
        Assert.Equal("falsetruefalse", ctl.CheckVariable("done"));
        Assert.Equal("true,true", ctl.CheckVariable("tostring(passed) .. ',' .. tostring(retake)"));
    }

    [Theory]
    [InlineData("Talk", "XMBP")]
    [InlineData("Steps", "XMFC")]
    [InlineData("Match", "XMLM")]
    public void EachModuleTypeOpensItsOwnScreen(string module, string screen)
    {
        // Each module type has its own panel. The loop requires that only the matching one is
        // active.
        PlayWith("obj.showTestModule('" + module + "')");
        Assert.True(LevelHandler.InTestModule);
        foreach (string tag in new[] { "XMMC", "XMBP", "XMFC", "XMLM" })
            Assert.Equal(tag == screen, Part(tag, "Panel").activeSelf);
    }

    [Fact]
    public void AnUnknownModuleOrOneOpenInVROpensNothing()
    {
        // An unknown module ID opens nothing, and GetTestModule("") finds no module.
        RunLUA ctl = PlayWith("obj.showTestModule('Nope')");
        Assert.False(LevelHandler.InTestModule);
        Assert.Null(LevelHandler.GetTestModule(""));
        // With WasVR set, even "Quiz", which opens in the first test, opens no panel.
        LevelHandler.WasVR = true;
        Rerun(ctl, "obj.showTestModule('Quiz')");
        Assert.False(LevelHandler.InTestModule || Part("XMMC", "Panel").activeSelf);
    }

    [Fact]
    public void DebugModeGatesTheScriptLog()
    {
        LevelHandler.DoDebug = false;
        // The first log comes before debug mode is switched on, so only "shown" is written,
        // prefixed with the object's name.
        PlayWith("obj.debugLog('hidden') obj.setDebugMode(true) obj.debugLog('shown')");
        Assert.Contains("[Ctl] shown", Log);
        Assert.DoesNotContain("hidden", Log);
    }

    [Fact]
    public void ScriptEditorOpensOnAStoredObjectAndPausesScriptsUntilSaved()
    {
        // The editor opens on the stored Door's script.
        RunLUA ctl = PlayWith("obj.scriptEditor(obj.tryStore('Finish'))");
        Browser browser = Part("WebScript", "Browser").GetComponent<Browser>();
        Assert.True(browser.gameObject.activeSelf && LevelHandler.ScriptEditorOpen);
        Assert.Equal("opened = true", browser.PageText);
        // While the editor is open, scripts do not run, so paused stays nil.
        Rerun(ctl, "paused = true");
        Assert.Equal("nil", ctl.CheckVariable("tostring(paused)"));
        browser.PageText = "edited = 1";
        // Saving writes the page text into the Door's script and runs it, then closes the editor.
        Part("WebScript", "Browser/Save").GetComponent<Button>().onClick.Invoke();
        EngineLoop.RunFrames(1);
        RunLUA door = GameObject.Find("Objects/Door").GetComponent<RunLUA>();
        Assert.Equal(("edited = 1", "1"), (door.script, door.CheckVariable("edited")));
        Assert.False(browser.gameObject.activeSelf || LevelHandler.ScriptEditorOpen);
    }

    [Fact]
    public void GetFPSCountsTheFramesOfTheLastSecond()
    {
        RunLUA ctl = PlayWith("");
        // At the 0.02 s frame step that the onFrameTick test reads, 50 frames make one second. The
        // range allows one frame either way.
        EngineLoop.RunFrames(50);
        Assert.InRange(int.Parse(ctl.CheckVariable("obj.getFPS()")), 49, 51);
    }
}
