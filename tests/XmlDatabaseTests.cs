/*
 * Checks the XML database through load, save and reload. Every field of the sample file must load.
 * With no file, a second load in the next scene must neither duplicate nor lose data. The MD5
 * self-check of XMLReader and the DebugXML dump are tested, and a save must read back identically
 * under different number cultures.
 */
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class XmlDatabaseTests : XmlTest
{
    [Fact]
    public void ReaderLoadsUsersModulesResultsAndClasses()
    {
        XMDB db = LoadDb();
        XMUser u = Assert.Single(db.users);
        // The stored hash equals LevelHandler.GetHash of the password.
        Assert.Equal(new[] { AliceID, "alice", "1999/03/07", "F", LevelHandler.GetHash("secret"), "Default", "Intro", "Physiotherapy", "2" },
            new[] { u.testID, u.name, u.dob, u.gender, u.passHash, u.className, u.currentLevel, u.program, u.yearofstudy });
        Assert.Equal(new[] { "MC", "BP", "FC", "LM" }, db.tests.Select(t => t.type));
        Assert.Equal(new[] { 0.8f, 0.5f, 1f, 1f }, db.tests.Select(t => t.passRate));
        Assert.Equal(new[] { true, false, true, true }, db.tests.Select(t => t.allowRetake));
        MCQuestion q = Assert.Single(db.tests[0].mc.questions);
        Assert.Equal(("Which bone is in the thigh?", "Femur,Ulna,Tibia", "Femur"), (q.label, string.Join(",", q.options), q.answer));
        BranchingPath bp = db.tests[1].bp;
        // Each branching point is written as name>exit|exit, so the check covers every point's
        // exits in order.
        Assert.Equal("Start>History|END;History>END", string.Join(";", bp.points.Select(p => p.name + ">" + string.Join("|", p.exits.Select(e => e.point)))));
        Assert.Equal(("The pain began last week.", "Finish"), (bp.points[1].task, bp.points[0].exits[1].label));
        Assert.Equal(new[] { "Start", "History" }, bp.correctPath);
        Assert.Equal(new[] { "Wash hands", "Assess", "Treat" }, db.tests[2].fc.correctOrder);
        LMQuestion lm = Assert.Single(db.tests[3].lm.questions);
        Assert.Equal(new[] { "Flexion", "Extension", "Bending a joint", "Straightening a joint" }, lm.terms.Concat(lm.descriptions));
        XMTestResult r = Assert.Single(db.results);
        Assert.Equal((AliceID, "PreTestPhysio", "2024/05/01 10:30:00", 1f), (r.testID, r.moduleID, r.completed, r.result));
        XMClass c = Assert.Single(db.classes);
        Assert.Equal(("Default", "Intro,Clinic"), (c.name, string.Join(",", c.levels)));
    }

    [Fact]
    public void AbsentFileGivesEmptyDatabaseThatSavesToTheDefaultFile()
    {
        // With no file, all four lists load empty. SaveXMLDB then writes the default file that
        // Reload reads.
        XMDB db = LoadDb(null);
        Assert.Equal(0, db.users.Count + db.tests.Count + db.results.Count + db.classes.Count);
        db.users.Add(new XMUser { name = "bob", testID = "b1" });
        LevelHandler.SaveXMLDB();
        Assert.Equal("bob", Reload().users.Single().name);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ReaderInTheNextSceneKeepsOneCopy(bool withUsers)
    {
        // One result row is repeated in the file, and stays repeated.
        string row = Sample[Sample.IndexOf("<TestResult>")..Sample.IndexOf("</TestResults>")];
        // Renaming the User tags hides the users from the reader. Appending the slice repeats the
        // result row, making two results.
        string xml = (withUsers ? Sample : Sample.Replace("<User>", "<Nobody>").Replace("</User>", "</Nobody>")).Replace("</TestResults>", row + "</TestResults>");
        LoadDb(xml);
        // The second load keeps the first copy: 1 or 0 users, 4 tests, the 2 results and 1 class,
        // with nothing duplicated.
        XMDB db = LoadDb(null);
        Assert.Equal((withUsers ? 1 : 0, 4, 2, 1), (db.users.Count, db.tests.Count, db.results.Count, db.classes.Count));
    }

    [Theory]
    [InlineData("secret", "5EF50BDFAEBA5BE9DABDC9804099A663", "true")]
    [InlineData("Secret", "5eb65d433a752f20d1da4eb86c784c8a", "false")]
    public void Md5SelfCheck(string pass, string md5, string outcome)
    {
        var reader = new GameObject("XMLReader").AddComponent<XMLReader>();
        SetField(reader, "checkPass", pass);
        SetField(reader, "checkMD5", md5);
        // runCheck makes the reader hash checkPass on its next frame, compare the hash with
        // checkMD5, and write the outcome back into checkPass.
        SetField(reader, "runCheck", true);
        EngineLoop.RunFrames(1);
        // The uppercase hex in the first case still matches, so the comparison ignores case. The
        // second case fails because the password differs.
        Assert.Equal(outcome, GetField<string>(reader, "checkPass"));
        Assert.Equal(LevelHandler.GetHash(pass), GetField<string>(reader, "outMD5"));
        Assert.Matches("^[0-9a-f]{32}$", GetField<string>(reader, "outMD5"));
    }

    [Fact]
    public void DebugXmlWritesTheDatabaseBackOut()
    {
        // The ampersand and angle brackets test escaping when the database is written out.
        LoadDb().users[0].name = "alice & <bob>";
        var dump = new GameObject("DebugXML").AddComponent<DebugXML>();
        SetField(dump, "doSave", true);
        var broken = new GameObject("DebugXML2").AddComponent<DebugXML>();
        // A file under a folder that does not exist makes the second dump log "error".
        SetField(broken, "XMLFile", "NoFolder/db.xml");
        SetField(broken, "doSave", true);
        EngineLoop.RunFrames(1);
        Assert.Equal(("done", "error"), (GetField<string>(dump, "log"), GetField<string>(broken, "log")));
        // The working dump writes XML/database2.xml, which is read back here.
        XMDB db = Reload("XML/database2.xml");
        Assert.Equal(("alice & <bob>", "MC,BP,FC,LM", 0.8f, "Intro,Clinic"),
            (db.users.Single().name, string.Join(",", db.tests.Select(t => t.type)), db.tests[0].passRate, string.Join(",", db.classes.Single().levels)));
        Assert.Equal(("History", "Femur", 1f), (db.tests[1].bp.points[1].name, db.tests[0].mc.questions[0].answer, db.results.Single().result));
    }

    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]
    public void SavedDatabaseReadsBackTheSame(string culture)
    {
        CultureInfo before = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so the test shows that pass rates and results
        // round-trip whatever the current culture.
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            XMDB db = LoadDb();
            // The edge values are escaped characters, an exit with an empty label, and an empty
            // completion time.
            db.users.Add(new XMUser { testID = "b2", name = "Bob <&> \"B\"", dob = "2001/12/31", gender = "M", passHash = "N/A", className = "Night & Day", currentLevel = "0" });
            db.tests[1].bp.points[0].exits.Add(new BPExit { label = "", point = "END" });
            db.tests[0].passRate = 0.7f;
            db.results.Add(new XMTestResult { testID = "b2", moduleID = "Procedure1", completed = "", result = 0.75f });
            db.classes.Add(new XMClass { name = "Night & Day", levels = { "A<1>", "END" } });
            // The JSON of the whole database compares every field at once.
            string saved = JsonConvert.SerializeObject(db);
            LevelHandler.SaveXMLDB();
            Assert.Equal(saved, JsonConvert.SerializeObject(Reload()));
        }
        finally
        {
            // The culture is restored even on failure so that it cannot leak into other tests.
            CultureInfo.CurrentCulture = before;
        }
    }
}
