/*
 * Drives the login screen of the game scene through its input fields and buttons, and checks where
 * each attempt leads. A known name with the right password goes to that user's stored level. A
 * wrong password stays on the start panel. An unknown name opens the create panel, and a completed
 * create form is written to the database file. Each test starts the scene over a database text via
 * StartGame, opens the start panel, types into fields and invokes buttons as a player would, then
 * reads the outcome from LevelHandler or from a Reload of the saved file.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class XmlLoginTests : XmlTest
{
    /// <summary>
    /// Starts the scene over the given database text, finds the login screen by its tag and opens
    /// its start panel; every test goes through this before typing, as the fields are read from
    /// that panel.
    /// </summary>
    XMLogin OpenLogin(string xml = Sample)
    {
        StartGame(xml);
        var login = Screen<XMLogin>("XMLogin");
        login.OpenLogin();
        return login;
    }

    static void Type(XMLogin login, string field, string text) => Part(login, field).GetComponent<InputField>().text = text;

    static void Login(XMLogin login, string name, string pass)
    {
        Type(login, "StartPanel/Username", name);
        Type(login, "StartPanel/Password", pass);
        Click(login, "StartPanel/Login");
    }

    [Fact]
    public void KnownUserGoesToTheirCurrentLevel()
    {
        // Alice's stored level becomes Clinic, so the level she is sent to comes from her record
        // rather than her class's first level; Clinic is last in the Default order, so the name
        // after it is END.
        XMLogin login = OpenLogin(Sample.Replace("<CurrentLevel>Intro", "<CurrentLevel>Clinic"));
        Assert.Equal((true, false), (Part(login, "StartPanel").activeSelf, Part(login, "CreatePanel").activeSelf));
        Login(login, "alice", "secret");
        Assert.Equal(("Clinic", "END"), (LevelHandler.NextLevel, LevelHandler.GetNextLevelName()));
        // One frame lets the requested scene load happen; the login screen found by tag afterwards
        // is a different object, so the old scene is gone.
        EngineLoop.RunFrames(1);
        Assert.Equal("RunScene", SceneManager.GetActiveScene().name);
        Assert.NotSame(login, Screen<XMLogin>("XMLogin"));
    }

    [Fact]
    public void WrongPasswordAndUnknownUserAreToldApart()
    {
        XMLogin login = OpenLogin();
        // A capital S differs from the stored password, so the field is expected to be emptied
        // with the hint in its placeholder, and the start panel to stay.
        Login(login, "alice", "Secret");
        InputField pass = Part(login, "StartPanel/Password").GetComponent<InputField>();
        Assert.Equal(("", "Incorrect password", true, false), (pass.text, ((Text)pass.placeholder).text, Part(login, "StartPanel").activeSelf, Part(login, "CreatePanel").activeSelf));
        // The name bob is not in the file, so the create panel opens, but no user is added and no
        // level chosen until the form is sent; the user count stays 1.
        Login(login, "bob", "pw");
        Assert.Equal((false, true, "", 1), (Part(login, "StartPanel").activeSelf, Part(login, "CreatePanel").activeSelf, LevelHandler.NextLevel, LevelHandler.XMDB().users.Count));
        Click(login, "CreatePanel/Cancel");
        Assert.Equal((true, false), (Part(login, "StartPanel").activeSelf, Part(login, "CreatePanel").activeSelf));
    }

    [Fact]
    public void EmptyPasswordAfterAWrongOneIsNoPassword()
    {
        XMLogin login = OpenLogin();
        Login(login, "alice", "Secret");
        // An unknown name with an empty password, typed after a refused one, must not open the
        // create panel.
        Login(login, "bob", "");
        Assert.Equal((true, false), (Part(login, "StartPanel").activeSelf, Part(login, "CreatePanel").activeSelf));
    }

    [Fact]
    public void NewUserIsRegisteredIntoTheDatabaseFile()
    {
        XMLogin login = OpenLogin();
        Login(login, "bob", "pw");
        // February 30 does not exist, so Create is expected to clear only the date and add nobody,
        // while the gender text stays.
        Type(login, "CreatePanel/DateOfBirth", "2001/2/30");
        Type(login, "CreatePanel/Gender", "male");
        Click(login, "CreatePanel/Create");
        Assert.Equal(("", "male", 1), (Part(login, "CreatePanel/DateOfBirth").GetComponent<InputField>().text, Part(login, "CreatePanel/Gender").GetComponent<InputField>().text, LevelHandler.XMDB().users.Count));
        // A valid date typed unpadded is stored padded as 2001/02/03, male as M and the password
        // as its GetHash value; the new user gets the Default class and its first level, Intro.
        Type(login, "CreatePanel/DateOfBirth", "2001/2/3");
        Type(login, "CreatePanel/Program", "Nursing");
        Type(login, "CreatePanel/YearOfStudy", "1");
        Click(login, "CreatePanel/Create");
        Assert.Equal("Intro", LevelHandler.NextLevel);
        XMUser bob = Reload().users.Single(u => u.name == "bob");
        Assert.Equal(new[] { "2001/02/03", "M", LevelHandler.GetHash("pw"), "Default", "Intro", "Nursing", "1" },
            new[] { bob.dob, bob.gender, bob.passHash, bob.className, bob.currentLevel, bob.program, bob.yearofstudy });
        Assert.Matches("^[0-9a-f]{32}$", bob.testID);
    }

    [Fact]
    public void SimplifiedLoginRegistersWithoutAskingAndLogoutReturnsToLogin()
    {
        // With simplified login the password field is hidden, and an unknown name is registered at
        // once with filler values instead of opening the create panel.
        LevelHandler.SimplifiedLogin = true;
        XMLogin login = OpenLogin();
        Assert.False(Part(login, "StartPanel/Password").activeSelf);
        Login(login, "carol", "");
        Assert.Equal(("Intro", false), (LevelHandler.NextLevel, Part(login, "CreatePanel").activeSelf));
        XMUser carol = Reload().users.Single(u => u.name == "carol");
        Assert.Equal(new[] { "N/A", "0001/01/01", "O", "N/A", "N/A", "Intro" }, new[] { carol.passHash, carol.dob, carol.gender, carol.program, carol.yearofstudy, carol.currentLevel });

        EngineLoop.RunFrames(1);
        login = Screen<XMLogin>("XMLogin");
        login.OpenLogin();
        // Alice needs no password in this mode; her stored level Intro makes Clinic the next name.
        Login(login, "alice", "");
        Assert.Equal("Clinic", LevelHandler.GetNextLevelName());
        EngineLoop.RunFrames(1);
        // A Lua script calling logoutXML is expected to send the game back to xmlogin and clear
        // the next name; a further frame destroys the script's object with the old scene, so
        // Unity's == reports it as null.
        var lua = Add<RunLUA>("door");
        lua.script = "obj.logoutXML()";
        lua.RunScript = true;
        EngineLoop.RunFrames(1);
        Assert.Equal(("xmlogin", ""), (LevelHandler.NextLevel, LevelHandler.GetNextLevelName()));
        EngineLoop.RunFrames(1);
        Assert.True(lua == null);
    }
}
