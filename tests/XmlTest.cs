using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Base of the Xml* tests: LevelHandler's XML session starts empty; the sample database of components.md §1.3 can be written to the data folder.
public abstract class XmlTest : GameTest
{
    protected const string AliceID = "0f1e2d3c4b5a69788796a5b4c3d2e1f0";
    protected const string Sample = """
<?xml version="1.0" encoding="UTF-8"?>
<XMLDB>
<Users>
<User>
<TestID>0f1e2d3c4b5a69788796a5b4c3d2e1f0</TestID>
<Name>alice</Name>
<DateOfBirth>1999/03/07</DateOfBirth>
<Gender>F</Gender>
<PassHash>5ebe2294ecd0e0f08eab7690d2a6ee69</PassHash>
<Class>Default</Class>
<CurrentLevel>Intro</CurrentLevel>
<Program>Physiotherapy</Program>
<YearOfStudy>2</YearOfStudy>
</User>
</Users>
<TestModules>
<TestModule>
<ModuleID>PreTestPhysio</ModuleID>
<ModuleType>MC</ModuleType>
<Questions>
<Question>
<Label>Which bone is in the thigh?</Label>
<Options>
<Option>Femur</Option>
<Option>Ulna</Option>
<Option>Tibia</Option>
</Options>
<Answer>Femur</Answer>
</Question>
</Questions>
<PassRate>80</PassRate>
<AllowRetake>1</AllowRetake>
</TestModule>
<TestModule>
<ModuleID>Dialogue1</ModuleID>
<ModuleType>BRANCHINGPATH</ModuleType>
<Points>
<Point>
<Name>Start</Name>
<Task>The patient reports knee pain. What do you do?</Task>
<Exits>
<Exit><Label>Ask about the history</Label><ExitPoint>History</ExitPoint></Exit>
<Exit><Label>Finish</Label><ExitPoint>END</ExitPoint></Exit>
</Exits>
</Point>
<Point>
<Name>History</Name>
<Task>The pain began last week.</Task>
<Exits>
<Exit><Label>End the interview</Label><ExitPoint>END</ExitPoint></Exit>
</Exits>
</Point>
</Points>
<CorrectPath>
<CorrectPoint>Start</CorrectPoint>
<CorrectPoint>History</CorrectPoint>
</CorrectPath>
<PassRate>0.5</PassRate>
<AllowRetake>0</AllowRetake>
</TestModule>
<TestModule>
<ModuleID>Procedure1</ModuleID>
<ModuleType>FLOWCHART</ModuleType>
<Stages>
<Stage>Wash hands</Stage>
<Stage>Assess</Stage>
<Stage>Treat</Stage>
</Stages>
<PassRate>1</PassRate>
<AllowRetake>1</AllowRetake>
</TestModule>
<TestModule>
<ModuleID>Terminology2</ModuleID>
<ModuleType>LABELMATCH</ModuleType>
<Questions>
<Question>
<Label>Match each term to its meaning</Label>
<Terms><Term>Flexion</Term><Term>Extension</Term></Terms>
<Descriptions>
<Description>Bending a joint</Description>
<Description>Straightening a joint</Description>
</Descriptions>
</Question>
</Questions>
<PassRate>100</PassRate>
<AllowRetake>1</AllowRetake>
</TestModule>
</TestModules>
<TestResults>
<TestResult>
<TestID>0f1e2d3c4b5a69788796a5b4c3d2e1f0</TestID>
<ModuleID>PreTestPhysio</ModuleID>
<Completed>2024/05/01 10:30:00</Completed>
<Result>100</Result>
</TestResult>
</TestResults>
<Classes>
<ClassInfo>
<ClassName>Default</ClassName>
<LevelOrder>
<Level>Intro</Level>
<Level>Clinic</Level>
</LevelOrder>
</ClassInfo>
</Classes>
</XMLDB>
""";

    protected XmlTest() => LevelHandler.SetDataDir(DataDir);

    protected string DbPath => Path.Combine(DataDir, "XML", "database.xml");

    // Writes the file (unless null) and lets an XMLReader load it, as a scene's reader does on Awake.
    protected XMDB LoadDb(string xml = Sample, string file = null)
    {
        if (xml != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            File.WriteAllText(DbPath, xml);
        }
        var reader = new GameObject("XMLReader");
        reader.SetActive(false);
        if (file != null) SetField(reader.AddComponent<XMLReader>(), "XMLFile", file);
        else reader.AddComponent<XMLReader>();
        reader.SetActive(true);
        return LevelHandler.XMDB();
    }

    // The game scene as the start sets it up, over the database file written first (none if null).
    protected void StartGame(string xml = Sample)
    {
        if (xml != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            File.WriteAllText(DbPath, xml);
        }
        Host.Scenes.Register();
        SceneManager.LoadScene("RunScene");
        EngineLoop.RunFrames(1);
    }

    // A screen as the code finds it, by its tag.
    protected static T Screen<T>(string tag) where T : Component => GameObject.FindWithTag(tag).GetComponent<T>();

    protected static GameObject Part(Component screen, string path) => screen.transform.Find(path).gameObject;

    protected static string TextOf(Component screen, string path) => Part(screen, path).GetComponent<Text>().text;

    // A click on the button at path, as the scene wires it.
    protected static void Click(Component screen, string path) => Part(screen, path).GetComponent<Button>().onClick.Invoke();

    // The next run of the program: an empty session reading the saved file.
    protected XMDB Reload(string file = null)
    {
        LevelHandler.SetXMDB(new XMDB());
        LevelHandler.SetXMLFile("");
        return LoadDb(null, file);
    }
}
