/*
 * Exposes public methods on InData that read and change game state: path following for objects,
 * level and test-module navigation, text files and web text, string encoding helpers, player and
 * VR options, the sun, the terrain and the points of a line. Many methods take an optional index.
 * A negative index targets the object of myScript, and 0 to storedObjs.Count-1 targets a stored
 * object through its RunLUA component; a miss is reported through debugLog. Much of the state
 * lives in static LevelHandler members, so these setters change settings that other code reads.
 * File reads and writes resolve names through ResolveDataPath, which keeps them under
 * LevelHandler.GetDataDir().
 */
using MoonSharp.Interpreter;
using UnityEngine;
using System.IO;
using System.IO.Compression;
using System;
using System.Text;
using Siccity.GLTFUtility;

using GameObject = UnityEngine.GameObject;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using Path = System.IO.Path;
using Random = System.Random;
using Color = UnityEngine.Color;
using Enum = System.Enum;

partial class InData 
{
    /// <summary>
    /// Picks the target object and its RunLUA with the same selection used by every follower method
    /// below, then only clears m_Follower.isActive. If myScript is null and the default index -1 is
    /// used, neither branch matches, so "No object found at index: -1" is logged and nothing
    /// changes.
    /// </summary>
    public void followerStop(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        // A negative index only counts as "current object" when myScript exists; otherwise control
        // falls through to the error log.
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            // A stored object without a RunLUA gives a null scriptObj, and the null check after
            // the branches then skips the change without logging.
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
            scriptObj.m_Follower.isActive = false;
    }
    /// <summary>
    /// Moves the follower on by one point without bounds checking here; clearing targetPoint
    /// alongside the counter change matches the join methods, which also null it whenever the path
    /// position is reassigned.
    /// </summary>
    public void followerNextPoint(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
        {
            scriptObj.m_Follower.currPoint++;
            scriptObj.m_Follower.targetPoint = null;
        }
    }
    /// <summary>
    /// Sets m_Follower.moveForward from the flag on the selected object; an unknown index only
    /// logs.
    /// </summary>
    public void followerForward(bool _tf, int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
            scriptObj.m_Follower.moveForward = _tf;
    }
    /// <summary>
    /// Stores the speed as given, with no clamping; followerSpeed reads back the same field.
    /// </summary>
    public void followerMoveSpd(float speed, int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
            scriptObj.m_Follower.moveSpd = speed;
    }
    /// <summary>
    /// Writes m_Follower.forceAng on the selected object and changes nothing else about the
    /// follower.
    /// </summary>
    public void followerForceAng(float angle, int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
            scriptObj.m_Follower.forceAng = angle;
    }
    /// <summary>
    /// Returns -1 when no object or RunLUA is found, so callers cannot tell that case from a stored
    /// wait time of -1.
    /// </summary>
    public float followerWaitTime(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if(obj != null && scriptObj != null)
            return scriptObj.m_Follower.waitTime;

        return -1;
    }
    /// <summary>
    /// Reads m_Follower.moveSpd, the field set by followerMoveSpd; -1 means no target was found.
    /// </summary>
    public float followerSpeed(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
            return scriptObj.m_Follower.moveSpd;

        return -1;
    }
    /// <summary>
    /// Moves the follower onto the closest waypoint that belongs to a different path than its
    /// current one. Waypoints are found by the "Waypoint" tag and must carry a RunLUA to be
    /// considered.
    /// </summary>
    public void followerJoinNearest(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
        {
            var points = GameObject.FindGameObjectsWithTag("Waypoint");
            // Only waypoints closer than 99999 units can be chosen; if none qualify, pathNo and
            // pointNo stay -1 and are written to the follower as such.
            var nearest = 99999f;
            int pathNo = -1;
            int pointNo = -1;
            for (int i = 0; i < points.Length; i++)
            {
                var point = points[i];
                var obData = point.GetComponent<RunLUA>();
                // Skipping waypoints on the follower's own path makes this a path switch, never a
                // jump within the same path.
                if (obData != null && obData.m_Waypoint.pathNo != scriptObj.m_Follower.pathNo)
                {
                    var dist = Vector3.Distance(obj.transform.position, point.transform.position);
                    // Strict less-than keeps the first waypoint found when two are at equal
                    // distance, in the order FindGameObjectsWithTag returns them.
                    if (dist < nearest)
                    {
                        pathNo = obData.m_Waypoint.pathNo;
                        pointNo = obData.m_Waypoint.pointNo;
                        nearest = dist;
                    }
                }
            }
            scriptObj.m_Follower.pathNo = pathNo;
            scriptObj.m_Follower.currPoint = pointNo;
            // targetPoint is cleared so the follower no longer holds the waypoint object it had
            // before the path and point changed.
            scriptObj.m_Follower.targetPoint = null;
        }
    }
    /// <summary>
    /// Same search as followerJoinNearest but keeps the largest distance, again ignoring waypoints
    /// on the follower's current path.
    /// </summary>
    public void followerJoinFurthest(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
        {
            var points = GameObject.FindGameObjectsWithTag("Waypoint");
            // Starting at 0 with a strict greater-than means a waypoint at exactly the object's
            // position is never picked; with no other-path waypoints the follower gets path -1 and
            // point -1.
            var furthest = 0f;
            int pathNo = -1;
            int pointNo = -1;
            for (int i = 0; i < points.Length; i++)
            {
                var point = points[i];
                var obData = point.GetComponent<RunLUA>();
                if (obData != null && obData.m_Waypoint.pathNo != scriptObj.m_Follower.pathNo)
                {
                    var dist = Vector3.Distance(obj.transform.position, point.transform.position);
                    if (dist > furthest)
                    {
                        pathNo = obData.m_Waypoint.pathNo;
                        pointNo = obData.m_Waypoint.pointNo;
                        furthest = dist;
                    }
                }
            }
            scriptObj.m_Follower.pathNo = pathNo;
            scriptObj.m_Follower.currPoint = pointNo;
            scriptObj.m_Follower.targetPoint = null;
        }
    }
    /// <summary>
    /// Returns the follower's pathNo, or -1 when no target is found, which is also the value left
    /// by a join that found no waypoint.
    /// </summary>
    public int followerCurrPath(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
            return scriptObj.m_Follower.pathNo;

        return -1;
    }
    /// <summary>
    /// Returns m_Follower.currPoint, or -1 when the index selects nothing.
    /// </summary>
    public int followerCurrPoint(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
            return scriptObj.m_Follower.currPoint;

        return -1;
    }
    /// <summary>
    /// Teleports the object to its current targetPoint; when targetPoint is null, for example right
    /// after followerNextPoint or a join, nothing moves and nothing is logged.
    /// </summary>
    public void followerWarpPoint(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null && scriptObj.m_Follower.targetPoint != null)
            obj.transform.position = scriptObj.m_Follower.targetPoint.transform.position;
    }
    /// <summary>
    /// Sets the moveRandom flag; followerRandomPath reads the same field back.
    /// </summary>
    public void followRandomPath(bool _tf, int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (obj != null && scriptObj != null)
            scriptObj.m_Follower.moveRandom = _tf;
    }
    /// <summary>
    /// Returns false both when the flag is off and when no object or RunLUA was found.
    /// </summary>
    public bool followerRandomPath(int index = -1)
    {
        GameObject obj = null;
        RunLUA scriptObj = null;
        if (index <= -1 && myScript != null)
        {
            obj = myScript.gameObject;
            scriptObj = myScript;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            obj = storedObjs[index];
            scriptObj = obj.GetComponent<RunLUA>();
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        return obj != null && scriptObj != null && scriptObj.m_Follower.moveRandom;
    }
    public void setXMLSimplified(bool _tf)
    {
        LevelHandler.SimplifiedLogin = _tf;
    }
    public bool getXMLSimplified()
    {
        return LevelHandler.SimplifiedLogin;
    }
    public void saveXMLDB()
    {
        LevelHandler.SaveXMLDB();
    }
    /// <summary>
    /// Resets title data through LevelHandler before opening the login panel on the object tagged
    /// "XMLogin"; if that object or its XMLogin component is missing, only the reset happens.
    /// </summary>
    public void showLoginXML()
    {
        LevelHandler.TitleDataReset();

        GameObject obj = GameObject.FindGameObjectWithTag("XMLogin");
        if (obj != null)
        {
            var xmLogin = obj.GetComponent<XMLogin>();
            if (xmLogin != null)
                xmLogin.OpenLogin();
        }
    }
    /// <summary>
    /// Resets title data, then asks LevelHandler for the level name stored under -1. NextLevel is
    /// set whenever that name is non-empty, but the scene reload only happens when myScript and its
    /// theGame are present.
    /// </summary>
    public void logoutXML()
    {
        LevelHandler.TitleDataReset();

        string loginLevelName = LevelHandler.GetLevelName(-1);
        if (loginLevelName != "")
        {
            LevelHandler.NextLevel = loginLevelName;
            if (myScript != null && myScript.theGame != null)
            {
                // The scene is chosen by WasVR, so a VR session reloads VRScene and any other
                // session reloads RunScene.
                if (LevelHandler.WasVR)
                    UnityEngine.SceneManagement.SceneManager.LoadScene("VRScene");
                else
                    UnityEngine.SceneManagement.SceneManager.LoadScene("RunScene");
            }
        }
    }
    /// <summary>
    /// Does nothing while a test module is already running or in VR. Otherwise it selects the
    /// module by name, reads it back, and hands the name to the handler whose tag matches the
    /// module's type: MC, BP, FC or LM.
    /// </summary>
    public void showTestModule(string name)
    {
        if (!LevelHandler.InTestModule && !LevelHandler.WasVR)
        {
            LevelHandler.SetTestModule(name);

            var testModule = LevelHandler.GetTestModule("");
            // An empty moduleID skips every handler, and an unknown type matches no branch.
            if (testModule != null && testModule.moduleID != "")
            {
                if (testModule.type == "MC")
                {
                    GameObject obj = GameObject.FindWithTag("XMMC");
                    // GetComponent<XMMC>() is used without a null check, so a tagged object
                    // without that component throws here; the same holds for the other three
                    // branches.
                    if (obj != null)
                        obj.GetComponent<XMMC>().setMC(name);
                }
                else if (testModule.type == "BP")
                {
                    GameObject obj = GameObject.FindWithTag("XMBP");
                    if (obj != null)
                        obj.GetComponent<XMBP>().setBP(name);
                }
                else if (testModule.type == "FC")
                {
                    GameObject obj = GameObject.FindWithTag("XMFC");
                    if (obj != null)
                        obj.GetComponent<XMFC>().setFC(name);
                }
                else if (testModule.type == "LM")
                {
                    GameObject obj = GameObject.FindWithTag("XMLM");
                    if (obj != null)
                        obj.GetComponent<XMLM>().setLM(name);
                }
            }
            // If no handler put LevelHandler into a test module, the selection is cleared with an
            // empty name.
            if(!LevelHandler.InTestModule)
                LevelHandler.SetTestModule("");
        }
    }
    /// <summary>
    /// Reads and clears WasInTest in one call, so only the first call after a test finishes returns
    /// true.
    /// </summary>
    public bool checkDoneModule()
    {
        var testDone = LevelHandler.WasInTest;
        if (testDone)
            LevelHandler.WasInTest = false;

        return testDone;
    }
    public bool checkPassedModule()
    {
        return LevelHandler.UserPassedModule("", "");
    }
    public bool canRetakeModule()
    {
        return LevelHandler.CanRepeatModule("");
    }
    /// <summary>
    /// The next level name is read before UpdateLevel(1) advances the progress, so the name belongs
    /// to the level after the current one, not after the updated one.
    /// </summary>
    public void goNextLevel()
    {
        string nName = LevelHandler.GetNextLevelName();

        //Progress to next level
        LevelHandler.UpdateLevel(1);

        // "END" is turned into the login level name so finishing the last level goes back to
        // "xmlogin".
        if (nName == "END")
            nName = "xmlogin";
        if (nName != "")
        {
            LevelHandler.NextLevel = nName;
            // NextLevel is set even when no scene is loaded because myScript or theGame is
            // missing.
            if (myScript != null && myScript.theGame != null)
            {
                if (LevelHandler.WasVR)
                    UnityEngine.SceneManagement.SceneManager.LoadScene("VRScene");
                else
                    UnityEngine.SceneManagement.SceneManager.LoadScene("RunScene");
            }
        }
    }
    /// <summary>
    /// Mirrors goNextLevel: the previous level name is taken before UpdateLevel(-1) moves progress
    /// back, and an empty name leaves both NextLevel and the scene unchanged.
    /// </summary>
    public void goLastLevel()
    {
        string lName = LevelHandler.GetLastLevelName();

        //Go back to previous level
        LevelHandler.UpdateLevel(-1);

        if (lName != "")
        {
            LevelHandler.NextLevel = lName;
            if (myScript != null && myScript.theGame != null)
            {
                if (LevelHandler.WasVR)
                    UnityEngine.SceneManagement.SceneManager.LoadScene("VRScene");
                else
                    UnityEngine.SceneManagement.SceneManager.LoadScene("RunScene");
            }
        }
    }
    public string getBranchPoint()
    {
        return LevelHandler.GetBranchPathPoint();
    }
    public void setDebugMode(bool _tf)
    {
        LevelHandler.DoDebug = _tf;
    }
    public bool getDebugMode()
    {
        return LevelHandler.DoDebug;
    }
    /// <summary>
    /// A negative index opens the current script only when its scriptEditor is set; an index at or
    /// past storedObjs.Count does nothing and logs nothing.
    /// </summary>
    public void scriptEditor(int index = -1)
    {
        //Open current script editor
        if (index < 0)
        {
            if (myScript != null && myScript.scriptEditor != null)
                myScript.OpenScript();
        }
        else if(index < storedObjs.Count)
        {
            var obj = storedObjs[index];
            var scriptObj = obj.GetComponent<RunLUA>();
            // A stored object without a script gets a RunLUA added first, so opening its editor
            // also attaches a script component.
            if (scriptObj == null)
                scriptObj = obj.AddComponent<RunLUA>();

            if (scriptObj != null)
                scriptObj.OpenScript();
        }
    }
    /// <summary>
    /// Returns the matching file names, without folders, joined by commas, for example
    /// "a.txt,b.png"; an empty result is "". An empty type becomes "*.*" as the Directory.GetFiles
    /// search pattern.
    /// </summary>
    public string listFiles(string folder = "", string type = "")
    {
        string sendVal = "";

        if (type == "")
            type = "*.*";

        // When a level is being edited, the folder is first looked up inside that level's
        // directory under the data folder; a path that escapes the data folder resolves to null
        // and is skipped.
        string levelDir = LevelHandler.EditorSaveLevel != "" ? ResolveDataPath(Path.Combine(LevelHandler.EditorSaveLevel, folder)) : null;
        string folderDir = ResolveDataPath(folder);

        // Only one directory is listed: the level folder if it exists, else the plain folder, else
        // the data folder root.
        if (levelDir != null && Directory.Exists(levelDir))
        {
            string[] files = Directory.GetFiles(levelDir, type);
            for (int i = 0; i < files.Length; i++)
            {
                if (sendVal != "")
                    sendVal += ",";
                sendVal += Path.GetFileName(files[i]);
            }
        }
        else if(folderDir != null && Directory.Exists(folderDir))
        {
            string[] files = Directory.GetFiles(folderDir, type);
            for (int i = 0; i < files.Length; i++)
            {
                if (sendVal != "")
                    sendVal += ",";
                sendVal += Path.GetFileName(files[i]);
            }
        }
        else
        {
            string[] files = Directory.GetFiles(LevelHandler.GetDataDir(), type);
            for (int i = 0; i < files.Length; i++)
            {
                if (sendVal != "")
                    sendVal += ",";
                sendVal += Path.GetFileName(files[i]);
            }
        }

        return sendVal;
    }
    /// <summary>
    /// Returns the absolute path for relativePath only if it stays inside the data folder, else
    /// null. With data folder "/d", "maps/a.txt" gives "/d/maps/a.txt", while "../x" gives "/x",
    /// which fails the prefix test and returns null. A rooted relativePath replaces the base in
    /// Path.Combine, so an absolute path elsewhere is rejected too.
    /// </summary>
    private static string ResolveDataPath(string relativePath)
    {
        string baseDir = Path.GetFullPath(Path.Combine(LevelHandler.GetDataDir(), "."));
        string fullPath = Path.GetFullPath(Path.Combine(baseDir, relativePath));
        // Comparing against the base plus a separator stops a sibling such as "/d2" from passing
        // as inside "/d".
        string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
        // The exact base folder itself is allowed, which lets listFiles use an empty folder name.
        if (fullPath == baseDir || fullPath.StartsWith(prefix, StringComparison.Ordinal))
            return fullPath;
        return null;
    }
    /// <summary>
    /// Writes one line, replacing the file unless append is true; StreamWriter creates the file but
    /// not missing folders.
    /// </summary>
    public void saveTextLine(string line, string fileName, bool append = false)
    {
        string filePath = ResolveDataPath(fileName);
        if (filePath == null)
        {
            debugLog("File is outside the data folder: " + fileName);
            return;
        }
        using (StreamWriter sw = new StreamWriter(filePath, append))
        {
            sw.WriteLine(line);
        }
    }
    /// <summary>
    /// Writes each string of lines as its own line in one open of the file, with the same overwrite
    /// or append rule as saveTextLine.
    /// </summary>
    public void saveTextLines(string[] lines, string fileName, bool append = false)
    {
        string filePath = ResolveDataPath(fileName);
        if (filePath == null)
        {
            debugLog("File is outside the data folder: " + fileName);
            return;
        }
        using (StreamWriter sw = new StreamWriter(filePath, append))
        {
            foreach(var line in lines)
                sw.WriteLine(line);
        }
    }
    /// <summary>
    /// Returns only the first line of the file, or "" when the path is outside the data folder or
    /// the file does not exist; for an existing empty file ReadLine gives null, which is what is
    /// returned.
    /// </summary>
    public string loadTextLine(string fileName)
    {
        string sendLine = "";
        string filePath = ResolveDataPath(fileName);

        if (filePath != null && File.Exists(filePath))
        {
            using (StreamReader sr = new StreamReader(filePath))
            {
                sendLine = sr.ReadLine();
            }
        }
        else
        {
            return "";
        }

        return sendLine;
    }
    public void loadWebText(string filename, string globalname)
    {
        if (filename.Contains("http") || filename.Contains("www."))
        {
            if(globalname != "" && myScript != null)
                myScript.LoadTextFromWeb(filename, globalname, false);
        }
    }
    /// <summary>
    /// Same checks as loadWebText; the true argument selects the byte form of the same
    /// LoadTextFromWeb call.
    /// </summary>
    public void loadWebBytes(string filename, string globalname)
    {
        if (filename.Contains("http") || filename.Contains("www."))
        {
            if (globalname != "" && myScript != null)
                myScript.LoadTextFromWeb(filename, globalname, true);
        }
    }
    /// <summary>
    /// Encodes the string's UTF-8 bytes as Base64, for example "hi" becomes "aGk="; an empty string
    /// gives "".
    /// </summary>
    public string toBase64(string input)
    {
        if (input != "")
            return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(input));

        return "";
    }
    /// <summary>
    /// Reverses toBase64; input that is not valid Base64 makes Convert.FromBase64String throw a
    /// FormatException.
    /// </summary>
    public string base64ToString(string input)
    {
        if (input != "")
            return Encoding.UTF8.GetString(System.Convert.FromBase64String(input));

        return "";
    }
    /// <summary>
    /// An empty string gives an empty array instead of calling the encoder.
    /// </summary>
    public byte[] stringToUTF8(string input)
    {
        if (input != "")
            return Encoding.UTF8.GetBytes(input);

        return new byte[] { };
    }
    public string byteUTF8ToString(byte[] input)
    {
        if (input.Length > 0)
            return Encoding.UTF8.GetString(input);

        return "";
    }
    /// <summary>
    /// Joins every non-empty line of the file with commas, so lines "a", "", "b" give "a,b"; a
    /// missing file or a path outside the data folder gives "".
    /// </summary>
    public string loadTextLines(string fileName)
    {
        string filePath = ResolveDataPath(fileName);
        if (filePath != null && File.Exists(filePath))
        {
            string sendLine = "";
            using (StreamReader sr = new StreamReader(filePath))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    if(line != "")
                    {
                        if (sendLine == "")
                            sendLine = line;
                        else
                            sendLine += ","+ line;
                    }
                    line = sr.ReadLine();
                }
            }
            return sendLine;
        }

        return "";
    }
    public void quitApp()
    {
        Application.Quit();
    }
    public void setPlayerEnabled(bool _tf)
    {
        LevelHandler.EnablePlayer = _tf;
    }
    public bool playerEnabled()
    {
        return LevelHandler.EnablePlayer;
    }
    public void setPlayerHidden(bool _tf)
    {
        LevelHandler.HidePlayer = _tf;
    }
    public bool playerHidden()
    {
        return LevelHandler.HidePlayer;
    }
    public void setPlayerFly(bool _tf)
    {
        LevelHandler.FlyPlayer = _tf;
    }
    public bool getPlayerFly()
    {
        return LevelHandler.FlyPlayer;
    }
    /// <summary>
    /// Expects "r,g,b" or "r,g,b,a" with values read by float.TryParse. Fewer than three parts
    /// leave the colour white at 1,1,1,1; three parts keep alpha 1. A part that fails to parse
    /// becomes 0, so "1,x,1" gives green 0.
    /// </summary>
    public void setPlayerColor(string color)
    {
        string[] vals = color.Split(',');
        float r = 1f;
        float g = 1f;
        float b = 1f;
        float a = 1f;
        if (vals.Length > 3)
        {
            float.TryParse(vals[0], out r);
            float.TryParse(vals[1], out g);
            float.TryParse(vals[2], out b);
            float.TryParse(vals[3], out a);
        }
        else if (vals.Length > 2)
        {
            float.TryParse(vals[0], out r);
            float.TryParse(vals[1], out g);
            float.TryParse(vals[2], out b);
        }
        LevelHandler.playerColor = new Color(r, g, b, a);
    }
    /// <summary>
    /// Writes the four channels as "r,g,b,a", the same order setPlayerColor reads.
    /// </summary>
    public string getPlayerColor()
    {
        return LevelHandler.playerColor.r.ToString() + "," + 
            LevelHandler.playerColor.g.ToString() + "," + 
            LevelHandler.playerColor.b.ToString() + "," + 
            LevelHandler.playerColor.a.ToString();
    }
    public void switchLookButton(bool _tf)
    {
        LevelHandler.LookButtonSwitch = _tf;
    }
    /// <summary>
    /// Switches the global quality setting between no shadows and all shadows; it is not limited to
    /// one light.
    /// </summary>
    public void enableShadows(bool _tf)
    {
        if (_tf == false)
            UnityEngine.QualitySettings.shadows = ShadowQuality.Disable;
        else
            UnityEngine.QualitySettings.shadows = ShadowQuality.All;
    }
    /// <summary>
    /// Player type codes used here: 0 third person, 1 first-person fly, 2 third person with mouse,
    /// 3 first person. None of them change the type during a VR session.
    /// </summary>
    public void thirdPerson()
    {
        if(!LevelHandler.WasVR)
            LevelHandler.PlayerType = 0;
    }
    public void firstPersonFly()
    {
        if (!LevelHandler.WasVR)
            LevelHandler.PlayerType = 1;
    }
    public void firstPerson()
    {
        if (!LevelHandler.WasVR)
            LevelHandler.PlayerType = 3;
    }
    public void thirdPersonMouse()
    {
        if (!LevelHandler.WasVR)
            LevelHandler.PlayerType = 2;
    }
    public void setVRTeleport(bool _tf)
    {
        LevelHandler.PlayerVRTeleport = _tf;
    }
    public bool getVRTeleport()
    {
        return LevelHandler.PlayerVRTeleport;
    }
    /// <summary>
    /// The name is matched against the list without regard to case, but is stored with the caller's
    /// own spelling; a name not in the list leaves the current button unchanged.
    /// </summary>
    public void setVRTeleButton(string name)
    {
        var options = new string[] { "Triggers", "MainTrigger", "SecondaryTrigger", "Start", "One", "Two", "Three", "Four", "PrimaryThumb", "SecondaryThumb", "TouchL", "TouchR" };
        for(int i = 0; i < options.Length; i++)
        {
            if(name.ToLower() == options[i].ToLower())
            {
                LevelHandler.vrTeleButton = name;
                break;
            }
        }
    }
    public string getVRTeleButton()
    {
        return LevelHandler.vrTeleButton;
    }
    /// <summary>
    /// The terrain object is cached in LevelHandler, and the "Terrain" tag is searched only while
    /// the cache is empty; the found object, even null, is stored back.
    /// </summary>
    public void showTerrain(bool _tf = true)
    {
        var terrainObj = LevelHandler.GetTerrainObj();
        if (terrainObj == null)
        {
            terrainObj = GameObject.FindWithTag("Terrain");
            LevelHandler.SetTerrainObj(terrainObj);
        }

        if (terrainObj != null)
            terrainObj.SetActive(_tf);
    }
    /// <summary>
    /// Uses the same cached terrain lookup as showTerrain, then passes a fixed 513 by 513 size with
    /// the scale to ReplaceTerrainHeights on the current script.
    /// </summary>
    public void loadTerrainHeightmap(string filename, float scale = 1f)
    {
        var terrainObj = LevelHandler.GetTerrainObj();
        if (terrainObj == null)
        {
            terrainObj = GameObject.FindWithTag("Terrain");
            LevelHandler.SetTerrainObj(terrainObj);
        }

        if (myScript != null && terrainObj != null)
            myScript.ReplaceTerrainHeights(terrainObj, filename, 513, 513, scale);
    }
    /// <summary>
    /// A value without commas sets only the x angle. Three or more comma parts set x, y and z; with
    /// exactly two parts neither branch applies and the rotation is written back unchanged.
    /// Unparseable parts become 0.
    /// </summary>
    public void setSunAngle(string angle = "")
    {
        GameObject obj = GameObject.FindWithTag("Sun");
        if (obj != null)
        {
            var angles = obj.transform.localEulerAngles;
            float x = 0f;
            float y = 0f;
            float z = 0f;
            if (angle.Contains(","))
            {
                var vals = angle.Split(',');
                if (vals.Length > 2)
                {
                    float.TryParse(vals[0], out x);
                    float.TryParse(vals[1], out y);
                    float.TryParse(vals[2], out z);

                    angles.x = x;
                    angles.y = y;
                    angles.z = z;
                }
                else if (vals.Length == 1) 
                {
                    float.TryParse(vals[0], out x);

                    angles.x = x;
                }
            }
            else
            {
                float.TryParse(angle, out x);

                angles.x = x;
            }

            obj.transform.localEulerAngles = angles;
        }
    }
    /// <summary>
    /// Clamps the strength to the 0 to 1 range Light.shadowStrength uses, so 1.5 becomes 1 and -0.2
    /// becomes 0.
    /// </summary>
    public void setSunShadowStrength(float strength)
    {
        GameObject obj = GameObject.FindWithTag("Sun");
        if (obj != null)
        {
            var light = obj.GetComponent<Light>();
            if (light != null)
            {
                if (strength < 0)
                    strength = 0;
                if (strength > 1)
                    strength = 1;

                light.shadowStrength = strength;
            }
        }
    }
    /// <summary>
    /// Returns 0 when there is no "Sun" object or it has no Light, which matches a real strength of
    /// 0.
    /// </summary>
    public float getSunShadowStrength()
    {
        GameObject obj = GameObject.FindWithTag("Sun");
        if (obj != null)
        {
            var light = obj.GetComponent<Light>();
            if (light != null)
            {
                return light.shadowStrength;
            }
        }

        return 0;
    }
    /// <summary>
    /// Changes only the x angle of the sun's local rotation and keeps y and z.
    /// </summary>
    public void setSunAngle(float angle)
    {
        GameObject obj = GameObject.FindWithTag("Sun");
        if (obj != null)
        {
            var eAng = obj.transform.localEulerAngles;
            eAng.x = angle;
            obj.transform.localEulerAngles = eAng;
        }
    }
    /// <summary>
    /// Returns "x,y,z" of the local Euler angles, or "" when no "Sun" object exists. Unity reports
    /// these in the 0 to 360 range, so an angle set to -30 reads back as 330.
    /// </summary>
    public string getSunAngle()
    {
        string sendAngle = "";
        GameObject obj = GameObject.FindWithTag("Sun");
        if (obj != null)
        {
            var angles = obj.transform.localEulerAngles;
            sendAngle += angles.x.ToString()+","+ angles.y.ToString() + "," + angles.z.ToString();
        }
        return sendAngle;
    }
    /// <summary>
    /// Does nothing without a current script or with an empty name; all map arguments are passed
    /// through unchanged to CreateNewMaterial.
    /// </summary>
    public void createGlobalMaterial(string name, string texturemap, string metallicmap = "", string normalmap = "", string heightmap = "", string emissionmap = "", bool applyToSelf = false)
    {
        if (myScript != null && name != "")
        {
            myScript.CreateNewMaterial(name, texturemap, metallicmap, normalmap, heightmap, emissionmap, applyToSelf);
        }
    }
    public void deleteGlobalMaterial(string name)
    {
        LevelHandler.removeMaterial(name);
    }
    /// <summary>
    /// Empties the point list of the current script and then calls UpdateLine so the change takes
    /// effect; with no line renderer the points are kept and only a message is logged.
    /// </summary>
    public void clearLine()
    {
        if (myScript != null && myScript.m_Line != null)
        {
            myScript.m_LinePoints.Clear();
            UpdateLine();
        }
        if (myScript != null && myScript.m_Line == null)
        {
            debugLog("No line renderer attached!");
        }
    }
    /// <summary>
    /// Accepts "x,y,z" or "x,y"; two values give z 0, so "1,2" adds (1,2,0). A single value adds
    /// nothing.
    /// </summary>
    public void addLinePoint(string xyz)
    {
        float x = 0f;
        float y = 0f;
        float z = 0f;
        var vals = xyz.Split(',');
        if (vals.Length > 2)
        {
            float.TryParse(vals[0], out x);
            float.TryParse(vals[1], out y);
            float.TryParse(vals[2], out z);
            addLinePoint(x, y, z);
        }
        else if (vals.Length > 1)
        {
            float.TryParse(vals[0], out x);
            float.TryParse(vals[1], out y);
            addLinePoint(x, y, z);
        }
        if (myScript != null && myScript.m_Line == null)
        {
            debugLog("No line renderer attached!");
        }
    }
    /// <summary>
    /// Appends the point and calls UpdateLine only when the current script has a line renderer.
    /// </summary>
    public void addLinePoint(float x, float y, float z)
    {
        if (myScript != null && myScript.m_Line != null)
        {
            myScript.m_LinePoints.Add(new Vector3(x, y, z));
            UpdateLine();
        }
        if (myScript != null && myScript.m_Line == null)
        {
            debugLog("No line renderer attached!");
        }
    }
    public void setLinePoint(int pointNo, string xyz)
    {
        // A negative index or one past the end leaves the line unchanged.
        if (myScript != null && myScript.m_LinePoints.Count > pointNo)
        {
            float x = 0f;
            float y = 0f;
            float z = 0f;
            var vals = xyz.Split(',');
            if (vals.Length > 2)
            {
                float.TryParse(vals[0], out x);
                float.TryParse(vals[1], out y);
                float.TryParse(vals[2], out z);
                setLinePoint(pointNo, x, y, z);
            }
            else if (vals.Length > 1)
            {
                float.TryParse(vals[0], out x);
                float.TryParse(vals[1], out y);
                setLinePoint(pointNo, x, y, z);
            }
        }
        if (myScript != null && myScript.m_Line == null)
        {
            debugLog("No line renderer attached!");
        }
    }
    /// <summary>
    /// Replaces an existing point and never inserts one; the index must be from 0 to Count-1 and a
    /// line renderer must be attached.
    /// </summary>
    public void setLinePoint(int pointNo, float x, float y, float z)
    {
        if (myScript != null  && myScript.m_Line != null && pointNo >= 0 && myScript.m_LinePoints.Count > pointNo)
        {
            myScript.m_LinePoints[pointNo] = new Vector3(x, y, z);
            UpdateLine();
        }
        if (myScript != null && myScript.m_Line == null)
        {
            debugLog("No line renderer attached!");
        }
    }
}
