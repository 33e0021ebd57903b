/*
 * Drives the login and account-creation panels that put a user into a level. OpenLogin resets
 * every field and shows the start panel. TryLogin hashes the entered password and asks
 * LevelHandler for the user; it then reports a wrong password, opens the creation panel for an
 * unknown name, or sets the test ID and level index and loads the run scene. TryCreateUser checks
 * the birth date, fills in the pending XMUser begun in TryLogin, adds it to the database, saves,
 * and loads the level. The uname, passHash and createUser fields carry state from TryLogin to
 * TryCreateUser, so TryLogin has to run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;

public class XMLogin : MonoBehaviour
{
    /// <summary>
    /// Stored on each new user and compared with XMClass names to find the class's level list; if
    /// no class has this name, the level index is not set from a class.
    /// </summary>
    [SerializeField]
    private string className = "Default";

    //references to panels and text fields
    [SerializeField]
    private GameObject startPanel;
    [SerializeField]
    private GameObject createPanel;
    [SerializeField]
    private InputField username;
    [SerializeField]
    private InputField password;
    [SerializeField]
    private InputField dob;
    [SerializeField]
    private InputField gender;
    [SerializeField]
    private InputField program;
    [SerializeField]
    private InputField yearofstudy;
    /// <summary>
    /// The whole GameObject that holds the password input, so it can be hidden when simplified
    /// login asks for no password.
    /// </summary>
    [SerializeField]
    private GameObject passwordField;
    /// <summary>
    /// Inspector switch: when it is set, the next Update opens the login screen once and then
    /// clears the switch.
    /// </summary>
    [SerializeField]
    private bool debugLogin = false;

    //current status of user
    private string uname = "";
    private string passHash = "";

    //for creating a new user
    private XMUser createUser = new XMUser();

    /// <summary>
    /// Both panels start hidden and all inputs start blank; nothing is shown until OpenLogin runs.
    /// </summary>
    private void Awake()
    {
        if (startPanel != null)
            startPanel.SetActive(false);
        if (createPanel != null)
            createPanel.SetActive(false);

        if (username != null)
            username.text = "";
        if (password != null)
            password.text = "";

        if (dob != null)
            dob.text = "";
        if (gender != null)
            gender.text = "";
        if (program != null)
            program.text = "";
        if (yearofstudy != null)
            yearofstudy.text = "";

        createUser = new XMUser();
        uname = "";
        passHash = "";
    }

    private void Update()
    {
        if (debugLogin)
        {
            OpenLogin();
            debugLogin = false;
        }
    }

    //start login mode by enabling the screens and resetting the text
    public void OpenLogin()
    {
        LevelHandler.ClearLastResult();

        if (username != null)
            username.text = "";
        if (password != null)
            password.text = "";

        if (dob != null)
            dob.text = "";
        if (gender != null)
            gender.text = "";
        if (program != null)
            program.text = "";
        if (yearofstudy != null)
            yearofstudy.text = "";

        // The field is only hidden here; nothing in this class shows it again.
        if(LevelHandler.SimplifiedLogin && passwordField != null)
        {
            passwordField.SetActive(false);
        }

        uname = "";
        passHash = "";

        createUser = new XMUser();

        if (startPanel != null)
            startPanel.SetActive(true);
        if (createPanel != null)
            createPanel.SetActive(false);
	}

    //first try to log in with username and password - if that fails, start new user mode
    public void TryLogin()
    {
        if (username != null)
            uname = username.text;
        // An empty password counts as no password.
        passHash = "";
        if (password != null && password.text != "")
            passHash = LevelHandler.GetHash(password.text); 

        // An empty username does nothing. With a name, the lookup runs only when a password was
        // typed or simplified login is on.
        if(uname != "")
        {
            if (passHash != "" || LevelHandler.SimplifiedLogin)
            {
                // GetUser's answer is checked by name: "_WRONGPASS" shows an error in the password
                // box, "_NULL" starts a new user, and any other name is an existing user who is
                // sent to their level. A null answer is ignored.
                XMUser u = LevelHandler.GetUser(uname, passHash);
                if (u != null)
                {
                    if (u.name == "_WRONGPASS")
                    {
                        if (password != null)
                        {
                            password.text = "";
                            // The placeholder carries the error message because the typed text was
                            // just cleared.
                            if (password.placeholder != null && password.placeholder.GetComponent<Text>() != null)
                            {
                                password.placeholder.GetComponent<Text>().text = "Incorrect password";
                            }
                        }
                    }
                    else if (u.name == "_NULL")
                    {
                        if (startPanel != null)
                            startPanel.SetActive(false);
                        // In simplified login the creation panel stays hidden, and the user is
                        // built below without asking for details.
                        if (createPanel != null && !LevelHandler.SimplifiedLogin)
                            createPanel.SetActive(true);

                        if (dob != null)
                            dob.text = "";
                        if (gender != null)
                            gender.text = "";
                        if (program != null)
                            program.text = "";
                        if (yearofstudy != null)
                            yearofstudy.text = "";

                        createUser = new XMUser();
                        createUser.name = uname;
                        createUser.passHash = passHash;
                        createUser.className = className;
                        // The test ID hashes the class name, today's date and a random float, so
                        // users created in the same class on the same day almost always get
                        // different hash input.
                        createUser.testID = LevelHandler.GetHash(className + DateTime.Now.ToLongDateString() + UnityEngine.Random.Range(-1000.0f, 1000.0f).ToString());
                        createUser.currentLevel = "0";

                        // Simplified login fills the remaining fields with fixed values and saves
                        // at once, instead of waiting for TryCreateUser.
                        if (LevelHandler.SimplifiedLogin)
                        {
                            createUser.passHash = "N/A";
                            createUser.className = className;
                            createUser.dob = "0001/01/01";
                            createUser.gender = "O";
                            createUser.program = "N/A";
                            createUser.yearofstudy = "N/A";

                            XMDB db = LevelHandler.XMDB();
                            db.users.Add(createUser);
                            LevelHandler.SetTestID(createUser.testID);
                            LevelHandler.SetLevel(0);
                            LevelHandler.SaveXMLDB();
                            LevelHandler.SetTestID(createUser.testID);
                            // With currentLevel set to "0", the index is where "0" sits in the
                            // class's level list, or 0 if it is not there. If no class matches,
                            // the level set above stays 0.
                            foreach (XMClass cs in db.classes)
                            {
                                if (cs.name == createUser.className)
                                {
                                    int index = cs.levels.IndexOf(createUser.currentLevel);
                                    if (index < 0)
                                        index = 0;
                                    LevelHandler.SetLevel(index);
                                    break;
                                }
                            }
                            LoadNextLevel();
                        }
                    }
                    else
                    {
                        // Resumes a returning user. Their currentLevel string is looked up in
                        // their class's level list to get the numeric index, which falls back to 0
                        // when the string is not in the list.
                        LevelHandler.SetTestID(u.testID);
                        foreach (XMClass cs in LevelHandler.XMDB().classes)
                        {
                            if (cs.name == u.className)
                            {
                                int index = cs.levels.IndexOf(u.currentLevel);
                                if (index < 0)
                                    index = 0;
                                LevelHandler.SetLevel(index);
                                break;
                            }
                        }
                        LoadNextLevel();
                    }
                }
            }
        }
    }

    //finalize a new user, and save it to the database
    public void TryCreateUser()
    {
        // If the dob field is null, validation is skipped and goodDate stays true.
        bool goodDate = true;

        if (dob != null)
        {
            // Expects year/month/day. Parts after the third are ignored, and fewer than three
            // parts reject the date.
            string[] parts = dob.text.Split('/');
            if (parts.Length>2)
            {
                int year = 0;
                int month = 0;
                int day = 0;

                // A part that does not parse leaves 0, which fails the range checks below.
                int.TryParse(parts[0], out year);
                int.TryParse(parts[1], out month);
                int.TryParse(parts[2], out day);

                // The checks run in this order so that DaysInMonth only gets a year and month
                // already known to be valid; invalid values would make it throw. For example,
                // "1999/2/30" passes the year and month checks, then 30 > 28 rejects it, while
                // "1999/2/3" is stored as "1999/02/03".
                if (year < DateTime.Now.Year - 150 || year > DateTime.Now.Year)
                    goodDate = false;

                else if (month < 1 || month > 12)
                    goodDate = false;

                else if(day < 1 || day > DateTime.DaysInMonth(year, month))
                    goodDate = false;

                if (goodDate)
                    createUser.dob = year.ToString("0000") + "/" + month.ToString("00") + "/" + day.ToString("00");
            }
            else
                goodDate = false;
        }

        if(goodDate && gender != null)
        {
            // Only the first letter counts, in any case: "female" gives F, "Male" gives M, and an
            // empty or other entry gives O.
            if (gender.text.Length > 0 && gender.text.ToLower().Substring(0, 1) == "m")
            {
                createUser.gender = "M";
            }
            else if (gender.text.Length > 0 && gender.text.ToLower().Substring(0, 1) == "f")
            {
                createUser.gender = "F";
            }
            else
            {
                createUser.gender = "O";
            }
        }

        if (goodDate)
        {
            if (program != null)
                createUser.program = program.text;

            if (yearofstudy != null)
                createUser.yearofstudy = yearofstudy.text;

            XMDB db = LevelHandler.XMDB();
            // Starts the user at the first level name of their class. If the class is missing or
            // has no levels, currentLevel keeps the "0" set in TryLogin.
            foreach(XMClass cl in db.classes)
            {
                if(cl.name == createUser.className)
                {
                    if(cl.levels.Count > 0)
                    {
                        createUser.currentLevel = cl.levels[0];
                    }
                    break;
                }
            }

            db.users.Add(createUser);
            LevelHandler.SetTestID(createUser.testID);
            LevelHandler.SetLevel(0);

            LevelHandler.SaveXMLDB();

            // Replaced so that a later creation does not reuse the object already added to the
            // database list.
            createUser = new XMUser();
            LoadNextLevel();
        }
        else
        {
            // When the date is rejected, only the date box is cleared; the other details and the
            // pending user are kept.
            if (dob != null)
                dob.text = "";
        }
    }

    //cancel a new user - started to create a new user by accident
    public void CancelCreate()
    {
        OpenLogin();
    }

    //load the specified level from the database
    public void LoadNextLevel()
    {
        // GoCurrent runs before the scene load, and WasVR chooses between the VR scene and the
        // desktop run scene.
        LevelHandler.GoCurrent();
        if (LevelHandler.WasVR)
        {
            SceneManager.LoadScene("VRScene");
        }
        else
        {
            SceneManager.LoadScene("RunScene");
        }
    }
}
