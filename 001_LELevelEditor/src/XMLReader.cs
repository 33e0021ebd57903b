/*
 * Defines the serializable database (users, test modules of four kinds, test results and classes)
 * and fills it from an XML file under StreamingAssets. Awake keeps the database LevelHandler
 * already holds if it has users. Otherwise it streams the file one element at a time and keeps one
 * record in progress per kind. Each record is stored in loadedXML when the next start tag of its
 * kind appears, or when the next section begins. The result goes to LevelHandler.SetXMDB, and a
 * missing file gives an empty XMDB. Update offers an inspector-driven hash comparison.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

/// <summary>
/// Filled from the elements after a user tag. Every field keeps the trimmed element text as read,
/// passHash included, with no conversion.
/// </summary>
[System.Serializable]
public class XMUser
{
    public string testID = "";
    public string name = "";
    public string dob = "";
    public string gender = "";
    public string passHash = "";
    public string className = "";
    public string currentLevel = "";
    public string program = "";
    public string yearofstudy = "";
}

/// <summary>
/// Base of the four test kinds. Type returns the same short code the reader writes into
/// XMTestModule.type when it stores a module.
/// </summary>
[System.Serializable]
public abstract class XMTestType
{
    abstract public string Type();
}

#region TEST TYPES
/// <summary>
/// Built from a question element followed by label, option and answer elements, with options kept
/// in document order.
/// </summary>
[System.Serializable]
public class MCQuestion
{
    public string label = "";
    public List<string> options;
    public string answer = "";

    public MCQuestion()
    {
        options = new List<string>();
    }
}

[System.Serializable]
public class MultipleChoice : XMTestType
{
    public override string Type()
    {
        return "MC";
    }

    public List<MCQuestion> questions = new List<MCQuestion>();

    public MultipleChoice()
    {
        questions = new List<MCQuestion>();
    }
}

/// <summary>
/// label and point come from the label and exitpoint elements that follow an exit element.
/// </summary>
[System.Serializable]
public class BPExit
{
    public string label = "";
    public string point = "";
}

[System.Serializable]
public class BPPoint
{
    public string name = "";
    public string task = "";
    /// <summary>
    /// Exits accumulate in document order, and each label or exitpoint fills the latest one.
    /// </summary>
    public List<BPExit> exits;

    public BPPoint()
    {
        exits = new List<BPExit>();
    }
}

[System.Serializable]
public class BranchingPath : XMTestType
{
    public override string Type()
    {
        return "BP";
    }

    public List<BPPoint> points;
    /// <summary>
    /// Filled from correctpoint elements in document order.
    /// </summary>
    public List<string> correctPath;

    public BranchingPath()
    {
        points = new List<BPPoint>();
        correctPath = new List<string>();
    }
}

[System.Serializable]
public class FlowChart : XMTestType
{
    public override string Type()
    {
        return "FC";
    }

    /// <summary>
    /// Filled from stage elements in document order. XMFC scores dropdown i against entry i.
    /// </summary>
    public List<string> correctOrder;

    public FlowChart()
    {
        correctOrder = new List<string>();
    }
}

[System.Serializable]
public class LMQuestion
{
    public string label = "";
    /// <summary>
    /// Parallel lists: terms[i] is paired with descriptions[i] when XMLM builds its answers.
    /// </summary>
    public List<string> terms;
    public List<string> descriptions;

    public LMQuestion()
    {
        terms = new List<string>();
        descriptions = new List<string>();
    }
}

[System.Serializable]
public class LabelMatch : XMTestType
{
    public override string Type()
    {
        return "LM";
    }

    public List<LMQuestion> questions = new List<LMQuestion>();

    public LabelMatch()
    {
        questions = new List<LMQuestion>();
    }
}

[System.Serializable]
public class XMTestModule
{
    public string moduleID = "";
    public string type = "";
    public MultipleChoice mc;
    public BranchingPath bp;
    public FlowChart fc;
    public LabelMatch lm;
    /// <summary>
    /// Values above 1 are read as percentages, so 80 becomes 0.8. Text that fails to parse gives 1.
    /// </summary>
    public float passRate;
    public bool allowRetake;

    /// <summary>
    /// All four kinds start as empty instances, so the unused ones are never null. The reader
    /// replaces only the kind that was built and sets type to its code.
    /// </summary>
    public XMTestModule()
    {
        type = "";
        mc = new MultipleChoice();
        bp = new BranchingPath();
        fc = new FlowChart();
        lm = new LabelMatch();
    }
}
#endregion

[System.Serializable]
public class XMTestResult
{
    public string testID = "";
    public string moduleID = "";
    /// <summary>
    /// Normalized like passRate, but unparsable text gives 0. For example, 85 becomes 0.85 and 0.85
    /// stays as is.
    /// </summary>
    public float result = 0f;
    public string completed = "";
}

[System.Serializable]
public class XMClass
{
    public string name = "";
    public List<string> levels;


    public XMClass()
    {
        levels = new List<string>();
    }
}

/// <summary>
/// Holds the whole database. XMLReader fills it once and passes it to LevelHandler.SetXMDB.
/// </summary>
[System.Serializable]
public class XMDB
{
    public List<XMUser> users;
    public List<XMTestModule> tests;
    public List<XMTestResult> results;
    public List<XMClass> classes;


    public XMDB()
    {
        users = new List<XMUser>();
        tests = new List<XMTestModule>();
        results = new List<XMTestResult>();
        classes = new List<XMClass>();
    }
}

public class XMLReader : MonoBehaviour
{
    public XMDB loadedXML; // base database

    /// <summary>
    /// Path relative to Application.streamingAssetsPath.
    /// </summary>
    [SerializeField]
    private string XMLFile = "XML/database.xml";

    [SerializeField]
    private bool runCheck = false;
    [SerializeField]
    private string checkPass = "";
    [SerializeField]
    private string checkMD5 = "";
    [SerializeField]
    private string outMD5 = "";

    void Awake()
    {
        loadedXML = LevelHandler.XMDB();
        // The file is parsed only when the database LevelHandler holds has no users. Otherwise
        // that database is used as it is.
        if (loadedXML.users.Count <= 0)
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, XMLFile);

            if (File.Exists(filePath))
            {
                // The path is handed to LevelHandler before parsing starts.
                LevelHandler.SetXMLFile(filePath);
                loadedXML = new XMDB();

                // load database.xml
                XmlReaderSettings settings = new XmlReaderSettings();
                // With no resolver, the reader does not fetch external resources such as DTDs that
                // the file refers to.
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(filePath, settings))
                {
                    // Each variable is the record being built. A record is stored when another
                    // start tag of its kind appears, or when the next section's tag closes it.
                    // This expects the sections in the order users, testmodules, testresults,
                    // classes.
                    XMUser u = null;
                    XMTestModule t = null;
                    MultipleChoice mc = null;
                    BranchingPath bp = null;
                    FlowChart fc = null;
                    LabelMatch lm = null;
                    XMTestResult r = null;
                    XMClass c = null;

                    while (reader.Read())
                    {
                        // Only start elements are handled and closing tags are ignored. That is
                        // why records are stored on the next opening tag rather than on their own
                        // end.
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name.ToLower())
                            {
                                case "user":
                                    // The first user tag opens a record, and each later one stores
                                    // the previous user before starting a new one.
                                    if (u == null)
                                    {
                                        u = new XMUser();
                                    }
                                    else
                                    {
                                        loadedXML.users.Add(u);
                                        u = new XMUser();
                                    }
                                    break;
                                case "testid":
                                    // Shared by users and results. After testmodules has stored
                                    // the last user, u is null, so the value goes to the current
                                    // result.
                                    if (u != null)
                                    {
                                        u.testID = XMTxt(reader);
                                    }
                                    else if (r != null)
                                    {
                                        r.testID = XMTxt(reader);
                                    }
                                    break;
                                case "name":
                                    // Outside the users section, a name belongs to the latest
                                    // branching-path point, so a point element must come before
                                    // it.
                                    if (u != null)
                                    {
                                        u.name = XMTxt(reader);
                                    }
                                    else if (bp != null)
                                    {
                                        bp.points[bp.points.Count - 1].name = XMTxt(reader);
                                    }
                                    break;
                                case "dateofbirth":
                                    if (u != null)
                                    {
                                        u.dob = XMTxt(reader);
                                    }
                                    break;
                                case "gender":
                                    if (u != null)
                                    {
                                        u.gender = XMTxt(reader);
                                    }
                                    break;
                                case "passhash":
                                    if (u != null)
                                    {
                                        u.passHash = XMTxt(reader);
                                    }
                                    break;
                                case "class":
                                    if (u != null)
                                    {
                                        u.className = XMTxt(reader);
                                    }
                                    break;
                                case "currentlevel":
                                    if (u != null)
                                    {
                                        u.currentLevel = XMTxt(reader);
                                    }
                                    break;

                                // Starting the tests section stores the last user. With u null,
                                // later user-only elements such as gender are ignored.
                                case "testmodules":
                                    if (u != null)
                                    {
                                        loadedXML.users.Add(u);
                                        u = null;
                                    }
                                    break;
                                case "testmodule":
                                    if (t == null)
                                    {
                                        t = new XMTestModule();
                                    }
                                    else
                                    {
                                        // If more than one builder exists, the first non-null one
                                        // in the order mc, bp, fc, lm is used. All four are then
                                        // cleared for the next module.
                                        if (mc != null)
                                        {
                                            t.type = "MC";
                                            t.mc = mc;
                                        }
                                        else if (bp != null)
                                        {
                                            t.type = "BP";
                                            t.bp = bp;
                                        }
                                        else if (fc != null)
                                        {
                                            t.type = "FC";
                                            t.fc = fc;
                                        }
                                        else if (lm != null)
                                        {
                                            t.type = "LM";
                                            t.lm = lm;
                                        }

                                        loadedXML.tests.Add(t);
                                        mc = null;
                                        bp = null;
                                        fc = null;
                                        lm = null;
                                        t = new XMTestModule();
                                    }
                                    break;
                                case "moduleid":
                                    if (t != null)
                                    {
                                        t.moduleID = XMTxt(reader);
                                    }
                                    else if (r != null)
                                    {
                                        r.moduleID = XMTxt(reader);
                                    }
                                    break;
                                case "moduletype":
                                    if (t != null)
                                    {
                                        // Case-insensitive. Only "mc", "branchingpath",
                                        // "flowchart" or "labelmatch" start a builder. Any other
                                        // text starts none, and the module is stored with its
                                        // empty defaults and a blank type.
                                        string typeTxt = XMTxt(reader).ToLower();
                                        if (typeTxt == "mc")
                                        {
                                            mc = new MultipleChoice();
                                        }
                                        else if (typeTxt == "branchingpath")
                                        {
                                            bp = new BranchingPath();
                                        }
                                        else if (typeTxt == "flowchart")
                                        {
                                            fc = new FlowChart();
                                        }
                                        else if (typeTxt == "labelmatch")
                                        {
                                            lm = new LabelMatch();
                                        }
                                    }
                                    break;
                                case "question":
                                    if (mc != null)
                                    {
                                        mc.questions.Add(new MCQuestion());
                                    }
                                    else if (lm != null)
                                    {
                                        lm.questions.Add(new LMQuestion());
                                    }
                                    break;
                                case "label":
                                    // The record a label belongs to depends on the active builder:
                                    // the latest MC question, the latest exit of the latest point,
                                    // or the latest LM question.
                                    if (mc != null)
                                    {
                                        mc.questions[mc.questions.Count - 1].label = XMTxt(reader);
                                    }
                                    else if (bp != null)
                                    {
                                        int lastPoint = bp.points.Count - 1;
                                        bp.points[lastPoint].exits[bp.points[lastPoint].exits.Count - 1].label = XMTxt(reader);
                                    }
                                    else if (lm != null)
                                    {
                                        lm.questions[lm.questions.Count - 1].label = XMTxt(reader);
                                    }
                                    break;
                                case "option":
                                    if (mc != null)
                                    {
                                        mc.questions[mc.questions.Count - 1].options.Add(XMTxt(reader));
                                    }
                                    break;
                                case "answer":
                                    if (mc != null)
                                    {
                                        mc.questions[mc.questions.Count - 1].answer = XMTxt(reader);
                                    }
                                    break;
                                case "point":
                                    if (bp != null)
                                    {
                                        bp.points.Add(new BPPoint());
                                    }
                                    break;
                                case "task":
                                    bp.points[bp.points.Count - 1].task = XMTxt(reader);
                                    break;
                                case "exit":
                                    if (bp != null)
                                    {
                                        bp.points[bp.points.Count - 1].exits.Add(new BPExit());
                                    }
                                    break;
                                case "exitpoint":
                                    if (bp != null)
                                    {
                                        int lastPoint = bp.points.Count - 1;
                                        bp.points[lastPoint].exits[bp.points[lastPoint].exits.Count - 1].point = XMTxt(reader);
                                    }
                                    break;
                                case "correctpoint":
                                    if (bp != null)
                                    {
                                        bp.correctPath.Add(XMTxt(reader));
                                    }
                                    break;
                                case "allowretake":
                                    if (t != null)
                                    {
                                        int retakeValue = 0;
                                        // Whole numbers of 1 or more allow retakes. Zero,
                                        // negatives and non-numeric text do not.
                                        int.TryParse(XMTxt(reader), out retakeValue);
                                        if (retakeValue >= 1)
                                        {
                                            t.allowRetake = true;
                                        }
                                        else
                                        {
                                            t.allowRetake = false;
                                        }
                                    }
                                    break;
                                case "flowchart":
                                    // Starts a fresh FlowChart whatever moduletype said, and drops
                                    // any stages already gathered for the current module.
                                    fc = new FlowChart();
                                    break;
                                case "stage":
                                    if (fc != null)
                                    {
                                        fc.correctOrder.Add(XMTxt(reader));
                                    }
                                    break;
                                case "passrate":
                                    if (t != null)
                                    {
                                        float val = 1f;
                                        // Unparsable text counts as 1. A value of 75 becomes 0.75,
                                        // while 0.75 stays as is.
                                        if (!float.TryParse(XMTxt(reader), out val)) val = 1f;
                                        if (val > 1f)
                                        {
                                            val /= 100f;
                                        }
                                        t.passRate = val;
                                    }
                                    break;
                                case "term":
                                    if (lm != null)
                                    {
                                        lm.questions[lm.questions.Count - 1].terms.Add(XMTxt(reader));
                                    }
                                    break;
                                case "description":
                                    if (lm != null)
                                    {
                                        lm.questions[lm.questions.Count - 1].descriptions.Add(XMTxt(reader));
                                    }
                                    break;

                                case "testresults":
                                    // Stores the last test module the same way testmodule does,
                                    // then clears t so that later moduleid elements go to results.
                                    if (t != null)
                                    {
                                        if (mc != null)
                                        {
                                            t.type = "MC";
                                            t.mc = mc;
                                        }
                                        else if (bp != null)
                                        {
                                            t.type = "BP";
                                            t.bp = bp;
                                        }
                                        else if (fc != null)
                                        {
                                            t.type = "FC";
                                            t.fc = fc;
                                        }
                                        else if (lm != null)
                                        {
                                            t.type = "LM";
                                            t.lm = lm;
                                        }
                                        loadedXML.tests.Add(t);
                                        mc = null;
                                        bp = null;
                                        fc = null;
                                        lm = null;
                                        t = null;
                                    }
                                    break;

                                case "testresult":
                                    // Same pattern as users: a later testresult tag stores the
                                    // previous result first.
                                    if (r == null)
                                    {
                                        r = new XMTestResult();
                                    }
                                    else
                                    {
                                        loadedXML.results.Add(r);
                                        r = new XMTestResult();
                                    }
                                    break;

                                case "completed":
                                    if (r != null)
                                    {
                                        r.completed = XMTxt(reader);
                                    }
                                    break;

                                case "result":
                                    if (r != null)
                                    {
                                        float val = 0f;
                                        // TryParse leaves 0 on failure, so bad text records a
                                        // result of 0.
                                        float.TryParse(XMTxt(reader), out val);
                                        if (val > 1f)
                                        {
                                            val /= 100f;
                                        }
                                        r.result = val;
                                    }
                                    break;

                                case "classes":
                                    // Starting the classes section stores the last result.
                                    if (r != null)
                                    {
                                        loadedXML.results.Add(r);
                                        r = null;
                                    }
                                    break;
                                case "classinfo":
                                    // Class records follow the same open-or-store pattern. Their
                                    // levels accumulate in document order from level elements.
                                    if (c == null)
                                    {
                                        c = new XMClass();
                                    }
                                    else
                                    {
                                        loadedXML.classes.Add(c);
                                        c = new XMClass();
                                    }
                                    break;
                                case "classname":
                                    if (c != null)
                                    {
                                        c.name = XMTxt(reader);
                                    }
                                    break;
                                case "level":
                                    if (c != null)
                                    {
                                        c.levels.Add(XMTxt(reader));
                                    }
                                    break;
                                case "program":
                                    // Like the other user fields, these are kept only while a user
                                    // record is open.
                                    if (u != null)
                                    {
                                        u.program = XMTxt(reader);
                                    }
                                    break;
                                case "yearofstudy":
                                    if (u != null)
                                    {
                                        u.yearofstudy = XMTxt(reader);
                                    }
                                    break;
                            }
                        }
                    }
                    // No later tag would store the final class, so it is added once the stream
                    // ends.
                    if(c != null)
                    {
                        loadedXML.classes.Add(c);
                        c = null;
                    }
                    LevelHandler.SetXMDB(loadedXML);
                }
            }
            else
            {
                // Without the file, LevelHandler gets an empty database.
                LevelHandler.SetXMDB(new XMDB());
            }
        }
    }

    void Update()
    {
        // Setting runCheck runs one comparison. checkPass is hashed with LevelHandler.GetHash and
        // compared exactly with checkMD5 lowercased. checkPass is then overwritten with "true" or
        // "false", and runCheck turns itself off.
        if (runCheck && checkPass != null)
        {
            outMD5 = LevelHandler.GetHash(checkPass);
            if (outMD5 == checkMD5.ToLower())
            {
                checkPass = "true";
            }
            else
            {
                checkPass = "false";
            }
            runCheck = false;
        }
    }

    private string XMTxt(XmlReader xr)
    {
        // For a non-empty element, Read moves onto the next node, normally its text, and returns
        // it trimmed. The main loop then continues from there. Self-closing elements give an empty
        // string.
        if (!xr.IsEmptyElement && xr.Read())
        {
            return xr.Value.Trim();
        }
        return "";
    }
}
