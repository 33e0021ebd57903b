/*
 * Runs each kind of test module from the sample database in the game scene, with alice set as the
 * user at her first level, and checks the score it records and what the result panel then offers.
 * The multiple choice, branching path, flow chart and label match screens are found by tag and set
 * to a module by ID. They are driven only by button clicks and dropdown values, and each score is
 * read from the last entry of LevelHandler's results. XMRetry is the result panel shared by all of
 * them: its Result text and its Next and Retry buttons show pass or fail and whether a retake is
 * allowed, and its Next button moves on to the next level.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class XmlModuleTests : XmlTest
{
    /// <summary>
    /// Takes the place of the end of the sample's only question, keeping that end and adding a
    /// second question with two options.
    /// </summary>
    const string TwoQuestions = "<Answer>Femur</Answer>\n</Question>\n<Question>\n<Label>Which joint is the knee?</Label>\n<Options>\n<Option>Ball</Option>\n<Option>Hinge</Option>\n</Options>\n<Answer>Hinge</Answer>\n</Question>";

    // The game scene with alice logged in at her class's first level.
    T Open<T>(string tag, string xml = Sample) where T : Component
    {
        StartGame(xml);
        // Results saved during these tests are filed under alice's ID, and Next moves on from her
        // class's first level, Intro.
        LevelHandler.SetTestID(AliceID);
        LevelHandler.SetLevel(0);
        return Screen<T>(tag);
    }

    /// <summary>
    /// Looked up anew on each use, because the panel belongs to the scene the test has just loaded.
    /// </summary>
    static XMRetry Retry => Object.FindObjectOfType<XMRetry>();

    static (string, bool, bool) Outcome() => (TextOf(Retry, "Panel/Result"), Part(Retry, "Panel/Next").activeSelf, Part(Retry, "Panel/Retry").activeSelf);

    /// <summary>
    /// The sample file already holds one result, so once a module is scored the last entry is the
    /// new score, not the stored one.
    /// </summary>
    static float LastScore() => LevelHandler.XMDB().results.Last().result;

    static void Answer(XMMC mc, int option)
    {
        Click(mc, "Panel/Option" + option);
        Click(mc, "Panel/Submit");
    }

    [Fact]
    public void MultipleChoiceScoresTheFractionRight()
    {
        XMMC mc = Open<XMMC>("XMMC", Sample.Replace("<Answer>Femur</Answer>\n</Question>", TwoQuestions));
        mc.setMC("PreTestPhysio");
        Assert.Equal(("Which bone is in the thigh?", "Femur", "Ulna", "Tibia", ""), (TextOf(mc, "Panel/Question"), TextOf(mc, "Panel/Option0/Label"), TextOf(mc, "Panel/Option1/Label"), TextOf(mc, "Panel/Option2/Label"), TextOf(mc, "Panel/Option3/Label")));
        Assert.Equal((true, true, false), (Part(mc, "Panel").activeSelf, Part(mc, "Panel/Option2").activeSelf, Part(mc, "Panel/Option3").activeSelf));
        // Submitting with nothing chosen is expected to keep the question; picking Option1 and
        // then Option0 leaves only Option0 on, so one choice at a time.
        Click(mc, "Panel/Submit");
        Click(mc, "Panel/Option1");
        Click(mc, "Panel/Option0");
        Assert.Equal((true, false), (Part(mc, "Panel/Option0").GetComponent<Toggle>().isOn, Part(mc, "Panel/Option1").GetComponent<Toggle>().isOn));
        Click(mc, "Panel/Submit");
        // The second question has two options, so the third button is hidden.
        Assert.Equal(("Which joint is the knee?", false), (TextOf(mc, "Panel/Question"), Part(mc, "Panel/Option2").activeSelf));
        // Right on the first question and wrong on the second gives 1 of 2 = 0.5, under the pass
        // rate of 80: the panel closes and the result panel shows Retry but not Next.
        Answer(mc, 0);
        EngineLoop.RunFrames(1);
        Assert.Equal((0.5f, false), (LastScore(), Part(mc, "Panel").activeSelf));
        Assert.Equal(("Test Failed", false, true), Outcome());
    }

    [Fact]
    public void RetryAgainThenNextLevelUntilTheEndReturnsToLogin()
    {
        XMMC mc = Open<XMMC>("XMMC");
        mc.setMC("PreTestPhysio");
        // Tibia is wrong on the only question, scoring 0; Retry hides the result panel and puts
        // the same question back.
        Answer(mc, 2);
        EngineLoop.RunFrames(1);
        Click(Retry, "Panel/Retry");
        Assert.Equal((false, true, "Which bone is in the thigh?"), (Part(Retry, "Panel").activeSelf, Part(mc, "Panel").activeSelf, TextOf(mc, "Panel/Question")));
        Answer(mc, 0);
        EngineLoop.RunFrames(1);
        // Passing still shows Retry because this module allows a retake; Next moves alice to
        // Clinic and saves that level to the file.
        Assert.Equal(("Test Passed!", true, true), Outcome());
        Click(Retry, "Panel/Next");
        Assert.Equal(("Clinic", "Clinic"), (LevelHandler.NextLevel, Reload().users[0].currentLevel));
        // Past the stored sample result come the failed 0 and then the passing 1.
        Assert.Equal("0 1", string.Join(" ", LevelHandler.XMDB().results.Skip(1).Select(r => r.result)));

        // In Clinic the branching path is ended at once by its Finish exit; Clinic is last in the
        // order, so Next leads to the login scene.
        EngineLoop.RunFrames(1);
        Screen<XMBP>("XMBP").setBP("Dialogue1");
        Click(Screen<XMBP>("XMBP"), "Panel/Exit1");
        Click(Retry, "Panel/Next");
        Assert.Equal("xmlogin", LevelHandler.NextLevel);
    }

    [Fact]
    public void BranchingPathMovesAlongThePointsToTheEnd()
    {
        // Puts two exits ahead of History's only exit: one to a point that does not exist and one
        // with an empty label that leads to END.
        XMBP bp = Open<XMBP>("XMBP", Sample.Replace("<Exit><Label>End the interview", "<Exit><Label>Start over</Label><ExitPoint>Nowhere</ExitPoint></Exit>\n<Exit><Label></Label><ExitPoint>END</ExitPoint></Exit>\n<Exit><Label>End the interview"));
        bp.setBP("Dialogue1");
        Assert.Equal(("The patient reports knee pain. What do you do?", "Ask about the history", "Finish", "", "Start"),
            (TextOf(bp, "Panel/Task"), TextOf(bp, "Panel/Exit0"), TextOf(bp, "Panel/Exit1"), TextOf(bp, "Panel/Exit2"), LevelHandler.GetBranchPathPoint()));
        Click(bp, "Panel/Exit0");
        Assert.Equal(("The pain began last week.", "Start over", "History"), (TextOf(bp, "Panel/Task"), TextOf(bp, "Panel/Exit0"), LevelHandler.GetBranchPathPoint()));
        // Start over points at a missing point, and the test expects it to lead back to Start.
        Click(bp, "Panel/Exit0");
        Assert.Equal("Start", LevelHandler.GetBranchPathPoint());
        Click(bp, "Panel/Exit0");
        // At History, Exit1 is the blank-labelled exit to END; it still works, and the path scores
        // a full 1 despite the detour. AllowRetake is 0, so only Next is shown.
        Click(bp, "Panel/Exit1");
        Assert.Equal((false, "END", 1f), (Part(bp, "Panel").activeSelf, LevelHandler.GetBranchPathPoint(), LastScore()));
        Assert.Equal(("Test Passed!", true, false), Outcome());
    }

    [Fact]
    public void BlankExitButtonDoesNothing()
    {
        XMBP bp = Open<XMBP>("XMBP");
        bp.setBP("Dialogue1");
        // At Start only two exits exist, so the third button has no exit behind it and clicking it
        // changes nothing.
        Click(bp, "Panel/Exit2");
        Assert.Equal((true, "Start", "Ask about the history"), (Part(bp, "Panel").activeSelf, LevelHandler.GetBranchPathPoint(), TextOf(bp, "Panel/Exit0")));
    }

    // The order typed into the dropdowns, by stage name; submit scores it all or nothing.
    [Theory]
    [InlineData("Wash hands,Assess,Treat", 1f)]
    [InlineData("Assess,Wash hands,Treat", 0f)]
    public void FlowChartScoresTheOrderOfTheStages(string order, float score)
    {
        XMFC fc = Open<XMFC>("XMFC");
        fc.setFC("Procedure1");
        // Five dropdowns exist, but only as many as the module's three stages are shown, each
        // listing every stage name.
        Dropdown[] stages = Enumerable.Range(0, 5).Select(i => Part(fc, "Panel/Stage" + i).GetComponent<Dropdown>()).ToArray();
        Assert.Equal("True True True False False", string.Join(" ", stages.Select(d => d.gameObject.activeSelf)));
        Assert.All(stages.Take(3), d => Assert.Equal(new[] { "Assess", "Treat", "Wash hands" }, d.options.Select(o => o.text).OrderBy(s => s)));
        string[] wanted = order.Split(',');
        void Pick(int i, string stage) => stages[i].value = stages[i].options.FindIndex(o => o.text == stage);
        // The first fill copies the second wanted stage into the third dropdown; for Wash
        // hands,Assess,Treat that is Wash hands, Assess, Assess. Submit must refuse a repeated
        // stage and keep the panel open.
        for (int i = 0; i < 3; i++) Pick(i, wanted[i == 2 ? 1 : i]);
        Click(fc, "Panel/Submit");
        Assert.True(Part(fc, "Panel").activeSelf);
        // Fixing the third dropdown completes the order; only the file's order scores 1, and with
        // a pass rate of 1 a swap fails.
        Pick(2, wanted[2]);
        Click(fc, "Panel/Submit");
        Assert.Equal((false, score), (Part(fc, "Panel").activeSelf, LastScore()));
        Assert.Equal(score == 1f ? "Test Passed!" : "Test Failed", TextOf(Retry, "Panel/Result"));
    }

    // Links term row t to the description row showing the given text; the description may be clicked first.
    static void Link(XMLM lm, int t, string description, bool descriptionFirst = false)
    {
        // Descriptions can sit in a different row than their terms, so the row is found by its
        // text.
        int d = Enumerable.Range(0, 4).First(i => TextOf(lm, "Panel/Row" + i + "/Description") == description);
        string term = "Panel/Row" + t + "/Term", desc = "Panel/Row" + d + "/Description";
        Click(lm, descriptionFirst ? desc : term);
        Click(lm, descriptionFirst ? term : desc);
    }

    [Theory]
    [InlineData(true, 1f)]
    [InlineData(false, 0f)]
    public void LabelMatchScoresTheLinesDrawn(bool right, float score)
    {
        XMLM lm = Open<XMLM>("XMLM");
        lm.setLM("Terminology2");
        // A term may land in either row, so each row's meaning is worked out from its text.
        string[] terms = { TextOf(lm, "Panel/Row0/Term"), TextOf(lm, "Panel/Row1/Term") };
        string[] meaning = terms.Select(t => t == "Flexion" ? "Bending a joint" : "Straightening a joint").ToArray();
        Assert.Equal(("Match each term to its meaning", "Extension Flexion", "Bending a joint Straightening a joint"),
            (TextOf(lm, "Panel/Question"), string.Join(" ", terms.OrderBy(s => s)), string.Join(" ", new[] { TextOf(lm, "Panel/Row0/Description"), TextOf(lm, "Panel/Row1/Description") }.OrderBy(s => s))));
        Assert.Equal((true, true, false), (Part(lm, "Panel/Row0").activeSelf, Part(lm, "Panel/Row1").activeSelf, Part(lm, "Panel/Row2").activeSelf));
        // With one of two links made, submit is expected to leave the panel open.
        Link(lm, 0, meaning[0]);
        EngineLoop.RunFrames(1);
        Click(lm, "Panel/Submit");
        // With right true the links made are row 1 to meaning 0, row 0 to meaning 0, then row 1 to
        // meaning 1; only two lines are expected to remain, so relinking replaces an older line
        // rather than adding one.
        Link(lm, 1, meaning[0], true);
        Link(lm, 0, meaning[right ? 0 : 1]);
        Link(lm, 1, meaning[right ? 1 : 0], true);
        EngineLoop.RunFrames(1);
        Assert.Equal(2, lm.transform.Find("Panel").Cast<Transform>().Count(c => c.name.StartsWith("Line") && c.gameObject.activeSelf));
        Click(lm, "Panel/Submit");
        EngineLoop.RunFrames(1);
        Assert.Equal((false, score), (Part(lm, "Panel").activeSelf, LastScore()));
        Assert.Equal(right ? "Test Passed!" : "Test Failed", TextOf(Retry, "Panel/Result"));
    }
}
