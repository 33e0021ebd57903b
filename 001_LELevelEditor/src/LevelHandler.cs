using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Static state shared by every scene: data folder and level names, player and VR flags, the Lua
/// globals, global scripts, object groups and materials, and the XML database with its login,
/// level progression and test-module session. Being static, it outlives scene loads.
/// </summary>
public static class LevelHandler
{
	//DATA FOLDER AND LEVELS
	private static string dataDir = "";
	public static string EditorSaveLevel = "";
	public static string NextLevel = "";

	//PLAYER, SCENE AND EDITOR FLAGS
	public static bool WasVR = false;
	public static int PlayerType = 0;
	public static bool EnablePlayer = true;
	public static bool HidePlayer = false;
	public static bool FlyPlayer = true;
	public static Color playerColor = Color.white;
	public static bool LookButtonSwitch = false;
	public static float LoadTime = 1.0f;
	public static bool sceneLoaded = false;
	public static int FPS = 0;
	public static bool DoDebug = false;
	public static bool ScriptEditorOpen = false;
	public static bool ShowBackBtn = false;
	public static bool EditorShortcut = true;
	public static bool DidLoadCMDs = false;
	public static bool ForceUniform = true;
	public static bool ForceNonUniform = false;
	public static bool enableTriggerClick = false;
	// Element 0 must be "Untagged": the tag dropdown resets to index 0 for empty text.
	public static readonly string[] validTags = { "Untagged", "Player", "Respawn", "Finish", "GameController", "Waypoint", "Sun", "Terrain" };

	//VR SETTINGS
	public static bool flipVRHands = false;
	public static bool rotateVR = true;
	public static bool snapVR = true;
	public static bool showVRHands = true;
	public static bool showVRBody = true;
	public static bool defaultVRGrab = true;
	public static bool PlayerVRTeleport = false;
	public static string vrTeleButton = "Triggers";

	//XML SESSION FLAGS
	public static bool SimplifiedLogin = false;
	public static bool InTestModule = false;
	public static bool WasInTest = false;

	private static Dictionary<string, int> globalInts = new Dictionary<string, int>();
	private static Dictionary<string, float> globalFloats = new Dictionary<string, float>();
	private static Dictionary<string, string> globalStrings = new Dictionary<string, string>();
	private static Dictionary<string, bool> globalBools = new Dictionary<string, bool>();
	private static Dictionary<string, string> globalScripts = new Dictionary<string, string>();
	private static Dictionary<string, List<RunLUA>> objectGroups = new Dictionary<string, List<RunLUA>>();
	private static Dictionary<string, Material> globalMaterials = new Dictionary<string, Material>();
	private static RunLUA editorRunLua;
	private static GameObject terrainObj;

	private static XMDB database = new XMDB();
	private static string xmlFile = "";
	private static string currentTestID = "";
	private static int currentLevel = -1;
	private static string currentModuleID = "";
	private static XMTestResult lastResult;
	private static string branchPathPoint = "";

	// The login level; the callers also send the learner there after "END".
	private const string LoginLevel = "xmlogin";

	public static string GetDataDir()
	{
		// Until a scene sets it, the data folder is the streaming assets folder both scenes use.
		if (dataDir == "")
		{
			return Application.streamingAssetsPath;
		}
		return dataDir;
	}

	public static void SetDataDir(string dir)
	{
		dataDir = dir;
	}

	//GLOBAL VARIABLES
	public static void storeInt(string name, int value)
	{
		globalInts[name] = value;
	}

	public static int getInt(string name)
	{
		int value;
		globalInts.TryGetValue(name, out value);
		return value;
	}

	public static void deleteInt(string name)
	{
		globalInts.Remove(name);
	}

	public static void storeFloat(string name, float value)
	{
		globalFloats[name] = value;
	}

	public static float getFloat(string name)
	{
		float value;
		globalFloats.TryGetValue(name, out value);
		return value;
	}

	public static void deleteFloat(string name)
	{
		globalFloats.Remove(name);
	}

	public static void storeString(string name, string value)
	{
		globalStrings[name] = value;
	}

	public static string getStr(string name)
	{
		string value;
		if (globalStrings.TryGetValue(name, out value))
		{
			return value;
		}
		return "";
	}

	public static void deleteStr(string name)
	{
		globalStrings.Remove(name);
	}

	public static void storeBool(string name, bool value)
	{
		globalBools[name] = value;
	}

	public static bool getBool(string name)
	{
		bool value;
		globalBools.TryGetValue(name, out value);
		return value;
	}

	public static void deleteBool(string name)
	{
		globalBools.Remove(name);
	}

	// Clears the four value stores only; scripts, groups and materials have their own deletes.
	public static void clearAll()
	{
		globalInts.Clear();
		globalFloats.Clear();
		globalStrings.Clear();
		globalBools.Clear();
	}

	//GLOBAL SCRIPTS
	public static void addScript(string name, string script, bool overwrite = false)
	{
		if (overwrite || !globalScripts.ContainsKey(name))
		{
			globalScripts[name] = script;
		}
	}

	public static string getScript(string name)
	{
		string script;
		if (globalScripts.TryGetValue(name, out script))
		{
			return script;
		}
		return "";
	}

	public static void deleteScript(string name)
	{
		globalScripts.Remove(name);
	}

	//OBJECT GROUPS
	// RunLUA adds itself to "ALL" in both Awake and OnEnable, so adding is idempotent.
	public static void addToGroup(string name, RunLUA lua)
	{
		List<RunLUA> members;
		if (!objectGroups.TryGetValue(name, out members))
		{
			members = new List<RunLUA>();
			objectGroups[name] = members;
		}
		if (!members.Contains(lua))
		{
			members.Add(lua);
		}
	}

	public static void removeFromGroup(string name, RunLUA lua)
	{
		List<RunLUA> members;
		if (objectGroups.TryGetValue(name, out members))
		{
			members.Remove(lua);
			if (members.Count == 0)
			{
				objectGroups.Remove(name);
			}
		}
	}

	public static void removeFromAllGroups(RunLUA lua)
	{
		foreach (string name in new List<string>(objectGroups.Keys))
		{
			removeFromGroup(name, lua);
		}
	}

	public static string checkGroups(RunLUA lua)
	{
		List<string> names = new List<string>();
		foreach (KeyValuePair<string, List<RunLUA>> group in objectGroups)
		{
			if (group.Value.Contains(lua))
			{
				names.Add(group.Key);
			}
		}
		return string.Join(",", names);
	}

	// Runs the Lua text in each member's own state. A command may disable or destroy members,
	// which edits the group, so the loop walks a copy; one failing member does not stop the rest.
	public static void sendGroupCommand(string name, string command)
	{
		foreach (RunLUA lua in GroupCopy(name))
		{
			if (lua == null)
			{
				continue;
			}
			try
			{
				lua.ExecuteScript(command, false, false);
			}
			catch (Exception e)
			{
				if (DoDebug)
				{
					Debug.Log("Group '" + name + "' command failed on " + lua.gameObject.name + ": " + e.Message);
				}
			}
		}
	}

	// "Destroy" in the Lua API destroys objects: every member's GameObject goes, then the group.
	public static void destroyGroup(string name)
	{
		foreach (RunLUA lua in GroupCopy(name))
		{
			if (lua != null)
			{
				lua.destroySelf();
			}
		}
		objectGroups.Remove(name);
	}

	// Moves every member by the "x,y,z" amount in world space.
	public static void moveGroup(string groupName, string moveAmount)
	{
		ForEachMember(groupName, moveAmount, (t, amount) => t.position = t.position + amount);
	}

	// Adds the "x,y,z" degrees to every member's euler angles, as rotateStored does.
	public static void rotateGroup(string groupName, string rotateAmount)
	{
		ForEachMember(groupName, rotateAmount, (t, amount) => t.eulerAngles = t.eulerAngles + amount);
	}

	// Multiplies every member's local scale by the "x,y,z" factors.
	public static void scaleGroup(string groupName, string scaleAmount)
	{
		ForEachMember(groupName, scaleAmount, (t, amount) => t.localScale = Vector3.Scale(t.localScale, amount));
	}

	// Applies the parsed "x,y,z" amount to each member's transform; an amount that does not parse changes nothing.
	private static void ForEachMember(string groupName, string amountText, Action<Transform, Vector3> apply)
	{
		Vector3 amount;
		if (!ParseVector(amountText, out amount))
		{
			return;
		}
		foreach (RunLUA lua in GroupCopy(groupName))
		{
			if (lua != null)
			{
				apply(lua.transform, amount);
			}
		}
	}

	public static void clearObjectGroups()
	{
		objectGroups.Clear();
	}

	private static List<RunLUA> GroupCopy(string name)
	{
		List<RunLUA> members;
		if (objectGroups.TryGetValue(name, out members))
		{
			return new List<RunLUA>(members);
		}
		return new List<RunLUA>();
	}

	// Same rule as the other "x,y,z" readers: at least three parts, unparsable parts become 0.
	private static bool ParseVector(string csv, out Vector3 v)
	{
		float x = 0;
		float y = 0;
		float z = 0;
		string[] parts = csv.Split(',');
		if (parts.Length > 2)
		{
			float.TryParse(parts[0], out x);
			float.TryParse(parts[1], out y);
			float.TryParse(parts[2], out z);
		}
		v = new Vector3(x, y, z);
		return parts.Length > 2;
	}

	//GLOBAL MATERIALS
	public static void addMaterial(string name, Material mat)
	{
		globalMaterials[name] = mat;
	}

	public static Material getMaterial(string name)
	{
		Material mat;
		globalMaterials.TryGetValue(name, out mat);
		return mat;
	}

	// Only forgets the name; the material may be a project asset, so it is not destroyed.
	public static void removeMaterial(string name)
	{
		globalMaterials.Remove(name);
	}

	//EDITOR SELECTION AND TERRAIN
	public static RunLUA GetEditorRunLua()
	{
		return editorRunLua;
	}

	public static void SetEditorRunLua(RunLUA lua)
	{
		editorRunLua = lua;
	}

	public static GameObject GetTerrainObj()
	{
		return terrainObj;
	}

	public static void SetTerrainObj(GameObject terrain)
	{
		terrainObj = terrain;
	}

	//XML DATABASE
	// The live instance: callers add users to it and then call SaveXMLDB.
	public static XMDB XMDB()
	{
		return database;
	}

	public static void SetXMDB(XMDB db)
	{
		database = db;
	}

	public static void SetXMLFile(string path)
	{
		xmlFile = path;
	}

	// Writes the database in the layout XMLReader reads back.
	public static void SaveXMLDB()
	{
		string path = xmlFile;
		if (path == "")
		{
			path = Path.Combine(Application.streamingAssetsPath, "XML", "database.xml");
		}

		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter writer = XmlWriter.Create(path, settings))
			{
				WriteDB(writer, database);
			}
			xmlFile = path;
		}
		catch (Exception e)
		{
			Debug.LogError("Could not save the XML database to " + path + ": " + e.Message);
		}
	}

	// Section order matters to the reader: each section's start tag stores the last record of the
	// one before it. Numbers use the current culture, as the reader parses them.
	private static void WriteDB(XmlWriter w, XMDB db)
	{
		w.WriteStartDocument();
		w.WriteStartElement("XMLDB");

		w.WriteStartElement("Users");
		foreach (XMUser u in db.users)
		{
			w.WriteStartElement("User");
			WriteLeaf(w, "TestID", u.testID);
			WriteLeaf(w, "Name", u.name);
			WriteLeaf(w, "DateOfBirth", u.dob);
			WriteLeaf(w, "Gender", u.gender);
			WriteLeaf(w, "PassHash", u.passHash);
			WriteLeaf(w, "Class", u.className);
			WriteLeaf(w, "CurrentLevel", u.currentLevel);
			WriteLeaf(w, "Program", u.program);
			WriteLeaf(w, "YearOfStudy", u.yearofstudy);
			w.WriteEndElement();
		}
		w.WriteEndElement();

		w.WriteStartElement("TestModules");
		foreach (XMTestModule t in db.tests)
		{
			w.WriteStartElement("TestModule");
			WriteLeaf(w, "ModuleID", t.moduleID);
			// The type must come before the content; an unknown type is written without either.
			switch (t.type.ToUpper())
			{
				case "MC":
					WriteLeaf(w, "ModuleType", "MC");
					w.WriteStartElement("Questions");
					foreach (MCQuestion q in t.mc.questions)
					{
						w.WriteStartElement("Question");
						WriteLeaf(w, "Label", q.label);
						w.WriteStartElement("Options");
						foreach (string o in q.options)
						{
							WriteLeaf(w, "Option", o);
						}
						w.WriteEndElement();
						WriteLeaf(w, "Answer", q.answer);
						w.WriteEndElement();
					}
					w.WriteEndElement();
					break;
				case "BP":
					WriteLeaf(w, "ModuleType", "BranchingPath");
					w.WriteStartElement("Points");
					foreach (BPPoint p in t.bp.points)
					{
						w.WriteStartElement("Point");
						WriteLeaf(w, "Name", p.name);
						WriteLeaf(w, "Task", p.task);
						w.WriteStartElement("Exits");
						foreach (BPExit e in p.exits)
						{
							w.WriteStartElement("Exit");
							WriteLeaf(w, "Label", e.label);
							WriteLeaf(w, "ExitPoint", e.point);
							w.WriteEndElement();
						}
						w.WriteEndElement();
						w.WriteEndElement();
					}
					w.WriteEndElement();
					w.WriteStartElement("CorrectPath");
					foreach (string c in t.bp.correctPath)
					{
						WriteLeaf(w, "CorrectPoint", c);
					}
					w.WriteEndElement();
					break;
				case "FC":
					// No "FlowChart" element: the reader would start a new, empty stage list.
					WriteLeaf(w, "ModuleType", "FlowChart");
					w.WriteStartElement("Stages");
					foreach (string s in t.fc.correctOrder)
					{
						WriteLeaf(w, "Stage", s);
					}
					w.WriteEndElement();
					break;
				case "LM":
					WriteLeaf(w, "ModuleType", "LabelMatch");
					w.WriteStartElement("Questions");
					foreach (LMQuestion q in t.lm.questions)
					{
						w.WriteStartElement("Question");
						WriteLeaf(w, "Label", q.label);
						w.WriteStartElement("Terms");
						foreach (string s in q.terms)
						{
							WriteLeaf(w, "Term", s);
						}
						w.WriteEndElement();
						w.WriteStartElement("Descriptions");
						foreach (string s in q.descriptions)
						{
							WriteLeaf(w, "Description", s);
						}
						w.WriteEndElement();
						w.WriteEndElement();
					}
					w.WriteEndElement();
					break;
			}
			WriteLeaf(w, "PassRate", t.passRate.ToString());
			WriteLeaf(w, "AllowRetake", t.allowRetake ? "1" : "0");
			w.WriteEndElement();
		}
		w.WriteEndElement();

		w.WriteStartElement("TestResults");
		foreach (XMTestResult r in db.results)
		{
			w.WriteStartElement("TestResult");
			WriteLeaf(w, "TestID", r.testID);
			WriteLeaf(w, "ModuleID", r.moduleID);
			WriteLeaf(w, "Completed", r.completed);
			WriteLeaf(w, "Result", r.result.ToString());
			w.WriteEndElement();
		}
		w.WriteEndElement();

		w.WriteStartElement("Classes");
		foreach (XMClass c in db.classes)
		{
			w.WriteStartElement("ClassInfo");
			WriteLeaf(w, "ClassName", c.name);
			w.WriteStartElement("LevelOrder");
			foreach (string level in c.levels)
			{
				WriteLeaf(w, "Level", level);
			}
			w.WriteEndElement();
			w.WriteEndElement();
		}
		w.WriteEndElement();

		w.WriteEndElement();
		w.WriteEndDocument();
	}

	// Always a full end tag: the reader takes the node after the start tag as the value, so a
	// self-closed empty element would hand it the next element instead.
	private static void WriteLeaf(XmlWriter w, string name, string value)
	{
		w.WriteStartElement(name);
		w.WriteString(value);
		w.WriteFullEndElement();
	}

	// MD5 of the UTF-8 text as 32 lowercase hex digits.
	public static string GetHash(string input)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	//USERS AND LOGIN
	// Outcomes other than a match come back as sentinel names. Simplified login never asks for a
	// password, so the hash is not checked then.
	public static XMUser GetUser(string name, string passHash)
	{
		foreach (XMUser u in database.users)
		{
			if (u.name == name)
			{
				if (SimplifiedLogin || u.passHash == passHash)
				{
					return u;
				}
				XMUser wrongPass = new XMUser();
				wrongPass.name = "_WRONGPASS";
				return wrongPass;
			}
		}
		XMUser unknown = new XMUser();
		unknown.name = "_NULL";
		return unknown;
	}

	// Only the ID is kept; the user is looked up when needed, so a reloaded database still works.
	public static void SetTestID(string testID)
	{
		currentTestID = testID;
	}

	// Back to the title state: no user, level, module, result or branch point. The database,
	// SimplifiedLogin and everything outside the XML session are kept.
	public static void TitleDataReset()
	{
		currentTestID = "";
		currentLevel = -1;
		currentModuleID = "";
		lastResult = null;
		branchPathPoint = "";
		InTestModule = false;
		WasInTest = false;
	}

	private static XMUser CurrentUser()
	{
		if (currentTestID == "")
		{
			return null;
		}
		foreach (XMUser u in database.users)
		{
			if (u.testID == currentTestID)
			{
				return u;
			}
		}
		return null;
	}

	private static XMClass CurrentClass()
	{
		XMUser u = CurrentUser();
		if (u == null)
		{
			return null;
		}
		foreach (XMClass c in database.classes)
		{
			if (c.name == u.className)
			{
				return c;
			}
		}
		return null;
	}

	private static string LevelAt(int index)
	{
		XMClass c = CurrentClass();
		if (c != null && index >= 0 && index < c.levels.Count)
		{
			return c.levels[index];
		}
		return "";
	}

	//LEVEL PROGRESSION
	// The index points into the session user's class level order; the user's currentLevel follows
	// it so that the next login resumes there.
	public static void SetLevel(int index)
	{
		currentLevel = index;
		string name = LevelAt(index);
		if (name != "")
		{
			CurrentUser().currentLevel = name;
		}
	}

	// Selects the session level as the next level to load; without one, NextLevel is left as is.
	public static void GoCurrent()
	{
		string name = LevelAt(currentLevel);
		if (name != "")
		{
			NextLevel = name;
		}
	}

	// "END" past the last level, "" without a user and class.
	public static string GetNextLevelName()
	{
		if (CurrentClass() == null)
		{
			return "";
		}
		string name = LevelAt(currentLevel + 1);
		if (name == "")
		{
			return "END";
		}
		return name;
	}

	public static string GetLastLevelName()
	{
		return LevelAt(currentLevel - 1);
	}

	// A negative index is the level before a course's first one: the login level.
	public static string GetLevelName(int index)
	{
		if (index < 0)
		{
			return LoginLevel;
		}
		return LevelAt(index);
	}

	// Moves within the class's levels (the end of the course keeps the last level, so "END" is
	// never stored) and saves the progress.
	public static void UpdateLevel(int delta)
	{
		XMClass c = CurrentClass();
		if (c == null || c.levels.Count == 0)
		{
			return;
		}
		currentLevel = Math.Max(0, Math.Min(currentLevel + delta, c.levels.Count - 1));
		CurrentUser().currentLevel = c.levels[currentLevel];
		SaveXMLDB();
	}

	//TEST MODULES
	public static void SetTestModule(string moduleID)
	{
		currentModuleID = moduleID;
	}

	// An empty ID asks for the current module.
	public static XMTestModule GetTestModule(string moduleID)
	{
		if (moduleID == "")
		{
			moduleID = currentModuleID;
		}
		foreach (XMTestModule t in database.tests)
		{
			if (t.moduleID == moduleID)
			{
				return t;
			}
		}
		return null;
	}

	public static MultipleChoice GetMC(string moduleID)
	{
		XMTestModule t = GetTestModule(moduleID);
		return t != null ? t.mc : null;
	}

	public static BranchingPath GetBP(string moduleID)
	{
		XMTestModule t = GetTestModule(moduleID);
		return t != null ? t.bp : null;
	}

	public static FlowChart GetFC(string moduleID)
	{
		XMTestModule t = GetTestModule(moduleID);
		return t != null ? t.fc : null;
	}

	public static LabelMatch GetLM(string moduleID)
	{
		XMTestModule t = GetTestModule(moduleID);
		return t != null ? t.lm : null;
	}

	// Empty strings mean the session user and the current module. The result is kept as the last
	// result and marks a finished test; it is stored and saved only for a logged-in user.
	public static void SetUserResults(float result, string testID = "", string moduleID = "")
	{
		XMTestResult r = new XMTestResult();
		r.testID = testID != "" ? testID : currentTestID;
		r.moduleID = moduleID != "" ? moduleID : currentModuleID;
		r.result = result;
		r.completed = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

		lastResult = r;
		WasInTest = true;

		if (r.testID != "")
		{
			database.results.Add(r);
			SaveXMLDB();
		}
	}

	// Null means the last result.
	public static bool ResultPasses(XMTestResult result)
	{
		if (result == null)
		{
			result = lastResult;
		}
		return Passes(result);
	}

	private static bool Passes(XMTestResult result)
	{
		if (result == null)
		{
			return false;
		}
		// A result whose module is gone must be perfect to pass.
		float passRate = 1f;
		foreach (XMTestModule t in database.tests)
		{
			if (t.moduleID == result.moduleID)
			{
				passRate = t.passRate;
				break;
			}
		}
		return result.result >= passRate;
	}

	public static bool CanRepeatLast()
	{
		if (lastResult == null)
		{
			return false;
		}
		return CanRepeatModule(lastResult.moduleID);
	}

	public static bool CanRepeatModule(string moduleID)
	{
		XMTestModule t = GetTestModule(moduleID);
		return t != null && t.allowRetake;
	}

	// Any stored result of the user for the module that passes; the last result counts too, so a
	// session without a login (whose results are not stored) is covered.
	public static bool UserPassedModule(string testID, string moduleID)
	{
		if (testID == "")
		{
			testID = currentTestID;
		}
		if (moduleID == "")
		{
			moduleID = currentModuleID;
		}
		foreach (XMTestResult r in database.results)
		{
			if (r.testID == testID && r.moduleID == moduleID && Passes(r))
			{
				return true;
			}
		}
		return lastResult != null && lastResult.testID == testID && lastResult.moduleID == moduleID && Passes(lastResult);
	}

	// Makes the last result's module current again for the retake; the test is no longer done.
	public static void repeatTest()
	{
		if (lastResult != null)
		{
			currentModuleID = lastResult.moduleID;
		}
		WasInTest = false;
	}

	public static void ClearLastResult()
	{
		lastResult = null;
	}

	public static void SetBranchPathPoint(string pointName)
	{
		branchPathPoint = pointName;
	}

	public static string GetBranchPathPoint()
	{
		return branchPathPoint;
	}

	//UTILITIES
	// Fisher-Yates, in place.
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
}
