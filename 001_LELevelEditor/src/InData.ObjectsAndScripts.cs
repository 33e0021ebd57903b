/*
 * Gives helper methods for creating, finding and driving scene objects, for Lua script data and
 * for reading rotation, direction and input. createObject, createAsset and cloneObject instantiate
 * a GameObject, give it an optional ObjUID, and append it to storedObjs/storedIndexes and to
 * myScript's matching lists; the returned position in storedObjs is the handle the later calls
 * take. Most of those calls read a negative index as the object myScript sits on and a valid one
 * as an entry in storedObjs, and they log instead of throwing when the index is out of range.
 * Positions and rotations travel as comma-separated strings that are parsed with TryParse, so
 * unreadable parts become 0.
 */
using UnityEngine;
using System.Linq;
using evteRio.UI;
using MoonSharp.Interpreter;
using System;
using System.IO;

partial class InData
{
    /// <summary>
    /// Tests whether a point lies in an axis-aligned box centred on boxPos, bounds included. Width
    /// is measured on x, height on y and depth on z. Example: pos "1,2,3", box "0,0,0", width 2,
    /// depth 6, height 4 gives ranges -1..1, -2..2 and -3..3, so it returns true.
    /// </summary>
    public bool inBox(string pos, string boxPos, float boxWidth, float boxDepth, float boxHeight)
    {
        string[] split = pos.Split(new char[] { ',' });
        string[] boxSplit = boxPos.Split(new char[] { ',' });

        float x = 0, y = 0, z = 0, boxX = 0, boxY = 0, boxZ = 0;
        // A string with fewer than three parts, or an unparseable part, leaves that coordinate at
        // 0, so bad input is tested as the origin.
        if (split.Length >= 3)
        {
            float.TryParse(split[0], out x);
            float.TryParse(split[1], out y);
            float.TryParse(split[2], out z);
        }
        if (boxSplit.Length >= 3)
        {
            float.TryParse(boxSplit[0], out boxX);
            float.TryParse(boxSplit[1], out boxY);
            float.TryParse(boxSplit[2], out boxZ);
        }

        //X, Y, Z
        if (x <= boxX + (boxWidth / 2) && x >= boxX - (boxWidth / 2))
        {
            if (y <= boxY + (boxHeight / 2) && y >= boxY - (boxHeight / 2))
            {
               if (z <= boxZ + (boxDepth / 2) && z >= boxZ - (boxDepth / 2))
               {
                   return true;
               }
            }
        }

        return false;
    }

    /// <summary>
    /// Seconds since the previous frame, for scaling per-frame movement.
    /// </summary>
    public float getDT()
    {
        return Time.deltaTime;
    }

    /// <summary>
    /// The isNull overloads treat a sentinel as empty: "" for strings, -1 for numbers and a
    /// zero-length array for arrays. A null string is not equal to "", so it counts as not null
    /// here.
    /// </summary>
    public bool isNull(string value)
    {
        if (value != "") { return false; }
        return true;
    }
    public bool isNull(int value)
    {
        if (value != -1) { return false; }
        return true;
    }
    public bool isNull(float value)
    {
        if (value != -1f) { return false; }
        return true;
    }
    public bool isNull(string[] value)
    {
        if (value.Length > 0) { return false; }
        return true;
    }

    public bool notNull(string value)
    {
        return !isNull(value);
    }
    public bool notNull(int value)
    {
        return !isNull(value);
    }
    public bool notNull(float value)
    {
        return !isNull(value);
    }
    public bool notNull(string[] value)
    {
        return !isNull(value);
    }

    /// <summary>
    /// Returns the index into storedObjs that the other calls take, or -1 if nothing was created.
    /// Resources.Load returns null for an unknown path, and then nothing is instantiated.
    /// </summary>
    public int createObject(string resource, float x, float y, float z, int UID = -1)
    {
        int returnIndex = -1;
        UnityEngine.Object loaded = Resources.Load(resource);
        GameObject created = loaded != null ? (GameObject)GameObject.Instantiate(loaded, new Vector3 (x, y, z), Quaternion.identity) : null;
        
        if (created != null)
        {
            // A UID is stored only when it is 0 or more; ObjUID is added if the prefab lacks it.
            if (UID > -1) {
                ObjUID idCheck = created.GetComponent<ObjUID>();
                if (idCheck == null)
                {
                    idCheck = created.AddComponent<ObjUID>();
                }
                if (idCheck != null)
                {
                    idCheck.myUID = UID;
                }
            }
            storedObjs.Add (created);
            storedIndexes.Add (created.GetInstanceID ());

			myScript.storedObjs.Add(created);
			myScript.storedIndexes.Add(created.GetInstanceID());

            // Read straight after the Add, so this is the position of the new entry.
            returnIndex = storedObjs.Count-1;
        }
        else
        {
            debugLog("Unable to create object: " + resource);
        }

        return returnIndex;
    }

    /// <summary>
    /// Like createObject, but instantiates a named prefab from an asset bundle file and turns an
    /// ImportRunLUA component into a working RunLUA. It returns -1 without a log when the bundle
    /// fails to load or has no object with that name.
    /// </summary>
    public int createAsset(string assetbundle, string objName, float x, float y, float z, int UID = -1)
    {
        int returnIndex = -1;

        // Defaults to the bundle in the data directory. When the EditorSaveLevel folder exists and
        // holds a file of the same name, that copy is used.
        string bundlePath = Path.Combine ((LevelHandler.GetDataDir ()), assetbundle);

		if(Directory.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel )))
		{
			if(File.Exists(Path.Combine(LevelHandler.GetDataDir(), LevelHandler.EditorSaveLevel, assetbundle)))
			{
				bundlePath = Path.Combine((LevelHandler.GetDataDir()), LevelHandler.EditorSaveLevel, assetbundle);
			}
		}

        if (File.Exists(bundlePath))
        {
            // Loading the same bundle again while it is still loaded fails, so it is unloaded
            // below once the object has been instantiated or found missing.
            AssetBundle bundleload = AssetBundle.LoadFromFile (bundlePath);

            if (bundleload != null)
            {
                GameObject loadObj = bundleload.LoadAsset<GameObject> (objName);

                if (loadObj != null)
                {
                    GameObject created = GameObject.Instantiate(loadObj, new Vector3 (x, y, z), Quaternion.identity);

                    if (created != null)
                    {
						// Settings from ImportRunLUA are copied onto a RunLUA (reused or added).
						// Component references are copied only when set, so nulls never overwrite
						// values RunLUA already has, and ImportRunLUA is then removed.
						ImportRunLUA import = created.GetComponent<ImportRunLUA>();
						if(import != null)
						{
							RunLUA script = created.GetComponent<RunLUA>();
							if (script == null) { script = created.AddComponent<RunLUA>(); }
							if (script != null)
							{
								script.script = import.script;
								script.m_DataType = (RunLUA.outputType)import.m_DataType;
								script.RunScript = import.RunScript;
								script.RunEveryInterval = import.RunEveryInterval;
								script.RunInterval = import.RunInterval;
								script.waitTime = import.waitTime;
								script.m_RunInLevelEditor = import.m_RunInLevelEditor;
								if(import.m_AudioSource != null) { script.m_AudioSource = import.m_AudioSource; }
								if(import.m_Animator != null) { script.m_Animator = import.m_Animator; }
								if(import.m_Mesh != null) { script.m_Mesh = import.m_Mesh; }
								if(import.m_Sprite != null) { script.m_Sprite = import.m_Sprite; }
								if(import.m_Collider != null) { script.m_Collider = import.m_Collider; }
								if(import.m_Rigidbody != null) { script.m_Rigidbody = import.m_Rigidbody; }
								if(import.m_Particles != null) { script.m_Particles = import.m_Particles; }
								if(import.m_Trail != null) { script.m_Trail = import.m_Trail; }
								if(import.m_Light != null) { script.m_Light = import.m_Light; }
								if(import.m_TextObj != null) { script.m_TextObj = import.m_TextObj; }
								if(import.m_Text != null) { script.m_Text = import.m_Text; }
								if(import.m_Camera != null) { script.m_Camera = import.m_Camera; }
								if(import.m_Video != null) { script.m_Video = import.m_Video; }
								if(import.m_Line != null) { script.m_Line = import.m_Line; }
								// Points are appended, so any points the RunLUA already held stay
								// in front of them.
								foreach(Vector3 point in import.m_LinePoints)
								{
									script.m_LinePoints.Add(point);
								}
								UnityEngine.Object.Destroy(import);
							}
						}
                        if (UID > -1) {
                            ObjUID idCheck = created.GetComponent<ObjUID>();
                            if (idCheck == null)
                            {
                                idCheck = created.AddComponent<ObjUID>();
                            }
                            if (idCheck != null)
                            {
                                idCheck.myUID = UID;
                            }
                        }
                        storedObjs.Add (created);
                        storedIndexes.Add (created.GetInstanceID ());

						myScript.storedObjs.Add(created);
						myScript.storedIndexes.Add(created.GetInstanceID());

                        returnIndex = storedObjs.Count-1;
                    }
                }
                // Unload(false) releases the bundle but keeps the assets already loaded from it,
                // so the new instance stays intact.
                bundleload.Unload (false);
            }
        }
        else
        {
            debugLog("Unable to access file: " + bundlePath);
        }
        return returnIndex;
    }

    /// <summary>
    /// Copies myScript's own object for a negative index, or a stored object otherwise. The copy is
    /// placed at x, y, z with identity rotation, not at the source's pose.
    /// </summary>
    public int cloneObject(int index = -1, float x = 0, float y = 0, float z = 0, int UID = -1)
    {
        int returnIndex = -1;
        GameObject toClone = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                toClone = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            toClone = storedObjs [index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
        if (toClone != null)
        {
            GameObject created = GameObject.Instantiate(toClone, new Vector3 (x, y, z), Quaternion.identity);

            if (created != null)
            {
                if (UID > -1) {
                    ObjUID idCheck = created.GetComponent<ObjUID>();
                    if (idCheck == null)
                    {
                        idCheck = created.AddComponent<ObjUID>();
                    }
                    if (idCheck != null)
                    {
                        idCheck.myUID = UID;
                    }
                }
                storedObjs.Add (created);
                storedIndexes.Add (created.GetInstanceID ());

				myScript.storedObjs.Add(created);
				myScript.storedIndexes.Add(created.GetInstanceID());

                returnIndex = storedObjs.Count-1;
            }
        }
        return returnIndex;
    }
    /// <summary>
    /// Joins the names of stored objects with ", ". In debug mode each name is prefixed by its
    /// index, for example "0: Cube, 1: Tree". With no objects it returns "".
    /// </summary>
    public string list(bool debug = false)
    {
        string returnStr = "";
        int count = 0;
        foreach (GameObject obj in storedObjs)
        {
            if (returnStr != "")
            {
                returnStr += ", ";
            }
            if (debug)
            {
                returnStr += count + ": " + obj.name;
            }
            else
            {
                returnStr += obj.name;
            }
            count ++;
        }
        return returnStr;
    }

    /// <summary>
    /// Gives the object a RunLUA first if it has none, so the new script always has a component to
    /// run in.
    /// </summary>
    public void replaceLua(int index, string newScript)
    {
        if (index >= 0 && index < storedObjs.Count)
        {
            GameObject checkObj = storedObjs [index];
            RunLUA script = checkObj.GetComponent<RunLUA>();
            if (script != null)
            {
                script.SetScript(newScript);
            }
            else
            {
                script = checkObj.AddComponent<RunLUA>();
                if (script != null)
                {
                    script.SetScript(newScript);
                }
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
    }
    /// <summary>
    /// Objects without a RunLUA are skipped without a log.
    /// </summary>
    public void runLua(int index)
    {
        if (index >= 0 && index < storedObjs.Count)
        {
            GameObject checkObj = storedObjs [index];
            RunLUA script = checkObj.GetComponent<RunLUA>();
            if (script != null)
            {
                script.TriggerRun ();
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
    }
    /// <summary>
    /// Returns "" when the index is bad or the object has no RunLUA. A negative index with no
    /// myScript reaches the else branch and is logged.
    /// </summary>
    public string checkLuaVar(string variable, int index = -1)
    {
        if (index <= -1 && myScript != null)
        {
            return myScript.CheckVariable (variable);
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            GameObject checkObj = storedObjs [index];
            RunLUA script = checkObj.GetComponent<RunLUA>();
            if (script != null)
            {
                return script.CheckVariable (variable);
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
        return "";
    }
    public void runLuaFunction(string function, int index = -1)
    {
        if (index <= -1 && myScript != null)
        {
            myScript.RunFunction (function);
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            GameObject checkObj = storedObjs [index];
            RunLUA script = checkObj.GetComponent<RunLUA>();
            if (script != null)
            {
                script.RunFunction (function);
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
    }
        
    /// <summary>
    /// Unlike the create calls, this never adds ObjUID; an object without one is left unchanged.
    /// </summary>
    public void setUID(int UID, int index = -1)
    {
        if (index <= -1 && myScript != null)
        {
            ObjUID idCheck = myScript.GetComponent<ObjUID>();
            if (idCheck != null)
            {
                idCheck.myUID = UID;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            GameObject checkObj = storedObjs [index];
            ObjUID idCheck = checkObj.GetComponent<ObjUID>();
            if (idCheck != null)
            {
                idCheck.myUID = UID;
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
    }
    /// <summary>
    /// -1 means no UID was found, which cannot be told apart from a UID actually set to -1.
    /// </summary>
    public int getUID(int index)
    {
        if (index <= -1 && myScript != null)
        {
            ObjUID idCheck = myScript.GetComponent<ObjUID>();
            if (idCheck != null)
            {
                return idCheck.myUID;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            GameObject checkObj = storedObjs [index];
            ObjUID idCheck = checkObj.GetComponent<ObjUID>();
            if (idCheck != null)
            {
                return idCheck.myUID;
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
        return -1;
    }
        
    /// <summary>
    /// Resetting waitTime to 0 restarts the countdown, so the first run comes a full interval after
    /// this call.
    /// </summary>
    public void runInterval(int index, float time, bool active = true)
    {
        if (index <= -1 && myScript != null)
        {
            myScript.RunInterval = time;
            myScript.waitTime = 0f;
            myScript.RunEveryInterval = active;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            GameObject checkObj = storedObjs [index];
            RunLUA script = checkObj.GetComponent<RunLUA>();
            if (script != null)
            {
                script.RunInterval = time;
                script.waitTime = 0f;
                script.RunEveryInterval = active;
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
    }
    /// <summary>
    /// Only turns off the repeat; RunInterval and waitTime are kept for a later runInterval.
    /// </summary>
    public void stopInterval(int index)
    {
        if (index <= -1 && myScript != null)
        {
            myScript.RunEveryInterval = false;
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            GameObject checkObj = storedObjs [index];
            RunLUA script = checkObj.GetComponent<RunLUA>();
            if (script != null)
            {
                script.RunEveryInterval = false;
            }
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
    }
        
    /// <summary>
    /// One past the highest valid index for the other calls.
    /// </summary>
    public int count()
    {
        return storedObjs.Count;
    }

    /// <summary>
    /// Returns a part by a 1-based position. For example, getElement("a,b,c", 2) gives "b", while
    /// item 0 or 4 gives "". char.Parse throws a FormatException unless the separator is exactly
    /// one character.
    /// </summary>
    public string getElement(string input, int item = 1, string separator = ",")
    {
        string[] split = input.Split(new char[] {char.Parse(separator)});

        if (split.Length > item - 1 && item >= 1)
        {
            return split[item-1];
        }
        else
        {
            return "";
        }
    }
    public string[] split(string input, string separator = ",")
    {
        return input.Split(new char[] {char.Parse(separator)});
    }
    public string[] split(string input)
    {
        return split(input, ",");
    }
    /// <summary>
    /// Uses a 0-based index, unlike getElement. An index out of range logs and returns "".
    /// </summary>
    public string split(string input, string separator, int index)
    {
        string[] parts = split(input, separator);
        if (index >= 0 && parts.Length > index)
        {
            return parts [index];
        }
        else
        {
            debugLog("Input must not be empty!");
        }
        return "";
    }
    public string split(string input, int index)
    {
        return split(input, ",", index);
    }
    /// <summary>
    /// The token "[newline]" as the replacement becomes the platform line break, so scripts can
    /// insert line breaks. A null or empty input logs and returns "".
    /// </summary>
    public string replace(string input, string find, string replace)
    {
        if (input != null && input.Length > 0)
        {
            if (replace == "[newline]")
            {
                replace = Environment.NewLine;
            }
            return input.Replace(find, replace);
        }
        debugLog("Input must not be empty!");
        return "";
    }

    /// <summary>
    /// Writes the rotation in w,x,y,z order, which is the order setQuaternion reads back. It
    /// returns "" when no object is found.
    /// </summary>
    public string getQuaternion(int index = -1)
    {
        string returnStr = "";
        GameObject checkObj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                checkObj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            checkObj = storedObjs [index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }
            
        if (checkObj != null)
        {
            Quaternion rotation = checkObj.transform.rotation;
            returnStr +=  rotation.w + "," + rotation.x + "," + rotation.y + "," + rotation.z;
        }
        return returnStr;
    }
    /// <summary>
    /// Unity's constructor takes x,y,z,w, so the parsed w is passed last. For example, "1,0,0,0"
    /// yields the identity rotation. With fewer than four parts the rotation is left as it is.
    /// </summary>
    public void setQuaternion(int index = -1, string quat = "")
    {
        GameObject checkObj = null;
        if (index < 0)
        {
            if (myScript != null)
            {
                checkObj = myScript.gameObject;
            }
        }
        else if (index >= 0 && index < storedObjs.Count)
        {
            checkObj = storedObjs [index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (checkObj != null)
        {
            float w = 0;
            float x = 0;
            float y = 0;
            float z = 0;

            string[] quatCSV = quat.Split(new char[] { ',' });
            if (quatCSV.Length > 3)
            {
                float.TryParse(quatCSV[0], out w);
                float.TryParse(quatCSV[1], out x);
                float.TryParse(quatCSV[2], out y);
                float.TryParse(quatCSV[3], out z);

                checkObj.transform.rotation = new Quaternion(x, y, z, w);
            }
        }
    }

    /// <summary>
    /// Returns the unit forward axis scaled by multiply, for example (0,0,1) with multiply 2 gives
    /// "0,0,2". A negative index with no myScript reaches the else branch and is logged, and the
    /// result is then "".
    /// </summary>
    public string getForward(int index, float multiply = 1f)
    {
        GameObject checkObj = null;
        if (index < 0 && myScript != null)
        {
            checkObj = myScript.gameObject;
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            checkObj = storedObjs [index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (checkObj != null)
        {
            Vector3 tempVec = checkObj.transform.forward;
            tempVec.x *= multiply;
            tempVec.y *= multiply;
            tempVec.z *= multiply;
            return tempVec.x + "," + tempVec.y + "," + tempVec.z;
        }
        return "";
    }
    /// <summary>
    /// Same lookup and scaling as getForward, on the object's right axis.
    /// </summary>
    public string getRight(int index, float multiply = 1f)
    {
        GameObject checkObj = null;
        if (index < 0 && myScript != null)
        {
            checkObj = myScript.gameObject;
        }
        else if (index >= 0 && storedObjs.Count > index)
        {
            checkObj = storedObjs [index];
        }
        else
        {
            debugLog("No object found at index: " + index);
        }

        if (checkObj != null)
        {
            Vector3 tempVec = checkObj.transform.right;
            tempVec.x *= multiply;
            tempVec.y *= multiply;
            tempVec.z *= multiply;
            return tempVec.x + "," + tempVec.y + "," + tempVec.z;
        }
        return "";
    }

    /// <summary>
    /// Reads a virtual button by its Input Manager name; it is true on every frame the button is
    /// held.
    /// </summary>
    public bool checkInput(string button)
    {
        return Input.GetButton (button);
    }
    /// <summary>
    /// Reads a key by its Unity key name string; it is true while the key is held.
    /// </summary>
    public bool checkKey(string key)
    {
        return Input.GetKey (key);
    }
}
