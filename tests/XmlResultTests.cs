/*
 * Exercises LevelHandler's result bookkeeping over the sample database loaded without a scene:
 * saving a score for the current user and module, judging it against the module's pass rate,
 * offering a retake, retrying, stepping through the class's level order and writing back to the
 * file. Tests call LevelHandler directly and check what was saved through Reload, which reads the
 * file into an empty session. The last test checks a failed module that allows no retake on the
 * scene's result panel.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class XmlResultTests : XmlTest
{
    [Fact]
    public void ResultIsSavedForUserAndModuleThenRetryAndNextLevel()
    {
        LoadDb();
        LevelHandler.SetTestID(AliceID);
        LevelHandler.SetLevel(0);
        LevelHandler.SetTestModule("PreTestPhysio");
        // 0.5 is under PreTestPhysio's pass rate of 80, so it fails, a retake is offered and the
        // session counts as being in a test.
        LevelHandler.SetUserResults(0.5f);
        Assert.Equal((false, true, true), (LevelHandler.ResultPasses(null), LevelHandler.CanRepeatLast(), LevelHandler.WasInTest));
        LevelHandler.SetTestModule("");
        // With the module cleared, repeatTest is expected to restore PreTestPhysio and end the
        // in-test state.
        LevelHandler.repeatTest();
        Assert.Equal(("PreTestPhysio", false), (LevelHandler.GetTestModule("").moduleID, LevelHandler.WasInTest));
        LevelHandler.SetUserResults(0.8f);
        Assert.True(LevelHandler.ResultPasses(null));
        Assert.Equal("Clinic", LevelHandler.GetNextLevelName());
        // Each step moves one level along Intro, Clinic; a step past Clinic leaves Clinic stored.
        LevelHandler.UpdateLevel(1);
        Assert.Equal("END", LevelHandler.GetNextLevelName());
        LevelHandler.UpdateLevel(1);
        XMDB db = Reload();
        Assert.Equal("Clinic", db.users.Single().currentLevel);
        // The stored 100 reads back as 1, so results are kept as fractions.
        Assert.Equal("1 0.5 0.8", string.Join(" ", db.results.Where(r => r.testID == AliceID && r.moduleID == "PreTestPhysio").Select(r => r.result)));
    }

    [Theory]
    [InlineData("PreTestPhysio", 0.8f, true, true)]
    [InlineData("PreTestPhysio", 0.79f, false, true)]
    [InlineData("Dialogue1", 0.5f, true, false)]
    [InlineData("Removed", 0.99f, false, false)]
    [InlineData("Removed", 1f, true, false)]
    public void PassRateAndRetakeWithoutLogin(string module, float score, bool passes, bool retake)
    {
        LoadDb();
        LevelHandler.SetTestModule(module);
        LevelHandler.SetUserResults(score);
        // With no user set, 0.8 passes against 80 and 0.79 fails, Dialogue1 passes at its rate of
        // 0.5, and an unknown module needs a full 1 and offers no retake. The file keeps only its
        // sample result.
        Assert.Equal((passes, retake, passes), (LevelHandler.ResultPasses(null), LevelHandler.CanRepeatLast(), LevelHandler.UserPassedModule("", "")));
        Assert.Single(Reload().results);
    }

    [Fact]
    public void LevelNamesAtTheEdgesAndStoredPasses()
    {
        LoadDb();
        // Before any user is set, the next and last names are empty, and level -1 names the login
        // scene.
        Assert.Equal(("", "", "xmlogin"), (LevelHandler.GetNextLevelName(), LevelHandler.GetLastLevelName(), LevelHandler.GetLevelName(-1)));
        LevelHandler.SetTestID(AliceID);
        LevelHandler.SetLevel(0);
        // Stepping back from the first level gives no last name and leaves Intro stored.
        LevelHandler.UpdateLevel(-1);
        Assert.Equal(("", "Intro"), (LevelHandler.GetLastLevelName(), LevelHandler.XMDB().users[0].currentLevel));
        // With an empty ID, alice's stored PreTestPhysio result is expected to count as a pass;
        // she has none for Dialogue1.
        Assert.Equal((true, false), (LevelHandler.UserPassedModule("", "PreTestPhysio"), LevelHandler.UserPassedModule(AliceID, "Dialogue1")));
        // The reset clears the next level but keeps the users.
        LevelHandler.TitleDataReset();
        Assert.Equal(("", 1), (LevelHandler.GetNextLevelName(), LevelHandler.XMDB().users.Count));
    }

    // The game scene's result panel after a failed module that allows no retake: Next, not Retry.
    [Fact]
    public void FailedModuleWithoutRetakeOffersNextNotRetry()
    {
        StartGame(Sample.Replace("<PassRate>80</PassRate>\n<AllowRetake>1", "<PassRate>80</PassRate>\n<AllowRetake>0"));
        XMRetry retry = Object.FindObjectOfType<XMRetry>();
        XMMC mc = Screen<XMMC>("XMMC");
        mc.setMC("PreTestPhysio");
        // No user is set here; Ulna is wrong, scoring 0.
        Click(mc, "Panel/Option1");
        Click(mc, "Panel/Submit");
        EngineLoop.RunFrames(1);
        Assert.Equal(("Test Failed", true, false), (TextOf(retry, "Panel/Result"), Part(retry, "Panel/Next").activeSelf, Part(retry, "Panel/Retry").activeSelf));
    }
}
